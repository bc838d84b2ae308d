/*
 * Exposes DOTween-style calls (DOFade, DOScale, DOMove and the rest) as extension methods that
 * hand each request to LeanTween and return its LTDescr, so callers can chain LeanTween setters
 * such as setOnComplete on the result. Each shortcut checks its target first and returns null
 * without scheduling anything when the target is null. Init and KillAll are empty, so calling them
 * changes nothing.
 */
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static void Init()
        {
        }

        public static void KillAll()
        {
        }
    }

    public static class ShortcutExtensions
    {
        public static LTDescr DOFade(this CanvasGroup target, float endValue, float duration)
        {
            if (target == null) return null;
            // Fades the whole group through its alpha, so every child graphic fades with it.
            return LeanTween.alphaCanvas(target, endValue, duration);
        }

        public static LTDescr DOScale(this Transform target, float endValue, float duration)
        {
            if (target == null) return null;
            // The single value becomes a uniform scale: 2 gives (2, 2, 2).
            return LeanTween.scale(target.gameObject, Vector3.one * endValue, duration);
        }

        public static LTDescr DOScale(this Transform target, Vector3 endValue, float duration)
        {
            if (target == null) return null;
            return LeanTween.scale(target.gameObject, endValue, duration);
        }

        public static LTDescr DOMove(this Transform target, Vector3 endValue, float duration)
        {
            if (target == null) return null;
            return LeanTween.move(target.gameObject, endValue, duration);
        }

        public static LTDescr DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            if (target == null) return null;
            return LeanTween.moveLocal(target.gameObject, endValue, duration);
        }

        public static LTDescr DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            if (target == null) return null;
            // Passes the RectTransform itself, not its GameObject, so LeanTween's RectTransform
            // overload of move is used.
            return LeanTween.move(target, endValue, duration);
        }

        public static LTDescr DOPunchScale(this Transform target, Vector3 punch, float duration)
        {
            if (target == null) return null;
            // Captured before the tween starts, so the completion handler can put back the exact
            // starting scale and not whatever value the tween last interpolated.
            Vector3 originalScale = target.localScale;
            // Grows to the offset scale over half the duration, then ping-pongs back. Example:
            // scale (1, 1, 1), punch (0.2, 0.2, 0.2), duration 0.4 peaks at 1.2 after 0.2 s and
            // then returns toward 1.
            return LeanTween.scale(target.gameObject, originalScale + punch, duration * 0.5f)
                .setLoopPingPong(1)
                .setOnComplete(() => {
                    // The object may have been destroyed while the tween ran, so the restore is
                    // skipped in that case.
                    if (target != null)
                    {
                        target.localScale = originalScale; // Restore original scale safely
                    }
                });
        }

        public static LTDescr DORotate(this Transform target, Vector3 to, float duration)
        {
            if (target == null) return null;
            return LeanTween.rotate(target.gameObject, to, duration);
        }
    }
}
