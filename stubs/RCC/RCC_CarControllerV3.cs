// Stand-in for Realistic Car Controller's car controller: holds maxspeed, canControl and handbrakeStart; drives nothing.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float maxspeed;
    public bool canControl = true;
    public float handbrakeStart;
}
