// Stand-in for RAIN AI's navigation target: marks the object it is on; does nothing.
using UnityEngine;

namespace RAIN.Navigation.Targets
{
    public class NavigationTargetRig : MonoBehaviour
    {
    }
}
