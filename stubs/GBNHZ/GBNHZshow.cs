// Stand-in for the GBNHZ ad SDK's placements: Show writes the placement to the log, no ad is shown.
using UnityEngine;

public class GBNHZshow
{
    public static GBNHZshow Instance = new GBNHZshow();

    public void Show(string placement)
    {
        Debug.Log("GBNHZshow.Show: " + placement);
    }

    public void UpdateButtonsState()
    {
    }
}
