/*
 * Component that tags a GameObject with a GoBackCategory set in the Unity inspector.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class GoBackBehaviour : MonoBehaviour
    {
        public GoBackCategory goBackCategory;
    }
}
