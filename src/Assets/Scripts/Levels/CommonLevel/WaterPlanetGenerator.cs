/*
 * Plays the generator activation cutscene started by PlayerActivateGenerator. The camera moves to
 * a fixed point, controls hide, every spawner is turned on, and particles and the "Activate"
 * trigger play. After 3 s the elevator is enabled and tweened 23.48 units left over 3 s. After 4 s
 * more its doors open and its positions are recalculated, and half a second later the camera and
 * controls return. Last, two flasks slide down together at 1.5 units per second until y reaches
 * -3.56.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class WaterPlanetGenerator : MonoBehaviour
    {
        [SerializeField] private Animator animator = null;
        [SerializeField] private ParticleSystem activeParticle = null;

        [SerializeField] private Transform cameraPosition = null;
        [SerializeField] private WaterPlanetMoovableRoom elevatorPlatform = null;

        [SerializeField] private ParticleSystem cable1Particle = null;
        [SerializeField] private ParticleSystem cable2Particle = null;

        [SerializeField] private Transform colbe1Transform = null;
        [SerializeField] private Transform colbe2Transform = null;

        [SerializeField] private GameObject[] spawners = null;

        public void PlayerActivateGenerator()
        {
            StartCoroutine(ShowActivateGenerator());
        }

        private IEnumerator ShowActivateGenerator()
        {
            var cameraPlatformer = Camera.main.GetComponent<CameraPlatformer>();

            cameraPlatformer.SetTarget(cameraPosition);
            PlatformerUI.Instance.HideControllUI(true, 1f);

            foreach (var item in spawners)
            {
                item.SetActive(true);
            }

            activeParticle.Play();
            animator.SetTrigger("Activate");

            cable1Particle.Play();
            cable2Particle.Play();

            yield return new WaitForSeconds(3f);

            elevatorPlatform.SetEnabledLogic(true);
            // The 3 s DOTween move fits inside the following 4 s wait, so it finishes before
            // OpenDoors and CalculatePositions run.
            elevatorPlatform.rigidbody2D.DOMoveX(elevatorPlatform.rigidbody2D.position.x - 23.48f, 3f);

            yield return new WaitForSeconds(4f);

            elevatorPlatform.OpenDoors();
            elevatorPlatform.CalculatePositions();
            yield return new WaitForSeconds(0.5f);

            cameraPlatformer.SetTargetPlayer();
            PlatformerUI.Instance.HideControllUI(false, 1f);

            // Both flasks take colbe1's starting local position, so colbe2 jumps to it on the
            // first step.
            Vector3 pos = colbe1Transform.localPosition;
            yield return new WaitForSeconds(1f);

            // From y = 0 this takes about 2.37 s (3.56 / 1.5). The loop ends on the first frame at
            // or below -3.56, so y can overshoot by one frame's step.
            while (pos.y > -3.56f)
            {
                pos.y -= Time.deltaTime * 1.5f;
                colbe1Transform.localPosition = pos;
                colbe2Transform.localPosition = pos;

                yield return null;
            }
        }
    }
}
