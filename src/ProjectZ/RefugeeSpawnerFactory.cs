/*
 * Creates a RefugeeSpawner for a refugee factory and mission; it does no setup itself.
 */
using UnityEngine;

namespace Cynora.ProjectZ 
{
	public static class RefugeeSpawnerFactory
	{
		public static RefugeeSpawner GetRefugeeSpawner(RefugeeFactory refugeeFactory, Mission quest)
		{
			return new RefugeeSpawner(refugeeFactory, quest);
		}
	}
}
