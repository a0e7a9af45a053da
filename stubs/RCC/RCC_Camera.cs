// Stand-in for Realistic Car Controller's camera: holds the player car, distance and height it is given; moves nothing.
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;
    public float distance;
    public float height;

    public void SetPlayerCar(GameObject player)
    {
        playerCar = player;
    }

    public void SetPlayerCar(GameObject player, float distance, float height)
    {
        playerCar = player;
        this.distance = distance;
        this.height = height;
    }

    public void SetCameraUp()
    {
    }

    public void SetCameraSettings()
    {
    }
}
