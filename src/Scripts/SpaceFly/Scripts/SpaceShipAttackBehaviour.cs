/*
 * Handles the player ship's weapons. StartAttack turns on the fire sound and flash and picks the
 * fire stream and rocket count from saved upgrade grades; both grades are 0 unless a
 * SpaceFlyController exists. DoubleFireRate temporarily swaps in a power-up stream, and
 * ActivateRageRockets launches rocket waves after part of the wing animation. The attack audio is
 * muted when sounds are disabled in settings or the screen is obscured during scene loading.
 */
using System.Collections;
using UnityEngine;

namespace SpaceFly
{
    public class SpaceShipAttackBehaviour : MonoBehaviour
    {
        [SerializeField] GameObject[] fireStreams;
        [SerializeField] GameObject fireStreamPowerUp;
        [SerializeField] ParticleSystem doubleFireEffect;

        [SerializeField] Transform rageRockets;
        [SerializeField] Animation wingsAnimation;
        [SerializeField] GameObject flash;
        [SerializeField] float fireRateSoundDelta = 0.25f;


        AudioSource audioSource;

        int maxRocketsForLaunchNumber;
        int currentRocketsForLaunchNumber;

        GameObject currentFireStream;
        Coroutine doubleFireRate;

        void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            // Assigns the static callback, replacing any handler set before; OnDestroy clears it.
            GameSettings.OnSoundsEnabled = ToggleSoundAttack;
        }

        void OnDestroy()
        {
            GameSettings.OnSoundsEnabled = null;
        }

        void OnEnable()
        {
            // The subscription lives only while enabled, so a disabled ship does not react to
            // scene-load events.
            FenveFen.SceneLoader.OnScreenObscured += OnScreenObscured;
        }

        void OnDisable()
        {
            FenveFen.SceneLoader.OnScreenObscured -= OnScreenObscured;
        }

        void OnScreenObscured()
        {
            audioSource.mute = true;
        }

        void Start()
        {
            // Volume is set once in Start; mute toggles never change it.
            audioSource.volume = 0.15f;
            flash.SetActive(false);
        }

        void ToggleSoundAttack(bool isEnabled)
        {
            audioSource.mute = !isEnabled;
        }


        public void StartAttack()
        {
            audioSource.Play();
            flash.SetActive(true);
            SetShellStreamType();
            SetRocketAttackType();
        }

        public void StopFireSound()
        {
            audioSource.Stop();
        }

        void SetShellStreamType()
        {
            int fireGrade = 0;
            if (GameController.SpaceFlyController.instance)
            {
                fireGrade = SaveManager.GetCurrShipFireGrade();
            }
            else if (GameController.SpaceFlyComicsController.instance)
            {
                fireGrade = 0;
            }

            // The grade is used directly as an index, so fireStreams must have more entries than
            // the highest saved grade.
            currentFireStream = fireStreams[fireGrade];
            currentFireStream.SetActive(true);
        }

        void SetRocketAttackType()
        {
            int rocketsGrade = 0;
            if (GameController.SpaceFlyController.instance)
            {
                rocketsGrade = SaveManager.GetCurrShipRocketsGrade();
            }
            else if (GameController.SpaceFlyComicsController.instance)
            {
                rocketsGrade = 0;
            }

            // Two rockets per grade step on top of a base of 2: grade 0 fires 2, grade 2 fires 6.
            currentRocketsForLaunchNumber = 2 + (2 * rocketsGrade);
        }

        public void DoubleFireRate()
        {
            // Stopping a running coroutine and starting a new one restarts the full
            // DOUBLE_FIRE_TIME instead of stacking it.
            if (doubleFireRate != null) StopCoroutine(doubleFireRate);
            doubleFireRate = StartCoroutine(DoubleFireRateCoroutine());
        }

        public void ActivateRageRockets()
        {
            wingsAnimation.Play();
            // Rockets launch after 10% of the wing clip's length.
            StartCoroutine(ActivateRockets(wingsAnimation.clip.length * 0.1f));
        }

        IEnumerator DoubleFireRateCoroutine()
        {
            doubleFireEffect.Play();
            currentFireStream.SetActive(false);
            fireStreamPowerUp.SetActive(true);
            yield return new WaitForSeconds(Constants.DOUBLE_FIRE_TIME);
            // The normal stream comes back on and the power-up stream and effect turn off when the
            // timer ends.
            currentFireStream.SetActive(true);
            fireStreamPowerUp.SetActive(false);
            doubleFireEffect.Stop();
        }

        IEnumerator ActivateRockets(float time)
        {
            yield return new WaitForSeconds(time);
            AudioController.PlaySound("gorenie_raket_iz_osnovnogo_korablya", AudioController.StreamGroup.FX);
            for (int i = 0; i < currentRocketsForLaunchNumber; i++)
            {
                // Uses the first currentRocketsForLaunchNumber children of rageRockets, so there
                // must be at least that many.
                rageRockets.GetChild(i).GetComponent<RageRocketController>().ActivateWave();
            }
        }
    }
}
