/*
 * On each enable, waits 0.2 seconds and then pops this object's UIPanel through
 * UIWindow.PopWindow; deactivating the object first cancels the pending pop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{
	public class UIIAPMainMenuController : MonoBehaviour {

		void OnEnable() {
			StartCoroutine("PopWindow");
		}

		IEnumerator PopWindow()
		{
			yield return new WaitForSeconds(0.2f);
			UIWindow.PopWindow(GetComponent<UIPanel>());
		}
	}
}
