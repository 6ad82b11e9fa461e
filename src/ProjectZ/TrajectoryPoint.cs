/*
 * One sample of an arrow trajectory: its time, position and velocity.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	class TrajectoryPoint
	{
		public float time;
		public Vector3 position;
		public Vector3 velocity;
	}
}
