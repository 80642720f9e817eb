/*
 * An enemy bomber that wires up its attack and wreck behaviours and forwards lifecycle calls to
 * them. The first Start hides the object, and that first OnDisable only sets disabledOnce. Every
 * later enable restarts attack and wreck state and plays an intro. The intro shrinks the models
 * from bigScale and keeps the collider off for 2 s. It rotates the models to
 * startingRotationIntro, after which FixedUpdate rocks them randomly around the world X axis.
 * Health is 50 plus 20 per stage step, computed once in Start.
 */
using System;
using System.Collections;

using UnityEngine;

using DG.Tweening;
using FenveFen;

using SpaceFly.GameController;

namespace SpaceFly.Enemies.Bomber
{
    public class BomberController : EnemyShip
    {
        /// <summary>
        /// Particle systems recoloured by SetFlamesColor; null entries are skipped.
        /// </summary>
        public ParticleSystem[] flames;

        public float bigScale;
        public float normalScale;

        public Vector3 startingRotationIntro;

        public bool deactivateModelOnDie;

        /// <summary>
        /// Base size of each random rocking step, in degrees.
        /// </summary>
        public float rotationX;
        private float _rotX;
        /// <summary>
        /// Sign of the current swing: -1 or +1.
        /// </summary>
        private float _multipliyerRotationX;
        /// <summary>
        /// Degrees to accumulate before the swing reverses.
        /// </summary>
        private float _currentRotationX;
        /// <summary>
        /// Keeps the first swing at 60°; later swings pick a random limit.
        /// </summary>
        private bool changeRotX;

        [SerializeField]
        private Transform[] models;

        private Quaternion startingRotation;

        private PolygonCollider2D _collider;

        /// <summary>
        /// Tells the initial hide in Start apart from real deactivations, which must reset the
        /// bomber.
        /// </summary>
        private bool disabledOnce;

        private AudioSource attackSource;
        private bool rotate;
        
        private void Start()
        {
            // Hiding here triggers OnDisable, which only sets disabledOnce. Start still continues,
            // so the setup below runs.
            if (!disabledOnce)
                gameObject.SetActive(false);
            SetAttackBehaviour(GetComponent<BomberAttackBehaviour>());
            SetWreckBehaviour(GetComponent<BomberWreckBehaviour>());
            attackSource = GetComponent<AudioSource>();
            if (attackSource)
            {
                // Sound settings are read only once, at Start.
                attackSource.volume = GameSettings.GetSoundsVol();
                attackSource.mute = !GameSettings.IsSoundsEnabled();
            }
            // Gives the attack behaviour 2.5 s between shots and a vertical wander speed of 1 unit
            // per second.
            PerformAttackAwake(2.5f, 1);
            // For example, a stage whose integer value is 2 gives 50 + 40 = 90 health.
            PerformWreckAwake(GetHealthBasedUponLevel(GetCurrentStage()));
        }

        private void OnScreenObscured()
        {
            if (attackSource)
            {
                attackSource.mute = true;
            }
        }
        
        private float GetHealthBasedUponLevel(EnemiesModificationController.EnemiesModification stage)
        {
            return 50 + 20 * (int) stage;
        }
        
        private EnemiesModificationController.EnemiesModification GetCurrentStage()
        {
            // Falls back to STAGE1 when no SpaceFlyController exists.
            return SpaceFlyController.instance ? SpaceFlyController.instance.GetDifficultyLevel() : EnemiesModificationController.EnemiesModification.STAGE1;
        }

        IEnumerator Appereance()
        {
            AudioController.PlaySound("cs_rr", AudioController.StreamGroup.FX);
            var pos = transform.localPosition;
            // Pulls the bomber forward to z = -6 during the intro. Each model's scale tween resets
            // z to 0 when it finishes.
            pos.z = -6;
            transform.localPosition = pos;
            _collider = GetComponent<PolygonCollider2D>();
            // Keeps the bomber unhittable for 2 s, matching the length of the scale tween.
            _collider.enabled = false;
            for (int i = 0; i < models.Length; i++)
            {
                models[i].localScale = new Vector3(bigScale, bigScale, bigScale);
                models[i].DOScale(normalScale, 2f)
                    .OnComplete(() =>
                    {
                        pos = transform.localPosition;
                        pos.z = 0;
                        transform.localPosition = pos;
                    });
            }

            yield return new WaitForSeconds(2f);
            _collider.enabled = true;
        }
        
        private void OnEnable()
        {
            // Resets rocking so each spawn starts with a 60° swing in the negative direction.
            _multipliyerRotationX = -1;
            _currentRotationX = 60;
            changeRotX = false;
            _rotX = 0;
            if (disabledOnce)
            {
                PerformAttackOnEnable();
                PerformWreckOnEnable();
                // Saved from the first model before the intro rotation, then restored to all
                // models in OnDisable.
                startingRotation = models[0].localRotation;
                StartCoroutine(Appereance());
                for (int i = 0; i < models.Length; i++)
                {
                    // Rocking starts only after the intro rotation finishes.
                    models[i].DOLocalRotate(startingRotationIntro, 2f).OnComplete(() =>
                    {
                        rotate = true;
                    });
                }
            }
            // Subscribed on every enable and removed in OnDisable, so mute handling applies only
            // while active.
            SceneLoader.OnScreenObscured += OnScreenObscured;
        }

        private void OnDisable()
        {
            if (!disabledOnce)
            {
                disabledOnce = true;
                return;
            }
            
            PerformAttackOnDisable();
            
            for (int i = 0; i < models.Length; i++)
            {
                // Returns models to their pre-intro rotation so the next spawn's intro starts from
                // the same pose.
                models[i].localRotation = startingRotation;
            }

            rotate = false;
            disabledOnce = true;
            if (deactivateModelOnDie)
            {
                // When set, child models stay hidden after death. Nothing in this class
                // reactivates them.
                for (int i = 0; i < models.Length; i++)
                {
                    models[i].gameObject.SetActive(false);
                }
            }
            SceneLoader.OnScreenObscured -= OnScreenObscured;
        }

        private void FixedUpdate()
        {
            // Attack timing runs every step, whether or not the models are rocking.
            PerformAttackFixedUpdate();
            if (rotate)
            {
                // The step lies between a tenth and a half of rotationX, signed by the swing
                // direction. For example, with rotationX = 4 each step is 0.4° to 2°.
                var rotationStepX = UnityEngine.Random.Range(rotationX / 10f, rotationX / 2f) * _multipliyerRotationX;
                _rotX += Mathf.Abs(rotationStepX);
                // Swing size is tracked by summing absolute steps. Reaching the limit flips the
                // direction and starts a new count.
                if (_rotX >= _currentRotationX)
                {
                    _multipliyerRotationX *= -1;
                    _rotX = 0;
                    if (changeRotX)
                    {
                        // The integer overload excludes the maximum, so limits run from 60 to 89
                        // degrees.
                        _currentRotationX = UnityEngine.Random.Range(60, 90);
                    }
                    else
                    {
                        changeRotX = true;
                    }
                        
                }
                for (int i = 0; i < models.Length; i++)
                {
                    models[i].transform.Rotate(Vector3.right * rotationStepX, Space.World);
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            PerformWreckOnTriggerEnter2D(other);
        }
        
        public void SetFlamesColor(Color32 color)
        {
            foreach (var flame in flames)
            {
                if(flame)
                    flame.startColor = color;
            }
        }

        #region Protected Methods

        protected override void PerformAttackAwake(float fireRate, float movementSpeed)
        {
            // Forwards to the attack behaviour assigned in Start; the other overrides forward the
            // same way.
            attackBehaviour.AttackAwake(fireRate, movementSpeed);
        }

        protected override void PerformAttackOnEnable()
        {
            attackBehaviour.AttackOnEnable();
        }

        protected override void PerformAttackOnDisable()
        {
            attackBehaviour.AttackOnDisable();
        }

        protected override void PerformAttackFixedUpdate()
        {
            attackBehaviour.AttackFixedUpdate();
        }

        protected override void PerformWreckAwake(float health)
        {
            wreckBehavior.WreckAwake(health);
        }

        protected override void PerformWreckOnEnable()
        {
            wreckBehavior.WreckOnEnable();
        }

        protected override void PerformWreckOnTriggerEnter2D(Collider2D other)
        {
            wreckBehavior.WreckOnTriggerEnter2D(other);
        }

        protected override void PerformAttackStart()
        {
        }

        protected override void PerformWreckStart()
        {
        }
        #endregion
    }
}
