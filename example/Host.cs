// The host's part of the engine: layers, scene registration, and the typed commands wait, click and show.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    // Layers of the project's settings.
    public const int LayerCars = 8, LayerDetector = 9, LayerBonus = 10, LayerBullet = 11;

    public static void Setup(bool debug)
    {
        LayerMask.SetLayerName(LayerCars, "Cars");
        LayerMask.SetLayerName(LayerDetector, "Detector");
        LayerMask.SetLayerName(LayerBonus, "Bonus");
        LayerMask.SetLayerName(LayerBullet, "Bullet");
        // A car's detector meets only car bodies; bullets don't meet pickups or each other.
        Physics.IgnoreLayerCollision(LayerDetector, LayerDetector);
        Physics.IgnoreLayerCollision(LayerDetector, LayerBonus);
        Physics.IgnoreLayerCollision(LayerDetector, LayerBullet);
        Physics.IgnoreLayerCollision(LayerBullet, LayerBonus);
        Physics.IgnoreLayerCollision(LayerBullet, LayerBullet);

        EngineLoop.RegisterScene("Start", Scenes.Start);
        EngineLoop.RegisterScene("Loading", Scenes.Loading);
        EngineLoop.RegisterScene("Menu", Scenes.Menu);
        for (int i = 0; i < Scenes.LocationCount(); i++)
        {
            string name = "Game_" + i;
            EngineLoop.RegisterScene(name, () => Scenes.Game(name, debug));
        }
        // Debug builds the first game scene alone; it keeps its build index, which PanelPopup reads.
        if (debug) SceneManager.LoadScene("Game_0");
        else EngineLoop.LoadFirstScene();
    }

    public static string Command(string line)
    {
        string[] w = line.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return string.Empty;
        float seconds;
        int n = 0;
        if (w[0] == "wait" && w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            EngineLoop.Run(seconds);
            return string.Empty;
        }
        if (w[0] == "click" && (w.Length == 2 || (w.Length == 3 && int.TryParse(w[2], out n))))
            return Click(w[1], n);
        if (w[0] == "show" && w.Length == 1)
            return Show();
        return "usage: wait SECONDS | click NAME [N] | show";
    }

    static string Click(string name, int n)
    {
        List<Button> active = new List<Button>();
        foreach (Button b in Object.FindObjectsOfType<Button>())
            if (b.name == name && b.gameObject.activeInHierarchy) active.Add(b);
        if (n < active.Count)
        {
            Button b = active[n];
            if (!b.interactable || !b.enabled) return "button " + name + " is disabled";
            // As the UI's event system does, an exception in a listener is logged and the host goes on.
            try { b.onClick.Invoke(); }
            catch (System.Exception e) { Debug.LogException(e); }
            return string.Empty;
        }
        // Hidden ones are under the active roots with an inactive object on the way.
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
            if (t.parent == null)
                foreach (Button b in t.GetComponentsInChildren<Button>(true))
                    if (b.name == name && !b.gameObject.activeInHierarchy) return "button " + name + " is hidden";
        return active.Count == 0 ? "no button " + name : "no button " + name + " " + n + " (" + active.Count + " active)";
    }

    static string Show()
    {
        StringBuilder sb = new StringBuilder(SceneManager.GetActiveScene().name);
        foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>())
        {
            if (!b.enabled || !b.gameObject.activeInHierarchy) continue;
            if (b is Text)
                sb.Append('\n').Append(b.name).Append(": ").Append(((Text)b).text);
            else if (b is Button)
                sb.Append('\n').Append('[').Append(b.name).Append(']').Append(((Button)b).interactable ? "" : " disabled");
        }
        return sb.ToString();
    }
}
