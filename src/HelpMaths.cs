using UnityEngine;

public static class HelpMaths
{
    /// <summary>
    /// Moves from toward to by at most step, without passing it.
    /// </summary>
    public static float Approach(float from, float to, float step)
    {
        if (from < to)
            return Mathf.Min(from + step, to);

        return Mathf.Max(from - step, to);
    }
}
