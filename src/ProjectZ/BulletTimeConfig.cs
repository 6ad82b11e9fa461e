/*
 * Holds the bullet time speed factor; because the constructor is private, DefaultConfig, built
 * from 0.3, is the only instance created here.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class BulletTimeConfig
    {
        private const float SPEED_FACTOR = 0.3f;

        private BulletTimeConfig(float speedFactor)
        {
            SpeedFactor = speedFactor;
        }

        public static readonly BulletTimeConfig DefaultConfig = new BulletTimeConfig(SPEED_FACTOR);

        public float SpeedFactor { get; private set; }
    }
}
