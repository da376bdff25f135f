// Stand-in for DOTween (DG.Tweening), written for this port's scripts: the extension methods they call.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, null, 0f);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Add(null, null, interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(null, callback, 0f);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // complete: jump to the end first (a sequence's own callbacks are skipped, as in DOTween).
        // A tween inside a sequence is controlled by the sequence only.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed || t.owner != null)
            {
                return;
            }
            if (complete)
            {
                t.Goto(t.duration, false);
            }
            t.Die();
        }

        public static bool IsPlaying(this Tween t)
        {
            return !t.killed && (t.owner == null || t.owner.IsPlaying());
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return TweenManager.Create(target, duration, () => from = target.localScale,
                f => target.localScale = Lerp(from, endValue, f));
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = default;
            return TweenManager.Create(target, duration, () => from = target.color,
                f => target.color = new Color(Lerp(from.r, endValue.r, f), Lerp(from.g, endValue.g, f),
                    Lerp(from.b, endValue.b, f), Lerp(from.a, endValue.a, f)));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return TweenManager.Create(target, duration, () => from = target.localPosition.x, f =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(Lerp(from, endValue, f), p.y, p.z);
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotate(target, endValue, duration, true);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotate(target, endValue, duration, false);
        }

        // Euler angles from the start, each axis the short way round (DOTween's RotateMode.Fast).
        private static Tweener Rotate(Transform target, Vector3 endValue, float duration, bool local)
        {
            Vector3 from = default;
            Vector3 change = default;
            return TweenManager.Create(target, duration, () =>
            {
                from = local ? target.localEulerAngles : target.eulerAngles;
                change = new Vector3(Shortest(endValue.x - from.x), Shortest(endValue.y - from.y),
                    Shortest(endValue.z - from.z));
            }, f =>
            {
                Quaternion q = f == 1f ? Quaternion.Euler(endValue.x, endValue.y, endValue.z)
                    : Quaternion.Euler(from.x + change.x * f, from.y + change.y * f, from.z + change.z * f);
                if (local)
                {
                    target.localRotation = q;
                }
                else
                {
                    target.rotation = q;
                }
            });
        }

        private static float Shortest(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
            {
                return delta - 360f;
            }
            return delta < -180f ? delta + 360f : delta;
        }

        private static float Lerp(float a, float b, float f)
        {
            return f == 1f ? b : a + (b - a) * f;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.z, b.z, f));
        }
    }
}
