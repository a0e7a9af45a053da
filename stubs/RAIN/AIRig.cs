// Stand-in for RAIN AI's rig: holds the AI's body and motor settings it is given; moves nothing.
using System;
using UnityEngine;

namespace RAIN.Core
{
    public class AIRig : MonoBehaviour
    {
        public AI AI = new AI();
    }

    [Serializable]
    public class AI
    {
        public GameObject Body;
        public AIMotor Motor = new AIMotor();
    }

    [Serializable]
    public class AIMotor
    {
        public float DefaultSpeed;
        public float DefaultCloseEnoughDistance;
        public bool Allow3DMovement;
    }
}
