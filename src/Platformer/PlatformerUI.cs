/*
 * Runs the level's main UI and is reached through the static Instance set in Awake. Each frame,
 * Update toggles pause on Escape, polls both joysticks, and counts time with no touches, which
 * shows idle poses and then pauses the game. SetControllsVisible slides the top and bottom control
 * bars with a tween. The pause menu and the save-point panel reuse it through setters that also
 * move their own panel and set the fade. The save-point flow opens the panel and pauses, takes
 * payment in crystals or through a rewarded ad, and then closes and resumes. Attack input is
 * forwarded to whatever handler SetAttackHandler last stored.
 */
namespace Platformer
{
	using System;
	using System.Collections;
	using FenveFen;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using DG.Tweening;
	using Platformer.UI;

	[RequireComponent(typeof(ScreanSmoothUI))]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(BossUIBar))]
	[RequireComponent(typeof(HealthBarPlatformer))]
	[RequireComponent(typeof(LootController))]
	public class PlatformerUI : MonoBehaviour
	{
		/// <summary>
		/// Invoked once in ReturntToLastCheckPoint and then cleared, so subscribers must subscribe
		/// again for each reload.
		/// </summary>
		public event Action OnReloadLevel;

		/// <summary>
		/// Passes subscriptions straight to freeArea.OnTouch, so freeArea must be assigned before
		/// anyone subscribes.
		/// </summary>
		public event Action OnTouchFreeArea
		{
			add
			{
				freeArea.OnTouch += value;
			}
			remove
			{
				freeArea.OnTouch -= value;
			}
		}

		[Serializable]
		public class SavePointMessage
		{
			[SerializeField]
			private RectTransform countainer;

			[SerializeField]
			private AudioClip notEnoughCrystalsSound;

			[SerializeField]
			private AudioClip internetIsMissingSound;

			[SerializeField]
			private Button buyForCrystalsButton;

			[SerializeField]
			private Button buyForBannerButton;

			[SerializeField]
			private Text crystalsPriceText;

			[SerializeField]
			private Text loadingBannerText;

			[SerializeField]
			private Sprite errorMessageSprite;

			private LootInPanelConsumable crystalLoot;

			private int crystallPriceAmount;

			/// <summary>
			/// Kept so ShowSavePointMessage can stop an earlier loading loop before starting a new
			/// one.
			/// </summary>
			public Coroutine loadinCoroutine;

			/// <summary>
			/// Condition of the loading loop, so closing the panel ends the animation within one
			/// tick.
			/// </summary>
			private bool panelIsOpen;

			/// <summary>
			/// Re-enables both buy buttons, so errors from the previous opening are cleared. Call
			/// this before ReduceCrystals, which reads crystalLoot.
			/// </summary>
			public void OpenNew(int crystalPrice, LootInPanelConsumable crystalLoot)
			{
				countainer.gameObject.SetActive(true);
				buyForBannerButton.interactable = true;
				buyForCrystalsButton.interactable = true;
				panelIsOpen = true;
				// Shows the cost as a negative amount, e.g. 50 becomes "-50".
				crystalsPriceText.text = "-" + crystalPrice;
				this.crystalLoot = crystalLoot;
				crystallPriceAmount = crystalPrice;
			}

			/// <summary>
			/// Returns the loot's own result; on failure it also plays a sound and disables the
			/// crystals button until the next OpenNew.
			/// </summary>
			public bool ReduceCrystals()
			{
				if (crystalLoot.ReduceAmount(crystallPriceAmount))
				{
					return true;
				}
				else
				{
					NotEnoughCrystalsMessage();
					return false;
				}
			}

			public void Close()
			{
				// The flags are cleared before the visibility check, so they reset even when the
				// panel was already hidden; crystalLoot is only cleared when the panel was
				// visible.
				PlatformerUI.Instance.isSaveMessageOpen = false;
				GameObject containerObject = countainer.gameObject;
				panelIsOpen = false;
				if (containerObject.activeSelf == false)
				{
					return;
				}
				containerObject.SetActive(false);
				crystalLoot = null;
			}

			public void SetPanelPosition(float positionY)
			{
				// The two-argument Vector3 keeps x, sets y and makes z 0.
				countainer.localPosition = new Vector3(countainer.localPosition.x, positionY);
			}

			public void InternetIsMissingMessage()
			{
				AudioPlatformer.Instance.PlaySoundShortUI(internetIsMissingSound, 1f);
				buyForBannerButton.interactable = false;
			}

			public void NotEnoughCrystalsMessage()
			{
				AudioPlatformer.Instance.PlaySoundShortUI(notEnoughCrystalsSound, 1f);
				buyForCrystalsButton.interactable = false;
			}

			public void ShowErrorMessageBanner(UIHelpMessage helpMessage)
			{
				helpMessage.ShowMessage(errorMessageSprite, buyForBannerButton.transform.position, 1f);
			}

			public void ShowErrorMessageCrystalls(UIHelpMessage helpMessage)
			{
				helpMessage.ShowMessage(errorMessageSprite, buyForCrystalsButton.transform.position, 1f);
			}

			public void EnabledLoadingIndicator(bool isEnabled)
			{
				loadingBannerText.gameObject.SetActive(isEnabled);
			}

			/// <summary>
			/// Adds one dot per real-time second and cycles "." "..", "...", then no dots, then "."
			/// again. Realtime waits keep it running while timeScale is paused. It stops when the
			/// panel closes or a rewarded ad becomes ready, then hides the text.
			/// </summary>
			public IEnumerator LoadingVisualization()
			{
				int dotIter = 0;
				string textLoading = LocalizationManager.GetString("loading");
				EnabledLoadingIndicator(true);
				while (panelIsOpen && !ManagerGoogle.Instance.IsRewardedReady())
				{
					string resultText = textLoading;
					if (dotIter == 3)
					{
						dotIter = 0;
					}
					else
					{
						dotIter++;
						for (int i = 0; i < dotIter; i++)
						{
							resultText += ".";
						}
					}
					loadingBannerText.text = resultText;
					yield return new WaitForSecondsRealtime(1f);
				}
				EnabledLoadingIndicator(false);
			}
		}

		/// <summary>
		/// Assigned in Awake and cleared in OnDestroy; the last instance to wake is the one
		/// returned.
		/// </summary>
		public static PlatformerUI Instance
		{
			get;
			private set;
		}

		public HealthBarPlatformer healthBarPlatformer
		{
			get;
			private set;
		}

		public ScreanSmoothUI screanSmoothUI
		{
			get;
			private set;
		}

		public LootController lootController
		{
			get;
			private set;
		}

		public BossUIBar bossUIBar
		{
			get;
			private set;
		}

		public bool isGamePaused
		{
			get
			{
				return PauseManager.Instance.IsPaused();
			}
		}

		public RectTransform canvasTransform
		{
			get;
			private set;
		}

		/// <summary>
		/// The setter also pushes the value to the player renderer, so
		/// PlayerController.CurrentPlayer must exist whenever this is set.
		/// </summary>
		public bool playerHasControllButtons
		{
			get
			{
				return hasControllButtons;
			}
			private set
			{
				hasControllButtons = value;
				PlayerController.CurrentPlayer.playerRenderer.SetHasControll(value);
			}
		}

		/// <summary>
		/// While true, Update will not toggle pause on Escape once the game is paused, so Escape
		/// cannot dismiss the save panel.
		/// </summary>
		public bool isSaveMessageOpen
		{
			get;
			private set;
		}

		[SerializeField]
		private RectTransform pauseMenuContainer;

		[SerializeField]
		private TouchPanelEvent fadePanel;

		[SerializeField]
		private TouchPanelEvent freeArea;

		[Header("UI Controlls")]

		[SerializeField]
		private RectTransform playerButtonsControll;

		[SerializeField]
		private RectTransform topButtonsControll;

		public UI.MovementJoystick movementJoystick;

		public UI.AttackJoystick attackJoystick;

		[Header("UI Helpers")]

		public UI.ProgressAction progressBar;

		public UI.UIHelpMessage helpMessage;

		[SerializeField]
		private GameObject touchSynergy;

		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private SwipeController swipeController;

		[SerializeField]
		private Text timeInGame;

		[Header("Save point menu")]

		[SerializeField]
		private SavePointMessage savePointMessage;

		/// <summary>
		/// Seconds with controls shown and no touches; it counts up in Update and is reset when a
		/// touch arrives or the controls hide.
		/// </summary>
		private float delayInactivity = 5f;

		/// <summary>
		/// Lower bound of the auto-pause window in Update; the counter must be above 20.
		/// </summary>
		private const float preInactivity = 20f;

		/// <summary>
		/// Upper bound of the auto-pause window; OnPauseGame sets twice this value to stay outside
		/// it.
		/// </summary>
		private const float postInactivity = 100f;

		/// <summary>
		/// Null until a handler is set; the attack methods at the end call it without a check.
		/// </summary>
		private IAttackHandler currentAttackEntity;

		/// <summary>
		/// Only one slide runs at a time; SetControllsVisible kills a live tween before it starts
		/// another.
		/// </summary>
		private Tween enableControllsTween;

		private bool hasControllButtons;

		void Awake()
		{
			screanSmoothUI = GetComponent<ScreanSmoothUI>();
			healthBarPlatformer = GetComponent<HealthBarPlatformer>();
			lootController = GetComponent<LootController>();
			bossUIBar = GetComponent<BossUIBar>();
			canvasTransform = GetComponent<RectTransform>();
			// The RequireComponent attributes ensure the lookups above find their components.
			Instance = this;
		}

		void Start()
		{
			// Goes through the property, so the player renderer is updated as well.
			playerHasControllButtons = true;
			try
			{
				TableOfResults.Instance.SetDisplayTime(timeInGame);
			}
			catch (NullReferenceException nre)
			{
				Debug.LogWarning("Catch return: " + nre);
			}
		}

		void Update()
		{
			// Escape toggles pause while the controls are shown, or while paused with no save
			// panel open.
			if (playerHasControllButtons || (isSaveMessageOpen == false && isGamePaused))
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					if (!isGamePaused)
					{
						PauseGame();
					}
					else
					{
						ResumeGame();
					}
				}
			}

			// Joysticks are polled only when they report that they need it.
			if (movementJoystick.IsRequiredUpdate())
			{
				movementJoystick.UpdateLogic();
			}

			if (attackJoystick.IsRequiredUpdate())
			{
				attackJoystick.UpdateLogic();
			}

			// Example: the counter starts at 5; once above 5 a random idle is requested every
			// frame; once above 20 PauseGame runs. PauseGame hides the controls, so the next
			// frames take the reset branch.
			if (playerHasControllButtons && Input.touchCount == 0)
			{
				if (delayInactivity > preInactivity && delayInactivity < postInactivity)
				{
					PauseGame();
					return;
				}
				if (delayInactivity > 5f)
				{
					PlayerController.CurrentPlayer.playerRenderer.SetRandomIdle();
				}

				delayInactivity += Time.deltaTime;
			}
			else
			{
				if (delayInactivity != 0)
				{
					delayInactivity = 0;
				}
			}
		}

		void OnDestroy()
		{
			Instance = null;
		}

		public void ShowResultPanel()
		{
			// Only records the Asteroid_1_start state as the final planet.
			LoadPlatformer.SetFinalPlanet(SpaceMap.ProgresStates.Asteroid_1_start);
		}

		public void GoToBoss()
		{
			// The save point is set before the switch, so a planet name not listed still stores 20
			// but loads no scene.
			SaveManager.SetSavedPointOnPlanet(20);
			switch (SaveManager.GetPlanetName(SaveManager.GetCurrSceneName()))
			{
				case "IcePlanet":
					SceneLoader.Instance.SwitchToScene(Scenes.IcePlanet_BunkerBoss, SceneLoader.TransitionMethod.Default, -1f);
					break;
				case "JunglePlanet":
					SceneLoader.Instance.SwitchToScene(Scenes.JunglePlanet_Tree, SceneLoader.TransitionMethod.Default, -1f);
					break;
				case "LavaPlanet":
					SceneLoader.Instance.SwitchToScene(Scenes.LavaPlanet_Boss, SceneLoader.TransitionMethod.Default, -1f);
					break;
				case "WaterPlanet":
					SceneLoader.Instance.SwitchToScene(Scenes.WaterPlanet_Boss, SceneLoader.TransitionMethod.Default, -1f);
					break;
				case "StonePlanet":
					SceneLoader.Instance.SwitchToScene(Scenes.StonePlanet_Underground, SceneLoader.TransitionMethod.Default, -1f);
					break;
			}
		}

		/// <summary>
		/// SetUpdate(true) runs the tween on unscaled time, so it still moves while paused. The
		/// callback runs when the tween completes, or at once when duration is 0 or less.
		/// </summary>
		private void SetControllsVisible(bool isHide, float duration, DG.Tweening.Core.DOSetter<int> setter, DG.Tweening.TweenCallback calback)
		{
			if (enableControllsTween != null && enableControllsTween.IsActive())
			{
				enableControllsTween.Kill();
			}
			TweenParams tweenParams = new TweenParams().SetUpdate(true);
			if (calback != null)
			{
				tweenParams.OnComplete(calback);
			}
			if (isHide)
			{
				// Hiding removes control at once and cancels a pending re-enable from an earlier
				// show.
				playerHasControllButtons = false;
				CancelInvoke("SetPlayerHasControllButtons");
				helpMessage.InstantlyHideMessage();
				if (duration > 0)
				{
					enableControllsTween = DOTween.To(GetCurrentControllsPositionY, setter, GetControllsPositonHidedY(), duration).SetAs<Tweener>(tweenParams);
				}
				else
				{
					setter(GetControllsPositonHidedY());
					if (calback != null)
					{
						calback();
					}
				}
				// Releases both sticks so no direction stays applied while the controls are
				// hidden.
				movementJoystick.OnPointerUp(null);
				attackJoystick.OnPointerUp(null);
				// A health value of 1 is passed while the controls are hidden.
				healthBarPlatformer.CheckCriticalHealthSate(1);
			}
			else
			{
				if (duration > 0)
				{
					enableControllsTween = DOTween.To(GetCurrentControllsPositionY, setter, GetControllsPositonShowedY(), duration).SetAs<Tweener>(tweenParams);
					// Control returns 0.1 s before the slide ends; e.g. with duration 1 it returns
					// at 0.9 s. With 0.1 s or less it returns immediately.
					if (duration > .1f)
					{
						Invoke("SetPlayerHasControllButtons", duration - .1f);
					}
					else
					{
						SetPlayerHasControllButtons();
					}
				}
				else
				{
					setter(GetControllsPositonShowedY());
					SetPlayerHasControllButtons();
					if (calback != null)
					{
						calback();
					}
				}
				healthBarPlatformer.CheckCriticalHealthSate(PlayerController.CurrentPlayer.statsPlayer.CurrentHealthPercent());
			}
		}

		/// <summary>
		/// Acts only when the request changes the state: hide while shown, or show while hidden.
		/// </summary>
		public void HideControllUI(bool isHide, float duration = 1f)
		{
			if (isHide == playerHasControllButtons)
			{
				SetControllsVisible(isHide, duration, SetControllsPositionY, null);
			}
		}

		public void HideUI(bool isHide = false)
		{
			HideControllUI(isHide, 1f);
		}

		/// <summary>
		/// Zero or a negative value turns the fade panel off entirely; any positive value shows it
		/// with that alpha.
		/// </summary>
		public void SetFade(float alphaValue)
		{
			if (alphaValue > 0)
			{
				fadePanel.gameObject.SetActive(true);
				Color color = fadePanel.raycastImage.color;
				color.a = alphaValue;
				fadePanel.raycastImage.color = color;
			}
			else
			{
				fadePanel.gameObject.SetActive(false);
			}
		}

		public void ShowProgressSynergy(bool isActive)
		{
			HideControllUI(isActive);
			progressBar.gameObject.SetActive(isActive);
			touchSynergy.SetActive(isActive);
		}

		/// <summary>
		/// The first call activates the button and may add the auto-hide listener; later calls
		/// while it is visible only add more listeners, which pile up until HideCancelButton
		/// removes them all.
		/// </summary>
		public void ShowCancelButton(UnityEngine.Events.UnityAction onCancel, bool isHideOnClick = true)
		{
			if (cancelButton.gameObject.activeSelf == false)
			{
				cancelButton.gameObject.SetActive(true);
				if (isHideOnClick)
				{
					cancelButton.onClick.AddListener(HideCancelButton);
				}
			}
			cancelButton.onClick.AddListener(onCancel);
		}

		public void HideCancelButton()
		{
			if (cancelButton.gameObject.activeSelf)
			{
				cancelButton.onClick.RemoveAllListeners();
				cancelButton.gameObject.SetActive(false);
			}
		}

		void SetPlayerHasControllButtons()
		{
			playerHasControllButtons = true;
		}

		/// <summary>
		/// The two bars move in mirror, the top one to +y and the player buttons to -y.
		/// </summary>
		void SetControllsPositionY(int yPosition)
		{
			topButtonsControll.localPosition = new Vector3(topButtonsControll.localPosition.x, yPosition);

			playerButtonsControll.localPosition = new Vector3(playerButtonsControll.localPosition.x, -yPosition);
		}

		void SetControllsPositionYPause(int yPosition)
		{
			SetControllsPositionY(yPosition);
			pauseMenuContainer.localPosition = new Vector3(pauseMenuContainer.localPosition.x, CalculateFadeForPanels(yPosition));
		}

		void SetControllsPositionYSave(int yPosition)
		{
			SetControllsPositionY(yPosition);
			savePointMessage.SetPanelPosition(-CalculateFadeForPanels(yPosition));
		}

		/// <summary>
		/// Also sets the fade as a side effect of every tween step. Example with canvas height
		/// 1000: shown 250, hidden 900, range 650. At y 250 the fade is 0 (panel off) and it
		/// returns 400; at y 900 the fade is 0.8 and it returns -250.
		/// </summary>
		float CalculateFadeForPanels(float yPosition)
		{
			float showedYDiff = GetControllsPositonShowedY();
			float fullRange = GetControllsPositonHidedY() - showedYDiff;
			SetFade(((yPosition - showedYDiff) / fullRange)* .8f);
			return fullRange - yPosition;
		}

		/// <summary>
		/// Start value of each slide, read from the top bar and cut to an int.
		/// </summary>
		int GetCurrentControllsPositionY()
		{
			return (int)topButtonsControll.localPosition.y;
		}

		int GetControllsPositonHidedY()
		{
			// 90% of canvas height.
			return (int)(canvasTransform.sizeDelta.y * .9f);
		}

		int GetControllsPositonShowedY()
		{
			// 25% of canvas height.
			return (int)(canvasTransform.sizeDelta.y * .25f);
		}

		/// <summary>
		/// The cancel button resumes the game without auto-hiding, since ResumeGame hides it
		/// itself.
		/// </summary>
		public void PauseGame()
		{
			pauseMenuContainer.gameObject.SetActive(true);
			OnPauseGame(true);
			SetControllsVisible(true, 1f, SetControllsPositionYPause, null);
			ShowCancelButton(ResumeGame, false);
		}

		public void ResumeGame()
		{
			HideCancelButton();
			OnPauseGame(false);
			// The pause panel is switched off only when the slide back completes.
			SetControllsVisible(false, 1f, SetControllsPositionYPause, DeactivatePausePanel);
		}

		public void ReturnToGalaxyMap()
		{
			pauseMenuContainer.gameObject.SetActive(false);
			// Time scale and pause are reset here, before the scene switch, because the game may
			// be leaving from the pause menu.
			Time.timeScale = 1f;
			DontDestroyThis.destroyOnNextScene = true;
			HideCancelButton();
			PauseManager.Instance.SetPause(false, true);
			SceneLoader.Instance.SwitchToScene(Scenes.SpaceMapNew, SceneLoader.TransitionMethod.Tween, .5f);
		}

		public void ReloadPlanet()
		{
			PlayerController.CurrentPlayer.statsPlayer.RestoreHealth();
			HideCancelButton();
			OnPauseGame(false);
			// Duration 0 snaps the controls back and runs DeactivatePausePanel at once, before the
			// reload starts.
			SetControllsVisible(false, 0f, SetControllsPositionYPause, DeactivatePausePanel);
			ReturntToLastCheckPoint();
		}

		public void ReturntToLastCheckPoint()
		{
			if (OnReloadLevel != null)
			{
				OnReloadLevel();
			}
			OnReloadLevel = null;
			DontDestroyThis.destroyOnNextScene = false;
			lootController.LoadDropFromPrefs();
			PauseManager.Instance.SetPause(false, true);
			LoadPlatformer.ReturntToLastCheckPoint();
		}

		void DeactivatePausePanel()
		{
			pauseMenuContainer.gameObject.SetActive(false);
			HideCancelButton();
		}

		/// <summary>
		/// Pausing puts the counter above the auto-pause window; resuming restarts it from 0.
		/// </summary>
		void OnPauseGame(bool isPaused)
		{
			if (isPaused)
			{
				delayInactivity = postInactivity * 2f;
			}
			else
			{
				delayInactivity = 0f;
			}
			PauseManager.Instance.SetPause(isPaused, true);
		}

		/// <summary>
		/// Opens the panel, pauses and slides the controls out with the save setter. The loading
		/// animation runs only when there is internet but no rewarded ad is ready. A null reference
		/// in those checks is logged and treated as no warning.
		/// </summary>
		public void ShowSavePointMessage(int crystalPrice)
		{
			LootInPanelConsumable crystalLoot = lootController.GetDropByType(LootController.DropType.Crystal).lootInPanel;
			savePointMessage.OpenNew(crystalPrice, crystalLoot);
			OnPauseGame(true);
			SetControllsVisible(true, 1f, SetControllsPositionYSave, null);
			isSaveMessageOpen = true;
			bool isWarningText= false;
			try
			{
				isWarningText = GooglePlayGamesManager.IsInternetReady() && !RewardetManager.IsRewardedReady();
			}
			catch (NullReferenceException nre)
			{
				Debug.LogError("Catch return: ShowSavePointMessage\n" + nre);
			}
			if (isWarningText)
			{
				if (savePointMessage.loadinCoroutine != null)
				{
					StopCoroutine(savePointMessage.loadinCoroutine);
				}
				// Runs on this component because SavePointMessage cannot start coroutines.
				savePointMessage.loadinCoroutine = StartCoroutine(savePointMessage.LoadingVisualization());
			}
			else
			{
				savePointMessage.EnabledLoadingIndicator(false);
			}
		}

		public void CloseSavePointMessage()
		{
			OnPauseGame(false);
			// savePointMessage.Close runs when the slide completes, which also clears
			// isSaveMessageOpen.
			SetControllsVisible(false, 1f, SetControllsPositionYSave, savePointMessage.Close);
		}

		public void BuySavePointByCrystalls()
		{
			if (savePointMessage.ReduceCrystals())
			{
				CloseSavePointMessage();
				PlayerController.CurrentPlayer.statsPlayer.SavePointDone("ForCrystals");
			}
			else
			{
				// ReduceCrystals has already played the sound and disabled the button; this adds
				// the help message.
				savePointMessage.ShowErrorMessageCrystalls(helpMessage);
			}
		}

		public void BuySavePointByAd()
		{
			// Without internet the ad button is disabled until the panel is opened again.
			if (!GooglePlayGamesManager.IsInternetReady())
			{
				savePointMessage.ShowErrorMessageBanner(helpMessage);
				savePointMessage.InternetIsMissingMessage();
				return;
			}
			if (RewardetManager.IsRewardedReady())
			{
				// A full fade covers the ad. The panel is hidden while the game stays paused, and
				// later slide steps in CloseSavePointMessage lower the fade again. The Close call
				// at the end of that slide returns early because the panel is already inactive.
				SetFade(1f);
				savePointMessage.Close();
				RewardetManager.OnRewardedClosed = CloseSavePointMessage;
				RewardetManager.ShowReward(OnSavePointDone);
			}
			else
			{
				savePointMessage.ShowErrorMessageBanner(helpMessage);
			}
		}

		/// <summary>
		/// Callback for a finished rewarded ad: it resumes, resets the interstitial timer and
		/// records the save point.
		/// </summary>
		void OnSavePointDone()
		{
			CloseSavePointMessage();
			ManagerGoogle.Instance.ResetLastInterstitialTime();
			PlayerController.CurrentPlayer.statsPlayer.SavePointDone("ForRewardedVideo");
		}

		public void ShowSwipeArrow(SwipeController.SwipeDirection direction, System.Action OnSwipeDone, UnityEngine.Events.UnityAction OnCancel, bool isHideControlls = true)
		{
			if (isHideControlls)
			{
				HideControllUI(true);
			}
			// Listener order after these calls: HideCancelButton, OnCancel, HideSwipe; the second
			// call only adds a listener because the button is already active.
			ShowCancelButton(OnCancel);
			ShowCancelButton(swipeController.HideSwipe);
			swipeController.ShowSwipe(direction, OnSwipeDone);
		}

		public void ShowSwipeArrow(SwipeController.SwipeDirection direction, System.Action OnSwipeDone, bool isHideControlls = true)
		{
			if (isHideControlls)
			{
				HideControllUI(true);
			}
			swipeController.ShowSwipe(direction, OnSwipeDone);
		}

		public void HideWipeArrow()
		{
			swipeController.HideSwipe();
		}

		public void CharacterJump()
		{
			PlayerController.CurrentPlayer.Jump();
		}

		public void SetAttackHandler(IAttackHandler newAttackHandler)
		{
			currentAttackEntity = newAttackHandler;
		}

		/// <summary>
		/// Switches to the player's attack system only when forced or when no handler is set.
		/// </summary>
		public void SetAttackHandlerPlayer(bool ignorePriority)
		{
			if (ignorePriority || currentAttackEntity == null)
			{
				SetAttackHandler(PlayerController.CurrentPlayer.attackSystem);
			}
		}

		/// <summary>
		/// Returns the handler's own result; a handler must be set first.
		/// </summary>
		public bool ArrowAttack(float angle, float xDirection = 1f, bool shoot = true)
		{
			return currentAttackEntity.ArrowAttack(angle, xDirection, shoot);
		}

		public void ArrowAttackStop()
		{
			currentAttackEntity.ArrowAttackStop();
		}

		public void StartAttack()
		{
			currentAttackEntity.StartAttack();
		}
	}
}
