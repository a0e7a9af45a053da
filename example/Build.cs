// Host helpers for building scenes and prefabs as the scenes would hold them (objects, serialized fields, button listeners).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class Build
{
    // A new object under parent (local position zero), active or not.
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    // Sets a field by name, searching the type and its base types, any access. A sequence given
    // for a List<T> or T[] field is copied into a new list or array of that type.
    public static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                            BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f == null) continue;
            f.SetValue(f.IsStatic ? null : target, Convert(value, f.FieldType));
            return;
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    static object Convert(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value) || !(value is IEnumerable) || value is string) return value;
        Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
        foreach (object o in (IEnumerable)value) list.Add(o);
        if (!type.IsArray) return list;
        Array array = Array.CreateInstance(item, list.Count);
        list.CopyTo(array, 0);
        return array;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = Go(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent)
    {
        return Go(name, parent).AddComponent<Image>();
    }

    // A GameObject with Image + Button; onClick, when given, is added as the scene's listener.
    public static Button Button(string name, Transform parent, UnityAction onClick = null)
    {
        GameObject go = Go(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    // Wires a button to target.method (with an int argument when given) the way a scene's persistent
    // listener does: it is kept in serialized fields, so a clone made by Instantiate calls the clone's target.
    public static Button Wire(Button button, Component target, string method, int? arg = null)
    {
        ClickWire w = button.gameObject.AddComponent<ClickWire>();
        w.target = target;
        w.method = method;
        w.hasArg = arg.HasValue;
        w.arg = arg ?? 0;
        return button;
    }

    // A blank sprite, material and clip (placeholder art).
    public static Sprite Sprite(string name)
    {
        Sprite s = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1f);
        s.name = name;
        return s;
    }

    public static Material Material(string name)
    {
        Material m = new Material(Shader.Find("Standard"));
        m.name = name;
        return m;
    }

    public static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }
}

// Stands in for a persistent onClick listener of a scene or prefab: target and method are serialized fields,
// and the listener is added when the object wakes (so a prefab's clone is wired to the clone's target).
public class ClickWire : MonoBehaviour
{
    public Component target;
    public string method;
    public bool hasArg;
    public int arg;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, hasArg ? new object[] { arg } : new object[0], null);
        });
    }
}
