// Stands in for DOTween (Demigiant), written from the game's calls: the Rigidbody2D shortcuts (need UnityEngine's Rigidbody2D).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions43
    {
        /// <summary>Moves the body by setting its position each frame.</summary>
        public static Tweener DOMove(this Rigidbody2D target, Vector2 endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration,
                (a, b, p) => (Vector2)ShortcutExtensions.Lerp(snapping)(a, b, p));
        public static Tweener DOMoveX(this Rigidbody2D target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, ShortcutExtensions.Lerp1(snapping));
        public static Tweener DOMoveY(this Rigidbody2D target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration, ShortcutExtensions.Lerp1(snapping));
    }
}
