/*
 * Keeps the attached game object alive across scene loads.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
