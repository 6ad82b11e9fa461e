/*
 * Scrolls the credits by tweening this object from startPosition toward endPosition over 40
 * seconds, and sets the version label on enable. A drag stops the tween. 0.4 s after the drag
 * ends, the tween resumes from the current position with a duration scaled to the distance left,
 * unless the object is already above the end height. Disabling resets the tween to the start.
 */
using UnityEngine;
using System.Collections;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// UI credits screen controller.
	/// Purpose of this script is to control credit animation in about screen.
	/// </summary>
	public class UICreditsScreenController : MonoBehaviour {

		public TweenPosition tweenPosition;
		public Vector3 endPosition;
		public Vector3 startPosition;
		public UILabel lbVersion;
		private Vector3 currentPosition;
		private float totalDuration=40;

		void OnEnable () 
		{
			lbVersion.text ="Version "+UnityPersistentSingleton<AppInfo>.Instance.AppVersion.ToString ();
			OnAnimationComplete ();
		}

		private void OnDragStart()
		{
			// Stopping by name halts any pending resume, so a new drag can interrupt the 0.4 s
			// wait.
			StopCoroutine("StartTweenPosition");
			tweenPosition.enabled = false;
		}

		private void OnDragEnd()
		{
			StartCoroutine("StartTweenPosition");
		}

		IEnumerator StartTweenPosition()
		{
			yield return new WaitForSeconds(0.4f);
			// Once above the end height there is nothing left to scroll, so the tween stays off.
			if(gameObject.transform.localPosition.y>endPosition.y)
			{
				tweenPosition.enabled = false;
			}
			else
			{
				currentPosition = gameObject.transform.localPosition;
				float totalDistance = Vector3.Distance(endPosition,startPosition);
				tweenPosition.from = currentPosition;
				// Keeps the scroll speed constant: with a full distance of 2000 and 500 left, the
				// duration is 500 * 40 / 2000 = 10 s.
				tweenPosition.duration = Vector3.Distance(currentPosition,endPosition)*totalDuration/totalDistance;
				tweenPosition.ResetToBeginning();
				tweenPosition.PlayForward(); 
			}
		}

		public void OnAnimationComplete()
		{
			tweenPosition.from = startPosition;
			tweenPosition.duration = totalDuration;
			tweenPosition.ResetToBeginning();
			tweenPosition.PlayForward(); 
		}   

		void OnDisable ()
		{
			OnAnimationComplete ();
		}
	}
}
