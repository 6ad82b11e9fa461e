// Stand-in for NGUI's RealTime: the time step of a frame, whatever the game's time scale.
using UnityEngine;

public class RealTime : MonoBehaviour
{
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
