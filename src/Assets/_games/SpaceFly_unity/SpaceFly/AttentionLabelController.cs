/*
 * Blinks a label made of two child sprites and then destroys it.
 */
using DG.Tweening;
using UnityEngine;

namespace SpaceFly
{
    public class AttentionLabelController : MonoBehaviour
    {
        private SpriteRenderer childSpriteRenderer0;
        private SpriteRenderer childSpriteRenderer1;

        private void Awake()
        {
            childSpriteRenderer0 = transform.GetChild(0).GetComponent<SpriteRenderer>();
            childSpriteRenderer1 = transform.GetChild(1).GetComponent<SpriteRenderer>();
        }

        private void Start()
        {
            // Four 0.3 s yoyo loops fade out, in, out and in, ending fully visible after 1.2 s;
            // the second tween's completion removes the object, and the first two children must
            // carry a SpriteRenderer.
            childSpriteRenderer0.DOFade(0, 0.3f).SetLoops(4, LoopType.Yoyo);
            childSpriteRenderer1.DOFade(0, 0.3f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }

        private void up()
        {
            Destroy(gameObject);
        }
    }
}
