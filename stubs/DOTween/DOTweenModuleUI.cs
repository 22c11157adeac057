// Stand-in for DOTween's DOTweenModuleUI: the UI tweens the game starts.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        /// <summary>
        /// Unlike DOTween's, this takes no snapping option, so positions are never rounded.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.To(target, () => target.anchoredPosition, value => target.anchoredPosition = value, endValue, Vector2.Lerp, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweener.To(target, () => target.color, value => target.color = value, endValue, Color.Lerp, duration);
        }
    }
}
