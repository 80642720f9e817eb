/*
 * Renderer handler for a flying enemy. It reads visibility from its SpriteRenderer, sets the
 * renderer's colour, and turns the entity by switching the parent's local Y rotation between 0 and
 * 180 degrees. The flash, emergence, black-colour and death hooks have no effect here.
 */
using Platformer.Attack;
using UnityEngine;

namespace Platformer.Enemy
{
    public class RendererFlyHandler : MonoBehaviour, IRendererHandler
    {
        [SerializeField]
        private bool isFaceRotatedRight;

        private SpriteRenderer mainRenderer;
        private Vector3 currRotate;

        private void Awake()
        {
            mainRenderer = GetComponent<SpriteRenderer>();

            // The parent's rotation is cached once; later flips change the cached copy and write
            // it back, so any rotation set elsewhere after Awake is overwritten on the next flip.
            currRotate = transform.parent.localEulerAngles;
        }

        public bool IsVisible
        {
            get
            {
                return mainRenderer.isVisible;
            }
        }

        public bool IsRotatedRight
        {
            get
            {
                return isFaceRotatedRight;
            }
            set
            {
                isFaceRotatedRight = value;
            }
        }

        public void ShowFlashHit()
        {
        }

        public void EmergenceEntity()
        {
        }

        public void OnActiveEntity()
        {
            mainRenderer.color = Color.white;
        }

        public void FlipFaceRotate()
        {
            isFaceRotatedRight = !isFaceRotatedRight;

            // Any Y other than 180, including 0, becomes 180.
            if (currRotate.y == 180)
            {
                currRotate.y = 0;
            }
            else
            {
                currRotate.y = 180;
            }

            transform.parent.localEulerAngles = currRotate;
        }

        public void SetFaceRotate(bool isFaceRotatedRight)
        {
            // Flips only when the requested facing differs from the stored flag, so the flag and
            // the rotation change together.
            if (isFaceRotatedRight != this.isFaceRotatedRight)
            {
                FlipFaceRotate();
            }
        }

        public void SetColorDefault()
        {
            mainRenderer.color = Color.white;
        }

        public void SetColor_BlackDefault()
        {
        }

        public void SetColor(Color newColor)
        {
            mainRenderer.color = newColor;
        }

        public void SetColor_Black(Color newColorBlack)
        {
        }


        public void SetDieEntity(IUniqueAttack effectComponent, EnemyCore entity)
        {
        }
    }
}
