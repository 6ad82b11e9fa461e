/*
 * Serializable holder of minimum and maximum horizontal and vertical bounds, with a parameterless
 * constructor so serializers can create it.
 */
using System;
namespace Cynora.ProjectZ
{
    [Serializable]
    public class ArcherOrientationConfig
    {
        public float horizontalMin;
        public float horizontalMax;
        public float verticalMin;
        public float verticalMax;

        public ArcherOrientationConfig()
        {
        }
    }
}
