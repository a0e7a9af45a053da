using UnityEngine;

/// <summary>
/// One instance per scene, read through Instance. Awake stores the instance; a caller that asks
/// before that Awake ran, or after the stored one was destroyed with its scene, gets the one found
/// in the loaded scene.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<T>();

            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }
}
