/*
 * Each frame, points the arrow along its rigidbody's velocity, so it tips down as it falls.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class ArrowDragSimulator : MonoBehaviour
	{
		Rigidbody myRigidbody;

		void OnEnable()
		{
			myRigidbody = GetComponent<Rigidbody>();
		}

		void Update()
		{
			transform.forward = myRigidbody.velocity.normalized;
		}
	}
}
