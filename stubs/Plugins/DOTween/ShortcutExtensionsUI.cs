// Stands in for DOTween (Demigiant), written from the game's calls: the UI shortcuts (needs UnityEngine.UI's Image and CanvasGroup).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        /// <summary>Tweens the alpha of the group.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tweener.Make(target, () => target.alpha, a => target.alpha = a, endValue, duration, ShortcutExtensions.Lerp1(false));

        /// <summary>Tweens the alpha of the image's colour.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Tweener.Make(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, ShortcutExtensions.Lerp1(false));
    }
}
