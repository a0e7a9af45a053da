// Replacement for DOTween written for this project: tweens, sequences and their settings, played by one updater object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutBack }

    // Only Yoyo is used: with it, every second loop plays backwards.
    public enum LoopType { Yoyo }

    public static class DOTween
    {
        // Tweens that play by themselves; a tween appended to a sequence is played by the sequence.
        static readonly List<Tween> active = new List<Tween>();
        static TweenUpdater updater;

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        internal static void Add(Tween t)
        {
            if (updater == null)
            {
                // First use, or the updater was destroyed (engine reset) and its tweens with it.
                active.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<TweenUpdater>();
            }
            active.Add(t);
        }

        internal static void Remove(Tween t)
        {
            active.Remove(t);
        }

        internal static int Kill(UnityEngine.Object target)
        {
            int count = 0;
            for (int i = active.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(active[i].target, target))
                {
                    active[i].killed = true;
                    active.RemoveAt(i);
                    count++;
                }
            }
            return count;
        }

        // Steps every playing tween once; tweens made meanwhile start with the next update.
        internal static void Update()
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.killed)
                    continue;
                if (t.TargetLost())
                {
                    t.killed = true;
                    active.Remove(t);
                    continue;
                }
                if (t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
                    active.Remove(t);
            }
        }
    }

    class TweenUpdater : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }
    }

    public abstract class Tween
    {
        // Frames add up 0.02 s steps in float; this keeps 25 of them from falling short of 0.5 s.
        internal const float Epsilon = 0.0001f;

        internal UnityEngine.Object target;
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.Linear;
        internal bool relative;
        internal bool unscaled;
        internal bool killed;
        internal Action onStart;
        internal Action onComplete;
        internal bool begun;
        internal bool complete;
        internal float elapsed;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        // Moves the tween on by dt; true once it has completed.
        internal bool Step(float dt)
        {
            return Goto(elapsed + dt);
        }

        // Puts the tween at the given time since its start (all loops counted); true at the end.
        internal bool Goto(float time)
        {
            elapsed = time;
            if (!begun)
            {
                begun = true;
                Begin();
                if (onStart != null) onStart();
            }
            bool end = duration <= 0 || time >= FullDuration - Epsilon;
            int loop;
            float pos;
            if (end)
            {
                loop = loops < 0 ? 0 : loops - 1;
                pos = 1;
            }
            else
            {
                loop = (int)(time / duration);
                pos = time / duration - loop;
            }
            if (loop % 2 == 1)
                pos = 1 - pos;
            Apply(Evaluate(pos));
            if (end && !complete && !killed)
            {
                complete = true;
                if (onComplete != null) onComplete();
            }
            return end;
        }

        float Evaluate(float u)
        {
            if (ease == Ease.OutBack)
            {
                const float s = 1.70158f;
                u -= 1;
                return u * u * ((s + 1) * u + s) + 1;
            }
            return u;
        }

        // True when the tween had a target that has been destroyed since.
        internal virtual bool TargetLost()
        {
            return !ReferenceEquals(target, null) && target == null;
        }

        // Takes the start values, on the first update.
        protected abstract void Begin();

        // Sets the values for the eased position: 0 start, 1 end.
        protected abstract void Apply(float position);
    }

    public sealed class Tweener : Tween
    {
        readonly Action<Tweener> begin;
        readonly Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Action<Tweener> begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            DOTween.Add(this);
        }

        protected override void Begin()
        {
            begin(this);
        }

        protected override void Apply(float position)
        {
            apply(position);
        }
    }

    public sealed class Sequence : Tween
    {
        class Part
        {
            public float time;
            public Tween tween;
            public Action callback;
        }

        readonly List<Part> parts = new List<Part>();
        float position = -1;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            parts.Add(new Part { time = duration, tween = t });
            duration += t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            parts.Add(new Part { time = duration, callback = callback });
            return this;
        }

        internal override bool TargetLost()
        {
            foreach (Part part in parts)
                if (part.tween != null && !part.tween.complete && part.tween.TargetLost())
                    return true;
            return false;
        }

        protected override void Begin()
        {
        }

        // Runs the callbacks passed since the last position and puts each reached tween at its time.
        protected override void Apply(float u)
        {
            float p = u * duration;
            float last = position;
            position = p;
            foreach (Part part in parts)
            {
                if (killed)
                    return;
                float at = part.time - Epsilon;
                if (part.callback != null)
                {
                    if ((last < at && at <= p) || (p < at && at <= last))
                        part.callback();
                }
                else if (p >= at || part.tween.begun)
                {
                    float local = Mathf.Clamp(p - part.time, 0, part.tween.FullDuration);
                    if (!part.tween.begun || local != part.tween.elapsed)
                        part.tween.Goto(local);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        // The object that DOKill on it stops the tween by.
        public static T SetTarget<T>(this T t, UnityEngine.Object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        // True plays the tween on unscaled time.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnStart<T>(this T t, Action action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
