// Stand-in for Unity's UI and events (engine not rebuilt): Graphic, Image, Text, Selectable and its kinds, UnityEvent. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>Listeners added from code, called in the order added.</summary>
    [Serializable]
    public class UnityEventBase<TAction> where TAction : class
    {
        [NonSerialized] internal List<TAction> listeners = new List<TAction>();
        List<TAction> Listeners { get { return listeners ?? (listeners = new List<TAction>()); } }
        public void AddListener(TAction call) { Listeners.Add(call); }
        public void RemoveListener(TAction call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }
        internal TAction[] Calls() { return Listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (UnityAction a in Calls()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
    }

    /// <summary>
    /// Unlike Unity's, the two-, three- and four-argument events here have no Invoke, so their
    /// listeners can be added but not called through them.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> { }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static Material defaultMaterial;

        public Color color = Color.white;
        public bool raycastTarget = true;
        [SerializeField] Material m_Material;
        Coroutine tween;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("UI/Default"))); }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        /// <summary>Fades canvasRenderer's alpha to alpha over duration; at once if the object is inactive.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (tween != null) StopCoroutine(tween);
            tween = null;
            CanvasRenderer r = canvasRenderer;
            if (!gameObject.activeInHierarchy || duration <= 0f) { r.SetAlpha(alpha); return; }
            tween = StartCoroutine(Fade(r, r.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        IEnumerator Fade(CanvasRenderer r, float from, float to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                r.SetAlpha(Mathf.Lerp(from, to, elapsed / duration));
                yield return null;
            }
            r.SetAlpha(to);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        /// <summary>
        /// Plain fields: in Unity, setting minValue or maxValue re-clamps the current value and may
        /// fire onValueChanged; here value stays as it was.
        /// </summary>
        public float minValue = 0f;
        public float maxValue = 1f;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        /// <summary>
        /// A plain field: setting it fires no onValueChanged, unlike Unity's isOn property.
        /// </summary>
        public bool isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        /// <summary>
        /// Neither clamped to 0..1 nor reported through onValueChanged when set, unlike Unity's
        /// Scrollbar.value.
        /// </summary>
        public float value;
        public ScrollEvent onValueChanged = new ScrollEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public Vector2 normalizedPosition;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        /// <summary>
        /// Setting text fires no onValueChanged here, unlike Unity's InputField.
        /// </summary>
        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
    }
}
