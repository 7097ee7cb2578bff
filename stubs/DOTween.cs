// Stand-in for the DOTween library (DG.Tweening): a small working tween library with the members that
// src/ calls. Values move over the frames (the engine's frame loop steps them); a sequence plays its
// parts one after another and runs its callbacks when it gets there. A tween whose target is destroyed
// is killed. Pause and Kill are extensions, so they may be called on a tween that is still null.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutBack }
    public enum LoopType { Restart, Yoyo }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float elapsed;
        internal bool killed, paused;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;

        internal abstract float Duration { get; }
        internal float FullDuration { get { return Duration * loops; } }

        /// <summary>Moves to time t; false once it is done or its target is gone.</summary>
        internal bool Goto(float t)
        {
            if (killed) return false;
            elapsed = Math.Min(t, FullDuration);
            return Apply() && elapsed < FullDuration;
        }

        internal abstract bool Apply();

        internal float Position()
        {
            if (Duration <= 0) return 1;
            int loop = Math.Min((int)(elapsed / Duration), loops - 1);
            float p = Math.Min((elapsed - loop * Duration) / Duration, 1);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    float q = p - 1;
                    return q * q * ((s + 1) * q + s) + 1;
                default: return 1 - (1 - p) * (1 - p);
            }
        }
    }

    /// <summary>One value of one target; the start value is read when the tween starts playing.</summary>
    public sealed class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Func<Action<float>> startup;
        Action<float> setter;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }

        internal override float Duration { get { return duration; } }

        internal override bool Apply()
        {
            if (!target) return false;
            if (setter == null) setter = startup();
            setter(Position());
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();
        float length;

        internal override float Duration { get { return length; } }

        internal void Add(Tween tween, TweenCallback callback)
        {
            items.Add(new Item { at = length, tween = tween, callback = callback });
            if (tween != null) length += tween.FullDuration;
        }

        internal override bool Apply()
        {
            foreach (Item item in items)
            {
                if (item.done || elapsed < item.at) continue;
                if (item.tween != null)
                {
                    item.done = !item.tween.Goto(elapsed - item.at);
                    continue;
                }
                item.done = true;
                try
                {
                    item.callback();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
            return true;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        public static Sequence Sequence() { return Play(new Sequence()); }

        internal static T Play<T>(T tween) where T : Tween
        {
            running.Add(tween);
            return tween;
        }

        internal static void Stop(Tween tween) { running.Remove(tween); }
        internal static void Clear() { running.Clear(); }

        internal static void Step(float deltaTime)
        {
            foreach (Tween t in running.ToArray())
                if (!t.paused && !t.Goto(t.elapsed + deltaTime)) running.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            return DOTween.Play(new Tweener(target, duration, startup));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = Vector3.Lerp(from, endValue, p);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float from = target.localPosition.y;
                return p => target.localPosition = new Vector3(target.localPosition.x, from + (endValue - from) * p, target.localPosition.z);
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            // Moves localPosition.y in this stub. DOTween's DOAnchorPosY moves anchoredPosition.y,
            // which differs when the anchors or pivot are off the parent's centre.
            return target.DOLocalMoveY(endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Color from = target.color;
                return p => target.color = Color.Lerp(from, endValue, p);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // Values below 1 become 1 in this stub; in DOTween, -1 loops forever.
            t.loops = Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.Stop(t);
            s.Add(t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Pause(this Tween t)
        {
            if (t != null) t.paused = true;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            if (complete) t.Goto(t.FullDuration);
            t.killed = true;
        }
    }
}
