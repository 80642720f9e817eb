/*
 * Moves the camera horizontally between per-level X positions in LevelPositionsX, either with
 * DOTween moves or instant jumps, and tracks the shown level as the 0-based index currPosition.
 * NextPosition and PreviosPosition step that index only while CanMove is true. MoveCamera clears
 * CanMove when a move starts and sets it again when the move ends, so steps requested during a
 * running tween are ignored. SetOnPlanetPanel runs a separate tween tracked by MoveTween and
 * isMoving, which SelectedTweenKill can stop. StopTweenning kills every tween on the transform and
 * camera and reopens CanMove.
 */
using UnityEngine;
using DG.Tweening;

namespace SpaceMap
{
    public class CameraManager : MonoBehaviour
    {
        [Header("Level Settings")]
        public float[] LevelPositionsX;
        public float TimeToRescale;

        public TouchCamera TouchCamera;
        [HideInInspector]
        public bool CanMove = false;
        public bool isMoving;
        Camera thisCamera;
        Tween MoveTween;

        int currPosition;

        void Awake()
        {
            thisCamera = GetComponent<Camera>();
        }

        public void NextPosition()
        {
            if (CanMove == true)
            {
                // The upper bound comes from the numeric value of GameManager.Instance.State: with
                // State 3, the index stops at 2, the third entry of LevelPositionsX.
                if (currPosition < (int)GameManager.Instance.State - 1)
                {
                    currPosition += 1;
                    MoveCamera(LevelPositionsX[currPosition]);
                }
            }
        }

        public void PreviosPosition()
        {
            if (CanMove == true)
            {
                if (currPosition > 0)
                {
                    currPosition -= 1;
                    MoveCamera(LevelPositionsX[currPosition]);
                }
            }
        }

        public float startOrtho;
        public float startBGscaleX;

        public void SetCurrLevel(int currentLevel)
        {
            // Levels are 1-based and positions 0-based, so level 3 maps to index 2; the camera is
            // not moved here.
            currPosition = currentLevel - 1;
        }

        public void MoveToLevel(int level, bool isTween)
        {
            // level is 1-based, so level 1 reads LevelPositionsX[0]; a false isTween passes zero
            // duration, which takes the instant path in MoveCamera.
            MoveCamera(LevelPositionsX[level - 1], isTween ? TimeToRescale : 0);
        }

        public void SetLevelScaleAndPosition(int currentLevel, bool withTweenning = true)
        {
            SetCurrLevel(currentLevel); //as current mission (LEVEL)-1 = currPosition

            float time;
            if (withTweenning == true)
                time = TimeToRescale;
            else
                time = 0;

            MoveCamera(LevelPositionsX[currPosition], time);
        }

        public void SetLevelScaleAndPosition(Vector2 newPosition)
        {
            MoveCamera(newPosition.x);
        }
        

        public void SetOnPlanetPanel(float panelCameraPosition, float setTime = 1f)
        {
            isMoving = true;
            // Unlike MoveCamera, this tween leaves CanMove untouched.
            MoveTween = transform.DOMoveX(panelCameraPosition, setTime)
                .OnComplete(()=> { 
                    isMoving = false;
                });
        }

        public void StopTweenning()
        {
            CanMove = true;
            // Killing the tween stops its OnComplete from running, which is why CanMove is set
            // directly above.
            transform.DOKill();
            thisCamera.DOKill();
        }

        public void SelectedTweenKill()
        {
            // The isMoving check skips Kill when the tween has already completed.
            if (MoveTween != null && isMoving)
            {
                MoveTween.Kill();
                isMoving = false;
            }
        }

        private void MoveCamera(float nextPosition)
        {
            MoveCamera(nextPosition, TimeToRescale);
        }

        private void MoveCamera(float nextPosition, float duration)
        {
            CanMove = false;
            // A zero duration sets the position directly, keeping y and z, and re-enables CanMove
            // at once.
            if (duration == 0)
            {
                Vector3 vector3 = transform.position;
                vector3.x = nextPosition;
                transform.position = vector3;
                CanMove = true;
            }
            else
            {
                transform.DOMoveX(nextPosition, duration).OnComplete(() => CanMove = true);
            }
        }
    }

}
