// Stand-in for the LANRIDOR Flurry analytics wrapper: each event is written to the log, nothing is sent.
using UnityEngine;

public class LANRIDORFlurry
{
    public static LANRIDORFlurry Instance = new LANRIDORFlurry();

    public void pSetEventStr(string eventName)
    {
        Debug.Log("Flurry event: " + eventName);
    }

    public void pSetEventKeyVal(string key, string value)
    {
        Debug.Log("Flurry event: " + key + " = " + value);
    }

    public void pSetEventNameKeyVal(string eventName, string key, string value)
    {
        Debug.Log("Flurry event: " + eventName + ": " + key + " = " + value);
    }
}
