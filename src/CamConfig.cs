/*
 * Holds a distance and a height value, 10 and 5 by default.
 */
using UnityEngine;

public class CamConfig : MonoBehaviour
{
    public float distance = 10.0f;
    public float height = 5.0f;
}
