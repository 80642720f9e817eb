/*
 * Drives how a Spine-animated ground enemy looks: its facing, its tint and flash colors, its
 * fade-in and its death visuals. Awake caches the renderers, the optional ragdoll and the starting
 * transform values, and OnActiveEntity restores them. SetDieEntity chooses a death coroutine from
 * the killing attack's type. For most types it also calls AddForceBody, which sets the die
 * animation and throws the ragdoll away from the player. Each death coroutine ends by disabling
 * both the skeleton and mesh renderers, so OnActiveEntity has to run before the entity is shown
 * again.
 */
using Platformer.Attack;
using Spine.Unity;
using Spine.Unity.Modules;
using System.Collections;
using UnityEngine;
namespace Platformer.Enemy
{
    [RequireComponent(typeof(MeshRenderer))]
    public class RendererGroundHandler : MonoBehaviour, IRendererHandler
    {
        /// <summary>
        /// Tracks which way the face points. FlipFaceRotate keeps it in step with the y rotation
        /// stored in currRotate.
        /// </summary>
        [SerializeField] bool isFaceRotatedRight;

        MeshRenderer mainRenderer;
        SkeletonRenderer skeletonRenderer;
        SkeletonRagdoll2D ragdoll;

        Color defaultColor;
        /// <summary>
        /// These are transform values captured in Awake. currRotate also holds the Euler angles
        /// last applied, with y kept at 0 or 180.
        /// </summary>
        Vector3 defaultBodyPosition, currRotate, defaultScale;

        private void Awake()
        {
            mainRenderer = GetComponent<MeshRenderer>();
            skeletonRenderer = GetComponent<SkeletonRenderer>();
            ragdoll = GetComponent<SkeletonRagdoll2D>();

            defaultBodyPosition = transform.localPosition;
            defaultScale = transform.localScale;
            currRotate = transform.localEulerAngles;
        }

        private void Start()
        {
            // Until Start runs, defaultColor is default(Color). SetColorDefault treats that value
            // as unset and skips it.
            defaultColor = Color.white;
        }

        #region Implementation of IRendererHandler

        public bool IsVisible => mainRenderer.isVisible;

        public bool IsRotatedRight
        {
            get { return isFaceRotatedRight; }
            set { isFaceRotatedRight = value; }
        }

        public void FlipFaceRotate()
        {
            isFaceRotatedRight = !isFaceRotatedRight;
            // Turning 180 degrees about y mirrors the body. Any y other than exactly 180 counts as
            // unflipped, so 0 goes to 180 and 180 goes back to 0.
            if (currRotate.y == 180)
            {
                currRotate.y = 0;
            }
            else
            {
                currRotate.y = 180;
            }
            transform.localEulerAngles = currRotate;
        }

        public void SetFaceRotate(bool isFaceRotatedRight)
        {
            // Flips only on a mismatch, so repeating the current direction changes nothing.
            if (isFaceRotatedRight != this.isFaceRotatedRight)
            {
                FlipFaceRotate();
            }
        }

        public void OnActiveEntity()
        {
            // Undoes what the death paths change: AcceleratorDie moves, scales and spins the
            // transform, and every death path disables both renderers and alters the tint.
            transform.localEulerAngles = currRotate;
            transform.localPosition = defaultBodyPosition;
            transform.localScale = defaultScale;

            skeletonRenderer.enabled = true;
            mainRenderer.enabled = true;

            SetColorDefault();
            SetColor_BlackDefault();
        }
        #endregion

        //-- Color utils
        public Color GetCurrentColor()
        {
            return skeletonRenderer.skeleton.GetColor();
        }

        public void SetColorDefault()
        {
            if (defaultColor != default(Color))
                skeletonRenderer.skeleton.SetColor(defaultColor);
        }

        public void SetColor_BlackDefault()
        {
            // The black tint is a material property whose ID is read from the current player's
            // renderer, and Color.clear removes it. Reading material gives this renderer its own
            // material instance.
            mainRenderer.material.SetColor(PlayerController.CurrentPlayer.playerRenderer.BlackColorID, Color.clear);
        }

        public void SetColor(Color newColor)
        {
            skeletonRenderer.skeleton.SetColor(newColor);
        }

        public void SetColor_Black(Color newColorBlack)
        {
            mainRenderer.material.SetColor(PlayerController.CurrentPlayer.playerRenderer.BlackColorID, newColorBlack);
        }

        public void ShowFlashHit()
        {
            // While the reset is still pending, a new hit is ignored, so rapid hits don't restart
            // the 0.2 s gray flash.
            if (IsInvoking("SetColor_BlackDefault"))
                return;

            SetColor_Black(Color.gray);
            // The reset is invoked by name. Renaming SetColor_BlackDefault therefore breaks this
            // call, the IsInvoking check above and the CancelInvoke in AcceleratorDie.
            Invoke("SetColor_BlackDefault", 0.2f);
        }

        public void EmergenceEntity()
        {
            StartCoroutine(EmergenceEntityAction(Color.red));
        }

        public void EmergenceEntity(Color effectColor)
        {
            StartCoroutine(EmergenceEntityAction(effectColor));
        }

        public void EvaporationEntity()
        {
            // Fades from defaultColor. EvaporationEntityAction replaces a Color.clear argument
            // with the skeleton's current color.
            StartCoroutine(EvaporationEntityAction(defaultColor));
        }

        public void EvaporationEntity(Color effectColor)
        {
            StartCoroutine(EvaporationEntityAction(effectColor));
        }

        protected IEnumerator EmergenceEntityAction(Color effectColor)
        {
            // Alpha rises by Time.deltaTime each frame, so the fade-in takes about a second,
            // roughly 60 frames at 60 fps. It always ends on plain white, whatever color was
            // passed.
            effectColor.a = 0;
            while (effectColor.a < 0.99f)
            {
                effectColor.a += Time.deltaTime;
                SetColor(effectColor);
                yield return null;
            }
            SetColor(Color.white);
        }

        protected IEnumerator EvaporationEntityAction(Color effectColor)
        {
            // The body stays unchanged for 1.5 s. Then alpha falls by Time.deltaTime per frame, so
            // a fully opaque color fades out in about one more second.
            yield return new WaitForSeconds(1.5f);
            
            if(effectColor == Color.clear)
            {
                effectColor = GetCurrentColor();
            }

            while (effectColor.a > 0)
            {
                yield return null;
                effectColor.a = Mathf.Max(0, effectColor.a - Time.deltaTime);
                SetColor(effectColor);
            }

            // The ragdoll is removed only after alpha has reached zero.
            if (ragdoll)
            {
                ragdoll.Remove();
            }

            skeletonRenderer.enabled = false;
            mainRenderer.enabled = false;
        }

        public void SetDieEntity(IUniqueAttack effectComponent, EnemyCore entity)
        {
            // Without an attack, the entity evaporates and is thrown with a small force of 13 by
            // 10.
            if (effectComponent == null)
            {
                EvaporationEntity();
                AddForceBody(entity, 13, 10);
            }
            else
            {
                // Each attack type pairs a death coroutine with a throw strength for AddForceBody.
                // Shotgun and Flamethrower share the burn effect but throw differently:
                // Flamethrower's negative y pushes the body slightly downward.
                switch (effectComponent.AttackType)
                {
                    case AttackType.Melee:
                        EvaporationEntity();
                        AddForceBody(entity, 25, 20);
                    break;

                    case AttackType.Shotgun:
                        StartCoroutine(BurntToAshes(effectComponent.GetColorEntity()));
                        AddForceBody(entity, 40, 20);
                    break;

                    case AttackType.Howitzer:
                        StartCoroutine(PoisonDie(effectComponent.GetColorEntity()));
                        AddForceBody(entity, 55, 7);
                    break;

                    case AttackType.Flamethrower:
                        StartCoroutine(BurntToAshes(effectComponent.GetColorEntity()));
                        AddForceBody(entity, 20, -2);
                        break;

                    case AttackType.LaserGun:
                        StartCoroutine(LasergunDie(effectComponent.GetColorEntity()));
                        AddForceBody(entity, 0, 0);
                        break;

                    case AttackType.Accelerator:
                        // Accelerator skips AddForceBody, so neither the die animation nor the
                        // ragdoll is triggered here.
                        StartCoroutine(AcceleratorDie());
                        entity.SetNoShadowAnimation(true);
                        break;

                    default:
                        EvaporationEntity();
                        AddForceBody(entity, 20, 7);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same fade as EvaporationEntityAction with a shorter 0.3 s delay, but leaves any
        /// ragdoll in place.
        /// </summary>
        IEnumerator HideEntity(Color effectColor)
        {
            yield return new WaitForSeconds(0.3f);

            if (effectColor == Color.clear)
            {
                effectColor = GetCurrentColor();
            }

            while (effectColor.a > 0)
            {
                yield return null;
                effectColor.a = Mathf.Max(0, effectColor.a - Time.deltaTime);
                SetColor(effectColor);
            }

            skeletonRenderer.enabled = false;
            mainRenderer.enabled = false;
        }

        IEnumerator LasergunDie(Color effectColor)
        {
            // Keeps the body unchanged for 1.4 s, then removes the ragdoll and hides the body.
            yield return new WaitForSeconds(1.4f);

            if (ragdoll)
            {
                ragdoll.Remove();
            }

            skeletonRenderer.enabled = false;
            mainRenderer.enabled = false;
        }

        IEnumerator BurntToAshes(Color effectColor)
        {
            yield return new WaitForSeconds(0.3f);

            // A Color.clear argument is replaced by the skeleton's current tint as the starting
            // color.
            if (effectColor == Color.clear)
            {
                effectColor = GetCurrentColor();
            }

            var targetColor = Color.black;
            while (effectColor.a > 0.05f)
            {
                yield return null;
                // The target's alpha keeps falling by 1.5 per second, going below zero. Meanwhile
                // Lerp moves only a deltaTime share of the way each frame, about 1/60 at 60 fps.
                // The color darkens toward black, and the loop ends once alpha is 0.05 or less.
                targetColor.a -= Time.deltaTime * 1.5f;
                effectColor = Color.Lerp(effectColor, targetColor, Time.deltaTime);

                SetColor(effectColor);
            }

            if (ragdoll)
            {
                ragdoll.Remove();
            }

            skeletonRenderer.enabled = false;
            mainRenderer.enabled = false;
        }

        IEnumerator AcceleratorDie()
        {
            // Starts from defaultColor, or from the current tint if defaultColor is clear, and
            // cancels the pending flash reset so the gray tint stays on.
            var effectColor = defaultColor;
            if (effectColor == Color.clear)
            {
                effectColor = GetCurrentColor();
            }

            CancelInvoke("SetColor_BlackDefault");
            SetColor_Black(Color.gray);

            yield return new WaitForSeconds(0.2f);

            while (effectColor.a > 0)
            {
                var deltaTime = Time.deltaTime;

                effectColor.a = Mathf.Max(0, effectColor.a - deltaTime * 1.5f);
                SetColor(effectColor);

                // Shrinks toward zero from whichever sign x has. For a scale of (-1, 1, 1) and
                // deltaTime 0.02, the step is (-0.014, 0.014, 0.014), giving (-0.986, 0.986,
                // 0.986).
                if (transform.localScale.x > 0.01f)
                {
                    transform.localScale -= Vector3.one * deltaTime * 0.7f;
                }
                else if (transform.localScale.x < -0.01f)
                {
                    transform.localScale -= new Vector3(-1, 1, 1) * deltaTime * 0.7f;
                }
                else
                {
                    // Once x is within 0.01 of zero, continue skips the yield. The rest of the
                    // fade then runs within the same frame, with no further spin or rise.
                    continue;
                }

                // Spins 250 degrees per second about z and rises 4 units per second while
                // shrinking.
                transform.localEulerAngles -= Vector3.forward * (250 * deltaTime);
                transform.localPosition += Vector3.up * (deltaTime * 4);
                yield return null;
            }

            skeletonRenderer.enabled = false;
            mainRenderer.enabled = false;
        }

        IEnumerator PoisonDie(Color effectColor)
        {
            yield return new WaitForSeconds(0.1f);

            if (effectColor == Color.clear)
            {
                effectColor = GetCurrentColor();
            }

            // Follows the same pattern as BurntToAshes, but fades toward green, with the target
            // alpha falling 1 per second after a 0.1 s delay.
            var targetColor = Color.green;
            while (effectColor.a > 0.05f)
            {
                yield return null;
                targetColor.a -= Time.deltaTime;
                effectColor = Color.Lerp(effectColor, targetColor, Time.deltaTime);

                SetColor(effectColor);
            }

            if (ragdoll)
            {
                ragdoll.Remove();
            }

            skeletonRenderer.enabled = false;
            mainRenderer.enabled = false;
        }


        void AddForceBody(EnemyCore entity, float forceX, float forceY)
        {
            // The die animation is set even when the body has no ragdoll. Without a ragdoll, no
            // force is applied.
            entity.SetDieAnimation(true);
            if (ragdoll)
            {
                ragdoll.Apply();

                // A zero force, as used for the laser death, still switches to the ragdoll but
                // skips the push and the random spread.
                if (forceX == 0 && forceY == 0)
                {
                    return;
                }

                // Pushes the body away from the player. The sign is +1 when the entity is at or to
                // the right of the player, since Mathf.Sign(0) is 1. For example, a melee kill to
                // the player's left gives -25, and the ±10 spread then yields a value between -35
                // and -15.
                forceX *= Mathf.Sign(entity.transform.position.x - PlayerController.CurrentPlayer.transform.position.x);

                forceX += Random.Range(-10.0f, 10f);
                forceY += Random.Range(-5.0f, 5f);

                ragdoll.RootRigidbody.AddForce(new Vector2(forceX, forceY), ForceMode2D.Impulse);
                ragdoll.RootRigidbody.AddTorque(Random.Range(-20.0f, 20f), ForceMode2D.Impulse);
            }
        }
    }
}
