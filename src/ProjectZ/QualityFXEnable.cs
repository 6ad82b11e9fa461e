/*
 * Deactivates its own game object on enable when the quality manager reports no effects support.
 */
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ {
public class QualityFXEnable : MonoBehaviour {
	
	void OnEnable () {
        if(!GameQualityManager.Instance.FXSuppported)
            gameObject.SetActive(false);
	}
}
}
