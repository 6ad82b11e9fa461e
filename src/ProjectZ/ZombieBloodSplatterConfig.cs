/*
 * Holds a splatter prefab and a distance from the camera as serializable settings that can be
 * edited in the inspector.
 */
using System;
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ
{
    [Serializable]
    public class ZombieBloodSplatterConfig
    {
        public float distanceFromCamera;
        public GameObject splatterPrefab;
    }
}
