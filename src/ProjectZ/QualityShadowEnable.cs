/*
 * Deactivates its own game object on enable when the quality manager reports no shadow support.
 */
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ {
public class QualityShadowEnable : MonoBehaviour {
	
	void OnEnable() {
        if(!GameQualityManager.Instance.ShadowSupported)
            gameObject.SetActive(false);
	}
}
}
