/*
 * Steps an object through an array of point transforms, one step per accepted MoveNext call. With
 * showCameraEffect set, a step becomes a short sequence: controls are hidden, the camera targets
 * the object and shakes, a sound plays, and then the camera and controls return to the player.
 * Without it, TweenMove runs straight away. isCanMove blocks overlapping requests.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(Rigidbody2D))]
    public partial class MoveToPointThis : MonoBehaviour
    {
        [SerializeField]
        private Transform[] points;
        [SerializeField]
        private AudioClip piloneSound;
        [SerializeField]
        private bool showCameraEffect = true;
    	
        private CameraPlatformer cameraPlatformer;
        private Rigidbody2D rigidbody2D;
        private int currPositionId = -1;
    	private bool isCanMove = true;
    	
        void Start()
        {
            cameraPlatformer = Camera.main.GetComponent<CameraPlatformer>();
            rigidbody2D = GetComponent<Rigidbody2D>();
        }

        public void MoveNext()
        {
            // A step is allowed while currPositionId is below the last index; with three points
            // that means at -1, 0 and 1.
            if (isCanMove && currPositionId < points.Length - 1)
            {
                isCanMove = false;
                if (showCameraEffect)
                    StartCoroutine("MoveToNextPoint");
                else
                    TweenMove();
            }
        }

        IEnumerator MoveToNextPoint()
        {
            PlatformerUI.Instance.HideControllUI(true, 1);
            cameraPlatformer.SetTarget(transform);
            // The one-second wait separates retargeting the camera from the shake and the move.
            yield return new WaitForSeconds(1);
            cameraPlatformer.Shake(2f);
            TweenMove();
            AudioPlatformer.Instance.PlaySoundShort(piloneSound, AudioPlatformer.AudioGroups.Effect, 1);
            // Control returns to the player only after tweenMoveDuration has passed.
            yield return new WaitForSeconds(tweenMoveDuration);
            cameraPlatformer.SetTargetPlayer();
            PlatformerUI.Instance.HideControllUI(false, 1);
    		isCanMove = true;
        }

        public void SetCurrPosition(int idPosition)
        {
            // The id is stored one below the requested value, then TweenMove is invoked after 0.5
            // s. For example, an idPosition of 2 leaves currPositionId at 1.
            currPositionId = idPosition - 1;
            Invoke("TweenMove", 0.5f);
        }
    }
}
