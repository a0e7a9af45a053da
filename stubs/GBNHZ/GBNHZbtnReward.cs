// Stand-in for the GBNHZ ad SDK's rewarded-ad button: holds its reward type.
using UnityEngine;

public class GBNHZbtnReward : MonoBehaviour
{
    public string rewardType = string.Empty;
}
