// Stand-in for the GBNHZ ad SDK's loader: ads are off; loading ends on the component's first Update and calls the listeners with true.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GBNHZinit : MonoBehaviour
{
    public static bool isLoaded;

    private static List<Action<bool>> listeners = new List<Action<bool>>();

    /// <summary>
    /// A listener added after loading has ended is called at once.
    /// </summary>
    public static void AddOnLoadListener(Action<bool> listener)
    {
        if (isLoaded)
            listener(true);
        else
            listeners.Add(listener);
    }

    public static void RemoveOnLoadListener(Action<bool> listener)
    {
        listeners.Remove(listener);
    }

    public static int GetRate(string name)
    {
        return 0;
    }

    public static bool IsAdsEnabled()
    {
        return false;
    }

    void Update()
    {
        if (isLoaded) return;
        isLoaded = true;
        // Listeners remove themselves while being called, so a copy is walked.
        foreach (var listener in listeners.ToArray())
            listener(true);
    }
}
