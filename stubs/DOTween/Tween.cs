// Stand-in for DOTween (DG.Tweening), written for this port's scripts: only what they call.
// Tweens are driven by the UnityEngine stand-in's frame loop (Engine.onFrame, Time.deltaTime).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four eases exist here; DOTween's Ease enum has many more, such as InSine and
    /// OutElastic.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        OutBounce
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            TweenManager.Add(s);
            return s;
        }
    }

    /// <summary>
    /// Unlike DOTween's tweens, these have no loops, pausing or rewinding: each waits out its
    /// delay, runs forward once and is killed.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onKill;
        internal Sequence owner;
        internal bool killed;
        private float waited;
        private float elapsed;

        // Puts the tween at a position of its own timeline (delay not included); false when its target is gone.
        internal abstract bool Goto(float position, bool withCallbacks);

        // One frame for a tween that is not inside a sequence; true when it has ended.
        internal bool Update(float dt)
        {
            if (waited < delay)
            {
                waited += dt;
                if (waited < delay - TweenManager.Epsilon)
                {
                    return false;
                }
                dt = Math.Max(0f, waited - delay);
                waited = delay;
            }
            elapsed = elapsed + dt >= duration - TweenManager.Epsilon ? duration : elapsed + dt;
            return !Goto(elapsed, true) || elapsed >= duration;
        }

        internal virtual void Die()
        {
            if (killed)
            {
                return;
            }
            killed = true;
            if (onKill != null)
            {
                TweenManager.Call(onKill);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object target;
        private readonly Action startup;
        private readonly Action<float> apply;
        private bool started;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override bool Goto(float position, bool withCallbacks)
        {
            if (target == null)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                startup();
            }
            apply(position >= duration ? 1f : TweenManager.Evaluate(ease, position / duration));
            return true;
        }
    }

    // Plays its appended tweens, intervals and callbacks one after another. Its own ease is not used.
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> items = new List<Item>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(Tween tween, TweenCallback callback, float interval)
        {
            if (tween != null)
            {
                if (tween.owner != null || tween.killed)
                {
                    return;
                }
                tween.owner = this;
                items.Add(new Item { at = duration + tween.delay, tween = tween });
                duration += tween.delay + tween.duration;
            }
            else if (callback != null)
            {
                items.Add(new Item { at = duration, callback = callback });
            }
            duration += interval;
        }

        internal override bool Goto(float position, bool withCallbacks)
        {
            for (int i = 0; i < items.Count && !killed; i++)
            {
                Item item = items[i];
                if (item.done || position < item.at - TweenManager.Epsilon)
                {
                    continue;
                }
                if (item.tween == null)
                {
                    item.done = true;
                    if (withCallbacks)
                    {
                        TweenManager.Call(item.callback);
                    }
                    continue;
                }
                float local = position - item.at;
                local = local >= item.tween.duration - TweenManager.Epsilon ? item.tween.duration : local;
                // A nested tween whose target is gone is dropped; the rest of the sequence goes on.
                item.done = !item.tween.Goto(local, withCallbacks) || local >= item.tween.duration;
            }
            return true;
        }

        internal override void Die()
        {
            base.Die();
            foreach (Item item in items)
            {
                item.tween?.Die();
            }
        }
    }

    internal static class TweenManager
    {
        // Time summed frame by frame drifts a little: this much short of a time counts as reaching it.
        internal const float Epsilon = 1e-4f;
        private static readonly List<Tween> active = new List<Tween>();

        static TweenManager()
        {
            Engine.onFrame += Update;
            Engine.onReset += active.Clear;
        }

        internal static void Add(Tween t)
        {
            active.Add(t);
        }

        internal static Tweener Create(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            Tweener t = new Tweener(target, duration, startup, apply);
            Add(t);
            return t;
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            var ended = new List<Tween>();
            foreach (Tween t in active.ToArray())
            {
                if (!t.killed && t.owner == null && t.Update(dt))
                {
                    ended.Add(t);
                }
            }
            // As DOTween does, the tweens that ended this frame are killed (OnKill) once every tween has moved.
            foreach (Tween t in ended)
            {
                t.Die();
            }
            active.RemoveAll(t => t.killed || t.owner != null);
        }

        // As DOTween's safe mode does, an error inside a callback is reported and does not stop the tweens.
        internal static void Call(TweenCallback callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween callback failed: " + e.GetType().Name + ": " + e.Message);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default:
                    return -t * (t - 2f);
            }
        }
    }
}
