// Stand-in for DOTween (DG.Tweening), not DOTween: a tween puts the transform at its end value at
// once; the animation in between is the renderer's.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOLocalMove(this Transform target, Vector3 endValue, float duration) => target.localPosition = endValue;

        public static void DOLocalRotate(this Transform target, Vector3 endValue, float duration) => target.localEulerAngles = endValue;
    }
}
