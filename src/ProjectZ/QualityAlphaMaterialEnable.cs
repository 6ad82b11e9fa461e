/*
 * When the component is enabled and the quality manager reports alpha support, it gives the
 * assigned renderer the replacement shared material.
 */
using UnityEngine;

namespace Cynora.ProjectZ {
public class QualityAlphaMaterialEnable : MonoBehaviour {
	public Renderer renderer;
	public Material replacingMaterial;
	
	void OnEnable () {
        if(GameQualityManager.Instance.AlphaSupported)
            renderer.sharedMaterial = replacingMaterial;
	}
}
}
