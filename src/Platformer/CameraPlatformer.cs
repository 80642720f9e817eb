/*
 * Moves an orthographic camera after a target by shifting its parent container in LateUpdate,
 * clamping the container to boundCoords (the level extents shrunk by half the visible width and
 * height). Size changes run in a coroutine that steps orthographicSize linearly and copies it to
 * the optional GUI and background cameras. resizeCamera holds that coroutine, so a new request
 * stops the old one, and explosion shakes are skipped while it runs. LookAtTarget swaps the
 * target, waits until the follow distances fall below a threshold, then returns to the player.
 * SetLevelBoundaries must run before any SetBorders overload that reads levelBoundaries.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace Platformer
{
	[RequireComponent(typeof(Camera))]
	public class CameraPlatformer : MonoBehaviour
	{
		/// <summary>
		/// Horizontal look-ahead restored by SetDefaultLookedRange and SetTargetPlayer, and used
		/// when LookedRange is set to 0.
		/// </summary>
		private const float defaultLookRange = 6.5f;

		private float defaultSize;
		/// <summary>
		/// Raw level extents. boundCoords below is the range allowed for the container centre, and
		/// every follow and snap method clamps to it.
		/// </summary>
		private ConstraintCoord2D levelBoundaries;
		private ConstraintCoord2D boundCoords;

		private PlayerController playerController;
		private Transform target;

		private Transform cameraContainer;
		private Camera mainCamera;

		private bool isHandleGUICamera;
		private Camera guiCamera;

		private bool isHandleBacgroundCamera;
		private Camera backgroundCamera;

		/// <summary>
		/// Running resize coroutine, or null when none runs. ShakeExplosion reads it and does
		/// nothing while a resize is active.
		/// </summary>
		private Coroutine resizeCamera;
		private Coroutine shakeExplosionAction;

		/// <summary>
		/// Look-ahead multiplied by the player's facing or by cameraDirectionFixed. A
		/// cameraDirectionFixed of 0 means the facing is followed, otherwise it holds +1 or -1.
		/// </summary>
		private float lookRangeX;
		private float cameraDirectionFixed;
		private float lookRangeY;
		/// <summary>
		/// Last distances measured by MoveOnTargetUpdate. WaitEndMoveCamera polls these to decide
		/// that the camera has arrived.
		/// </summary>
		private float distanceToTargX;
		private float distanceToTargY;
		/// <summary>
		/// Size the camera is heading to or resting at. ChangeCameraSize sets it at start, and
		/// ShakeExplosionAction uses it as the size to return to.
		/// </summary>
		private float changedSize;

		private bool cameraFastMode;
		private bool cameraOnTarget;

		#region Core
		private void Awake()
		{
			mainCamera = GetComponent<Camera>();
			// Adapts the authored size to the current aspect. defaultSize and changedSize start
			// equal.
			defaultSize = changedSize = SpaceMap.CameraAspectResize.CurrentCameraSize(mainCamera.orthographicSize, mainCamera.aspect);
			mainCamera.orthographicSize = defaultSize;
			SetDefaultLookedRange();
			// Following moves this parent, which leaves the camera's own local position and
			// rotation free for shake offsets.
			cameraContainer = transform.parent;
		}

		private void Start()
		{
			TargetInit();
		}

		private void LateUpdate()
		{
			if(cameraFastMode)
			{
				// Fast mode snaps straight to the target, with clamping but no look-ahead, no
				// vertical offset and no easing.
				InstantMoveOnTarget(target.position);
			}
			else
			{
				try
				{
					MoveOnTargetUpdate();
				}
				catch(System.NullReferenceException)
				{
					// TargetInit only fetches PlayerController.CurrentPlayer when the cached
					// controller is null or destroyed. A target set by SetTarget is kept
					// otherwise.
					TargetInit();
				}
			}
		}

		public void TargetInit()
		{
			if(!playerController)
			{
				playerController = PlayerController.CurrentPlayer;
				target = playerController.transform;
			}

			// Also re-enables the component, so LateUpdate resumes following.
			enabled = true;
		}
		#endregion

		#region GUI and Background settings
		public void SetGUICamera(Camera guiCamera, bool isHandleGUICamera = true)
		{
			this.guiCamera = guiCamera;
			this.isHandleGUICamera = isHandleGUICamera;

			if(isHandleGUICamera)
			{
				this.guiCamera.orthographicSize = defaultSize;
			}
		}

		public bool IsHandleGUICamera()
		{
			// Writes the result back, so the flag is cleared once the GUI camera is unset or
			// destroyed. The resize loops then stop writing to it.
			return isHandleGUICamera = isHandleGUICamera && guiCamera;
		}
		public Camera GetGUICamera()
		{
			return guiCamera;
		}

		public void SetBackgroundCamera(Camera backgroundCamera, bool isHandleBacgroundCamera = true)
		{
			this.backgroundCamera = backgroundCamera;
			this.isHandleBacgroundCamera = isHandleBacgroundCamera;

			if(isHandleBacgroundCamera)
			{
				this.backgroundCamera.orthographicSize = defaultSize;
			}
		}

		public bool IsHandleBgCamera()
		{
			return isHandleBacgroundCamera = isHandleBacgroundCamera && backgroundCamera;
		}

		public Camera GetBGCamera()
		{
			return backgroundCamera;
		}
		#endregion

		#region Orthographic
		public void SetBorders()
		{
			SetBorders(mainCamera.orthographicSize);
		}

		public void SetBorders(float cameraSize)
		{
			SetBorders(cameraSize, levelBoundaries.xAxis, levelBoundaries.yAxis);
		}

		public void SetBorders(float cameraSize, ConstraintCoord xAxis, ConstraintCoord yAxis)
		{
			// The half-width is the half-height times the screen aspect. Example: size 5 on
			// 1920x1080 gives 8.89, so level x extents 0..40 give a centre range of 8.89..31.11.
			float width = cameraSize * Screen.width / Screen.height;
			boundCoords.xAxis = new ConstraintCoord(xAxis.min + (width), xAxis.max - (width));
			boundCoords.yAxis = new ConstraintCoord(yAxis.min + (cameraSize), yAxis.max - (cameraSize));
		}

		/// <summary>
		/// Either point may be null, and each missing side falls back to levelBoundaries.
		/// </summary>
		public void SetBorders(float cameraSize, Transform minimumBoundPoint, Transform maximumBoundPoint = null)
		{
			float width = cameraSize * Screen.width / Screen.height;

			if(minimumBoundPoint)
			{
				boundCoords.xAxis.min = minimumBoundPoint.position.x + (width);
				boundCoords.yAxis.min = minimumBoundPoint.position.y + (cameraSize);
			}
			else
			{
				boundCoords.xAxis.min = levelBoundaries.xAxis.min + (width);
				boundCoords.yAxis.min = levelBoundaries.yAxis.min + (cameraSize);
			}

			if(maximumBoundPoint)
			{
				boundCoords.xAxis.max = maximumBoundPoint.position.x - (width);
				boundCoords.yAxis.max = maximumBoundPoint.position.y - (cameraSize);
			}
			else
			{
				boundCoords.xAxis.max = levelBoundaries.xAxis.max - (width);
				boundCoords.yAxis.max = levelBoundaries.yAxis.max - (cameraSize);
			}
		}

		public void SetLevelBoundaries(Transform minimumBoundPoint, Transform maximumBoundPoint)
		{
			// Only stores the extents. boundCoords is not recomputed here, so call a SetBorders
			// overload afterwards.
			levelBoundaries = new ConstraintCoord2D(minimumBoundPoint.position.x, maximumBoundPoint.position.x, minimumBoundPoint.position.y, maximumBoundPoint.position.y);
		}
		#endregion

		#region Size
		public CameraPlatformer SetSize(float cameraSize, float duration = 1.8f, bool restoreBounds = true)
		{
			// Compares against the current size, not changedSize. Borders are set to the final
			// size before the animation starts, so clamping already uses the end size during the
			// transition.
			if(cameraSize != mainCamera.orthographicSize)
			{
				if(restoreBounds)
				{
					SetBorders(cameraSize);
				}

				if(resizeCamera != null)
				{
					StopCoroutine(resizeCamera);
				}
				// Any earlier resize is stopped, and the new one starts from whatever size it had
				// reached.
				resizeCamera = StartCoroutine(ChangeCameraSize(cameraSize, duration));
			}
			return this;
		}

		public CameraPlatformer SetSizeDefault(float duration = 1.8f, bool restoreBounds = true)
		{
			// Reset before the equality check, so a later SetSizeToTargetChangedSize aims at the
			// default even when no animation runs here.
			changedSize = defaultSize;
			if(mainCamera.orthographicSize != defaultSize)
			{
				if(restoreBounds)
				{
					SetBorders(defaultSize);
				}

				if(resizeCamera != null)
				{
					StopCoroutine(resizeCamera);
				}
				resizeCamera = StartCoroutine(ChangeCameraSize(defaultSize, duration));
			}
			return this;
		}

		public CameraPlatformer SetSizeByRatio(float cameraSize, float duration = 1.8f, bool restoreBounds = true)
		{
			// Applies the same aspect conversion that Awake applied to the authored size.
			cameraSize = SpaceMap.CameraAspectResize.CurrentCameraSize(cameraSize, mainCamera.aspect);
			SetSize(cameraSize, duration, restoreBounds);
			return this;
		}

		/// <summary>
		/// Animates back to changedSize, the last requested size, for example after a shake or
		/// other code altered orthographicSize. Borders are always recomputed.
		/// </summary>
		public void SetSizeToTargetChangedSize(float duration = 1.8f)
		{
			if(mainCamera.orthographicSize == changedSize)
				return;

			SetBorders(changedSize);

			if(resizeCamera != null)
			{
				StopCoroutine(resizeCamera);
			}
			resizeCamera = StartCoroutine(ChangeCameraSize(changedSize, duration));
		}

		/// <summary>
		/// The rate is the size difference divided by duration, per second. Example: 5 to 8 over
		/// 1.8 s gives 1.67 per second, about 0.028 per frame at 60 fps. The last step can
		/// overshoot, so the values are snapped exactly after the loop.
		/// </summary>
		private IEnumerator ChangeCameraSize(float cameraSize, float duration)
		{
			changedSize = cameraSize;
			float currSize = mainCamera.orthographicSize;

			float offset;

			if(currSize < changedSize)
			{
				offset = (changedSize - currSize) / duration;
				while(currSize < changedSize)
				{
					currSize += Time.deltaTime * offset;
					mainCamera.orthographicSize = currSize;

					if(isHandleGUICamera)
					{
						guiCamera.orthographicSize = currSize;
					}
					if(isHandleBacgroundCamera)
					{
						backgroundCamera.orthographicSize = currSize;
					}
					yield return null;
				}
			}
			else
			{
				offset = (currSize - changedSize) / duration;
				while(currSize > changedSize)
				{
					currSize -= Time.deltaTime * offset;
					mainCamera.orthographicSize = currSize;

					if(isHandleGUICamera)
					{
						guiCamera.orthographicSize = currSize;
					}
					if(isHandleBacgroundCamera)
					{
						backgroundCamera.orthographicSize = currSize;
					}
					yield return null;
				}
			}

			mainCamera.orthographicSize = changedSize;

			if(isHandleGUICamera)
			{
				guiCamera.orthographicSize = changedSize;
			}
			if(isHandleBacgroundCamera)
			{
				backgroundCamera.orthographicSize = changedSize;
			}

			// Clearing the handle lets ShakeExplosion run again.
			resizeCamera = null;
		}
		#endregion

		public CameraPlatformer Shake(float duration, bool shakeUI = true, float strength = 1, int vibrato = 10, float randomness = 90, bool snaping = true)
		{
			// Kills existing tweens on the camera transform without completing them, so shakes do
			// not stack.
			transform.DOKill(false);
			transform.DOShakePosition(duration, strength, vibrato, randomness, snaping);
			return this;
		}

		public CameraPlatformer ShakeExplosion(Vector3 explosionPosition, float strenght)
		{
			// A new explosion restarts the shake. It is ignored entirely while a resize coroutine
			// runs.
			if(shakeExplosionAction != null)
			{
				StopCoroutine(shakeExplosionAction);
			}

			if(resizeCamera == null)
			{
				shakeExplosionAction = StartCoroutine(ShakeExplosionAction(explosionPosition, strenght));
			}
			return this;
		}

		private IEnumerator ShakeExplosionAction(Vector3 explosionPosition, float strenght)
		{
			explosionPosition.z = 0;
			Vibration.Vibrate(15);

			Vector3 dir = playerController.transform.position - explosionPosition;
			Vector3 dirNormalized = dir.normalized;

			float currSize = (resizeCamera != null) ? mainCamera.orthographicSize : changedSize, currEthalonSize = currSize;

			// Falloff capped at 0.6. With size 5, an explosion 5 units away gives 0.6, at 10 units
			// 0.2, and beyond about 11.9 units the value drops under 0.05 and the shake is
			// skipped.
			float distanceReduction = Mathf.Min((1f - dir.magnitude / (currEthalonSize * 2.5f)), .6f);

			if(distanceReduction < 0.05f) yield break;

			// The push is the direction away from the explosion times strength, plus random jitter
			// inside the unit circle, all scaled by the falloff.
			Vector3 forcePosition = ((dirNormalized * strenght) + (Vector3)Random.insideUnitCircle) * distanceReduction;
			// Speed factor that spreads the push over about 0.15 s. It serves as the Lerp factor
			// in the first phase and as the MoveTowards speed in the second.
			float offsetPosition = Vector2.Distance(transform.localPosition, forcePosition) / 0.15f;
			Vector3 targetCameraPosition = transform.localPosition + forcePosition;

			// Example: size 5, strength 4, falloff 0.6 gives a target of 6.2 and a zoom-out rate
			// of 1.2 / 0.15 = 8 per second, about 0.15 s.
			float targetCameraSize = currSize + (strenght * 0.5f) * distanceReduction;
			float offsetSize = (targetCameraSize - currSize) / 0.15f;

			Quaternion endRotate;
			if((dirNormalized.x < 0f && dirNormalized.y < 0f) || (dirNormalized.x > 0f && dirNormalized.y > 0f))
			{
				endRotate = Quaternion.Euler(0f, 0f, strenght * distanceReduction * -1f * 1.5f);
			}
			else
			{
				endRotate = Quaternion.Euler(0f, 0f, strenght * distanceReduction * 1.5f);
			}
			transform.localRotation = Quaternion.identity;
			float offsetRotation = (strenght * distanceReduction) / 0.15f;

			// The check uses <=, so at least one step runs even when strength is 0.
			while(currSize <= targetCameraSize)
			{
				currSize += Time.deltaTime * offsetSize;
				transform.localPosition = Vector3.Lerp(transform.localPosition, targetCameraPosition, offsetPosition * Time.deltaTime);
				mainCamera.orthographicSize = currSize;

				if(isHandleGUICamera)
				{
					guiCamera.orthographicSize = currSize;
				}
				if(isHandleBacgroundCamera)
				{
					backgroundCamera.orthographicSize = currSize;
				}

				yield return null;
			}

			endRotate = Quaternion.identity;
			// The return phase comes back to the base size in about 0.2 s and moves the camera to
			// the local rest position (0, 0, -10).
			offsetSize = (currSize - currEthalonSize) / 0.2f;
			targetCameraPosition = Vector3.back * 10f;

			while(currSize > currEthalonSize)
			{
				currSize -= Time.deltaTime * offsetSize;
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetCameraPosition, offsetPosition * Time.deltaTime);
				mainCamera.orthographicSize = currSize;

				if(isHandleGUICamera)
				{
					guiCamera.orthographicSize = currSize;
				}
				if(isHandleBacgroundCamera)
				{
					backgroundCamera.orthographicSize = currSize;
				}

				yield return null;
			}

			// Snap, because the last loop step can overshoot below the base size.
			mainCamera.orthographicSize = currEthalonSize;
			if(isHandleGUICamera)
			{
				guiCamera.orthographicSize = currEthalonSize;
			}
			if(isHandleBacgroundCamera)
			{
				backgroundCamera.orthographicSize = currEthalonSize;
			}

			transform.localPosition = targetCameraPosition;
			transform.localRotation = Quaternion.identity;
			shakeExplosionAction = null;
		}

		public CameraPlatformer SetFastMode(bool isFast)
		{
			cameraFastMode = isFast;
			return this;
		}

		#region Target
		public CameraPlatformer SetTarget(Transform target)
		{
			// Zero look-ahead centres the camera on a non-player target. SetTargetPlayer restores
			// the default, not any custom LookedRange.
			this.target = target;
			lookRangeX = 0f;

			return this;
		}
		public CameraPlatformer SetTargetPlayer()
		{
			target = playerController.transform;
			SetDefaultLookedRange();
			return this;
		}

		public CameraPlatformer LookAtTarget(Transform target, float durationOnTarget, System.Action OnLookTarget, System.Action OnDone = null, float delayCall = 0f)
		{
			// The coroutine handle is not kept, so nothing here stops the sequence once it has
			// started.
			StartCoroutine(LookAtTargetAction(target, durationOnTarget, OnLookTarget, OnDone, delayCall));
			return this;
		}

		public void InstantMoveOnPlayer()
		{
			TargetInit();

			var container = cameraContainer.position;
			// Look-ahead example: target x 10, range 6.5, direction 1 gives 16.5 before clamping
			// to the borders.
			float targetX = target.position.x + (lookRangeX * playerController.GetPlayerFaceDirection());

			container.x = boundCoords.xAxis.Clamp(targetX);
			container.y = boundCoords.yAxis.Clamp(target.position.y);

			cameraContainer.position = container;
		}

		public void InstantMoveOnSpawn()
		{
			TargetInit();

			// Same placement as InstantMoveOnPlayer, but at the player's temporary spawn point.
			var spawnPoint = playerController.statsPlayer.GetTempSpawnPoint();
			var container = cameraContainer.position;
			float targetX = spawnPoint.position.x + (lookRangeX * playerController.GetPlayerFaceDirection());

			container.x = boundCoords.xAxis.Clamp(targetX);
			container.y = boundCoords.yAxis.Clamp(spawnPoint.position.y);

			cameraContainer.position = container;
		}

		public void InstantMoveOnTarget(Vector3 targetPosition)
		{
			targetPosition.x = boundCoords.xAxis.Clamp(targetPosition.x);
			targetPosition.y = boundCoords.yAxis.Clamp(targetPosition.y);
			// Keeps the container's depth, so only x and y change.
			targetPosition.z = cameraContainer.position.z;

			cameraContainer.position = targetPosition;
		}

		/// <summary>
		/// Each axis moves at (distance + 1) units per second, so it eases in with a floor of 1
		/// unit per second. At 10 units away that is 11 * dt, about 0.18 per frame at 60 fps. The
		/// dead zones are 0.02 horizontally and 0.1 vertically.
		/// </summary>
		private void MoveOnTargetUpdate()
		{
			cameraOnTarget = true;

			var container = cameraContainer.position;
			// The target is clamped before the distance is measured, so a target beyond the
			// borders still counts as reached at the edge, and WaitEndMoveCamera can finish.
			float targetX = boundCoords.xAxis.Clamp(target.position.x + (lookRangeX * GetCameraDirection()));
			distanceToTargX = Mathf.Abs(container.x - targetX);

			if(distanceToTargX > 0.02f)
			{
				cameraOnTarget = false;
				container.x = Mathf.MoveTowards(cameraContainer.position.x, targetX, (distanceToTargX + 1f) * Time.deltaTime);
			}

			float targetY = boundCoords.yAxis.Clamp(target.position.y + lookRangeY);
			distanceToTargY = Mathf.Abs(container.y - targetY);

			if(distanceToTargY > 0.1f)
			{
				cameraOnTarget = false;
				container.y = Mathf.MoveTowards(cameraContainer.position.y, targetY, (distanceToTargY + 1f) * Time.deltaTime);
			}

			if(!cameraOnTarget)
			{
				cameraContainer.position = container;
			}
		}

		private float GetCameraDirection()
		{
			// A locked direction overrides the player's facing.
			if(cameraDirectionFixed == 0f)
			{
				return playerController.GetPlayerFaceDirection();
			}
			return cameraDirectionFixed;
		}

		private IEnumerator LookAtTargetAction(Transform target, float durationOnTarget, System.Action OnLookTarget, System.Action OnDone, float delayCall)
		{
			if(delayCall > 0f)
				yield return new WaitForSeconds(delayCall);

			SetTarget(target);
			// The arrival threshold scales with zoom, so size 7 gives 1 unit.
			float distance = mainCamera.orthographicSize / 7f;

			// The UI stays hidden for the whole look sequence and is shown again before OnDone.
			PlatformerUI.Instance.HideUI(true);
			yield return WaitEndMoveCamera(distance);

			if(OnLookTarget != null)
				OnLookTarget();

			if(durationOnTarget > 0f)
				yield return new WaitForSeconds(durationOnTarget);

			SetTargetPlayer();

			yield return WaitEndMoveCamera(distance);

			PlatformerUI.Instance.HideUI(false);
			if(OnDone != null)
				OnDone();
		}

		private IEnumerator WaitEndMoveCamera(float distance)
		{
			// The wait gives up after 10 seconds even if the camera has not arrived.
			float timeBreak = Time.time + 10f;

			// The first yield lets a LateUpdate run after the target change, so the distances are
			// refreshed before they are tested.
			yield return null;
			do
			{
				yield return new WaitForEndOfFrame();
			} while((distanceToTargX > distance || distanceToTargY > distance) && timeBreak > Time.time);
		}

		#endregion

		#region Look range
		public CameraPlatformer SetLookedOffset(float lookRange, float direction)
		{
			// A direction of 0 keeps any existing lock. Otherwise only its sign is stored, so -3
			// becomes -1.
			if(direction != 0)
			{
				cameraDirectionFixed = Mathf.Sign(direction);
			}
			
			lookRangeX = lookRange;
			return this;
		}

		public float LookedRange
		{
			get
			{
				return lookRangeX;
			}
			set
			{
				// Assigning 0 restores the default 6.5. SetLookedOffset(0, ...) writes a zero
				// look-ahead directly.
				if(value == 0f)
				{
					SetDefaultLookedRange();
				}
				else
				{
					lookRangeX = value;
				}
			}
		}

		public CameraPlatformer SetDefaultLookedRange()
		{
			lookRangeX = defaultLookRange;
			return this;
		}

		public CameraPlatformer LockDirection(float direction)
		{
			// A direction of 0 unlocks, which returns the camera to following the player's facing.
			if(direction == 0f)
			{
				UnlockDirection();
			}
			else
			{
				cameraDirectionFixed = Mathf.Sign(direction);
			}
			
			return this;
		}

		public CameraPlatformer UnlockDirection()
		{
			cameraDirectionFixed = 0f;
			return this;
		}
		#endregion

		#region Offset Y axis
		public CameraPlatformer SetOffsetYaxis(float offset)
		{
			// Added to the target's y before clamping, and only in the eased follow, not in fast
			// mode.
			lookRangeY = offset;
			return this;
		}

		public CameraPlatformer SetDefaultOffsetYaxis()
		{
			lookRangeY = 0;
			return this;
		}
		#endregion

		public CameraPlatformer SetEnabledWeather(bool isEnabled)
		{
			// Child 0 of the container is skipped, and each later child is toggled.
			for(int i = 1; i < cameraContainer.childCount; i++)
			{
				cameraContainer.GetChild(i).gameObject.SetActive(isEnabled);
			}
			return this;
		}

		#region Throw object
		public CameraPlatformer ThrowObjectInFace(GameObject objectInWorld)
		{
			if(!objectInWorld)
				return this;

			// A copy is animated and activated even if the original is inactive. The original
			// stays in place.
			var thrownObject = Instantiate(objectInWorld, objectInWorld.transform.position, Quaternion.identity);
			thrownObject.SetActive(true);
			StartCoroutine(ThrowObjectInFaceAction(thrownObject));
			return this;
		}

		private IEnumerator ThrowObjectInFaceAction(GameObject objectInWorld)
		{
			bool randomSideBool = Random.value < .5f;
			// Horizontal speed factor is the object's x minus the chosen screen edge, and the
			// vertical one is bottom minus its y. Both are multiplied by speedScale, which grows
			// by 5 per second from 0.3.
			float endSideValue = (objectInWorld.transform.position.x - (randomSideBool ? left : right));

			float endBothValue = (bottom - objectInWorld.transform.position.y);
			float duration = 0f;
			float speedScale = 0.3f;

			while(duration < 0.2f)
			{
				// Checked every frame, since the copy may be destroyed elsewhere mid-flight.
				if(!objectInWorld)
					yield break;
				
				duration += Time.deltaTime;
				objectInWorld.transform.eulerAngles -= Vector3.forward * 5f;
				objectInWorld.transform.localScale += Vector3.one * 2f * Time.deltaTime;
				objectInWorld.transform.position += (Vector3.up + (randomSideBool ? Vector3.left : Vector3.right)) * Time.deltaTime * 3f;
				yield return null;
			}

			// Requires a SpriteRenderer on the copy. After 0.2 s it draws on the "Canvas" sorting
			// layer until it is destroyed at 1 s.
			objectInWorld.GetComponent<SpriteRenderer>().sortingLayerName = "Canvas";

			while(duration < 1f)
			{
				if(!objectInWorld)
					yield break;
				
				speedScale += Time.deltaTime * 5;
				duration += Time.deltaTime;
				objectInWorld.transform.eulerAngles -= Vector3.forward * 10f;
				objectInWorld.transform.localScale += Vector3.one * 7f * speedScale * Time.deltaTime;
				objectInWorld.transform.position += new Vector3(endSideValue * speedScale, endBothValue * speedScale, -20) * Time.deltaTime;

				yield return null;
			}
			Destroy(objectInWorld);
		}
		#endregion

		#region Access
		public Camera GetMainCamera()
		{
			return mainCamera;
		}

		public Vector3 ScreenToWorldPoint(Vector3 point)
		{
			return mainCamera.ScreenToWorldPoint(point);
		}

		public Vector2 WorldToScreenPoint(Vector3 point)
		{
			return mainCamera.WorldToScreenPoint(point);
		}
		#endregion

		public float left
		{
			get
			{
				// World x of the screen's bottom-left corner. With an orthographic camera the
				// depth of 0 does not affect x or y.
				return ScreenToWorldPoint(new Vector3(0, 0, 0)).x;
			}
		}

		public float right
		{
			get
			{
				// Uses the top-right corner, and only its x is read.
				return ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).x;
			}
		}

		public float bottom
		{
			get
			{
				return ScreenToWorldPoint(new Vector3(0, 0, 0)).y;
			}
		}
	}
}
