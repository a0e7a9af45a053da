// Replacement for DOTween written for this project: the shortcut tweens on engine objects, and DOKill.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Each shortcut takes its start value on the first update; with SetRelative the end value
        // is added to the start.
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero, to = endValue;
            return new Tweener(target, duration,
                t => { from = target.localPosition; to = t.relative ? from + endValue : endValue; },
                e => target.localPosition = from + (to - from) * e);
        }

        // Euler angles in degrees. Relative turns by them from the start rotation.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            bool relative = false;
            return new Tweener(target, duration,
                t => { from = target.localRotation; relative = t.relative; },
                e => target.localRotation = relative
                    ? from * Quaternion.Euler(endValue * e)
                    : Quaternion.Lerp(from, Quaternion.Euler(endValue), e));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = Vector3.zero, to = Vector3.one * endValue;
            return new Tweener(target, duration,
                t => { from = target.localScale; to = t.relative ? from + Vector3.one * endValue : Vector3.one * endValue; },
                e => target.localScale = from + (to - from) * e);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            float from = 0, to = endValue;
            return new Tweener(target, duration,
                t => { from = target.color.a; to = t.relative ? from + endValue : endValue; },
                e => { Color c = target.color; c.a = from + (to - from) * e; target.color = c; });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = 0, to = endValue;
            return new Tweener(target, duration,
                t => { from = target.anchoredPosition.x; to = t.relative ? from + endValue : endValue; },
                e => { Vector2 p = target.anchoredPosition; p.x = from + (to - from) * e; target.anchoredPosition = p; });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = endValue, to = endValue;
            return new Tweener(target, duration,
                t =>
                {
                    from = target.color;
                    to = t.relative
                        ? new Color(from.r + endValue.r, from.g + endValue.g, from.b + endValue.b, from.a + endValue.a)
                        : endValue;
                },
                e => target.color = new Color(from.r + (to.r - from.r) * e, from.g + (to.g - from.g) * e,
                    from.b + (to.b - from.b) * e, from.a + (to.a - from.a) * e));
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            float from = 0, to = endValue;
            return new Tweener(target, duration,
                t => { from = target.value; to = t.relative ? from + endValue : endValue; },
                e => target.value = from + (to - from) * e);
        }

        // Stops, without their callbacks, the playing tweens made on this object (a transform's
        // shortcuts are made on the transform). Tweens inside a sequence belong to the sequence,
        // which is stopped by the target it was given.
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }
    }
}
