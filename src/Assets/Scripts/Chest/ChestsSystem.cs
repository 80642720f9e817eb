/*
 * Runs the chest reward panel as a state machine over StateChestLife, driven by taps from
 * OnPointerClick. GetAChest shows and colors the chest, and a delayed state change then makes it
 * tappable. The first tap plays the opening; 0.8 s later ActivateLootInChest rolls weighted loot
 * into LootInChestUI slots and counts how many still wait to be opened. Each opened slot calls
 * back OnOpenSingleLoot, and after the last one the boost button slides in and a further tap
 * closes the panel, making every slot credit its loot. A rewarded ad can raise every amount before
 * closing, and pausing the application force-closes the panel.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceMap.Chests
{
	public class ChestsSystem : MonoBehaviour, IPointerClickHandler
	{
		#region Parameters

		private enum StateChestLife
		{
			none,
			EmergenceChest,
			WaitForOpen,
			EmergenceLoot,
			OpenChest_CloseLoot,
			OpenChest,
			OpenRewardedShown,
			OpenRewardedAlready,
			Close,
			RewardedScreen,
			DelayAfterOpenAllLoot
		}

		[Serializable]
		public class LootChestParameters
		{
			public ChestType type;
			public int itemsAmount;
			public LootParameters[] lootInChest;
			public Color color;
			public AudioClip getChestClip;

			/// <summary>
			/// Get(Draw) a random set of loot items from the chest settings and save it to the array
			/// </summary>
			/// <returns></returns>
			public LootParameters[] GetRandomLootInChest()
			{
				// Chances are summed so that each draw picks an entry in proportion to its weight;
				// draws are independent, so one entry can appear several times.
				int allChanceRange = 0;
				for (int i = 0; i < lootInChest.Length; i++)
				{
					allChanceRange += lootInChest[i].chance;
				}

				LootParameters[] randomLoot = new LootParameters[itemsAmount];

				for (int i = 0; i < itemsAmount; i++)
				{
					randomLoot[i] = GetOneRandomLoot(allChanceRange);
				}

				return randomLoot;
			}
			private LootParameters GetOneRandomLoot(int allChanceRange)
			{
				// Example: chances 50, 30 and 20 give a range of 100; a roll of 0–49 picks the
				// first, 50–79 the second and 80–99 the third.
				int random = UnityEngine.Random.Range(0, allChanceRange);

				int counter = 0;
				for (int i = 0; i < lootInChest.Length; i++)
				{
					counter += lootInChest[i].chance;
					if (random < counter)
					{
						return lootInChest[i];
					}
				}
				// With non-negative chances this is reached only when they sum to zero, since the
				// running total ends at the full range.
				return new LootParameters();
			}
		}

		[Serializable]
		public struct LootParameters
		{
			public LootType type;
			public int chance;
			public int minAmount;
			public int maxAmount;
			/// <summary>
			/// Default initialization
			/// </summary>
			/// <param name="type"></param>
			public LootParameters(LootType type = LootType.Empty)
			{
				this.type = type;
				chance = 0;
				minAmount = 0;
				maxAmount = 0;
			}
			/// <summary>
			/// Get the amount of loot has drawn random
			/// Получить количество выпавшего трофея(случайное в диапазоне)
			/// </summary>
			public int GetAmount()
			{
				// Unity's integer Random.Range excludes its maximum, so the +1 makes maxAmount
				// reachable: min 5 and max 10 yield 5 to 10.
				return UnityEngine.Random.Range(minAmount, maxAmount + 1);
			}
		}

		[Serializable]
		public class LootSprites
		{
			public LootType type;
			public Sprite sprite;
		}

		[Header("Chests")]
		[SerializeField] private Animator chestAnimator;
		/// <summary>
		/// Looked up by type in GetChestByType; the first entry is the fallback for an unlisted
		/// type.
		/// </summary>
		[SerializeField] private LootChestParameters[] lootChests;
		[SerializeField] private Image[] gradeIndicatorsImage;
		[SerializeField] private ParticleSystem[] gradeIndicatorsParticle;
		[SerializeField] private AudioClip[] openChestClips;

		[Header("Loots in chests")]
		public LootSprites[] lootSprites = new LootSprites[3];
		/// <summary>
		/// Indexed in parallel with the rolled loot array, so it needs at least as many slots as
		/// the largest itemsAmount.
		/// </summary>
		[SerializeField] private LootInChestUI[] lootInChestUI;
		[SerializeField] private AudioClip backgroundChestClip;
		[SerializeField] private AudioClip pickUpLootClip;
		[SerializeField] private AudioClip openLootClip;
		[SerializeField] private Sprite defaultLootIcon;

		[Header("Rewarded")]
		[SerializeField] private RectTransform rewardedBoostButton;
		[SerializeField] private RectTransform rewardedButtonsCountainer;
		[SerializeField] private CanvasGroup rewardedCloseGroup;
		[SerializeField] private AudioClip rewardedDoneClip;
		[SerializeField] private AudioClip internetMissing;
		[SerializeField] private Button rewardefAceptButton;

		//Internal system variables
		private StateChestLife currState;
		private Sequence openRewarded;
		private AudioSource backgroundAudioSource;
		private ChestType currChestType;
		/// <summary>
		/// Holds the one pending delayed state change; SetStateDelay and CloseChestAction stop it
		/// so it cannot overwrite a newer state.
		/// </summary>
		private Coroutine setterState;
		/// <summary>
		/// Number of shown slots not yet opened; counted up in ActivateLootInChest and down in
		/// OnOpenSingleLoot.
		/// </summary>
		private int readyLootAmount;

		#endregion
		/// <summary>
		/// Stays true during the 1.2 s closing animation, until DeactivateObject hides the object.
		/// </summary>
		public bool isChestAlready { get { return gameObject.activeSelf; } }
		//============ Animation properties ==============
		#region Touch reaction

		private void TouchChestEvent_OnTouch()
		{
			// Taps in EmergenceChest, EmergenceLoot, RewardedScreen, DelayAfterOpenAllLoot and
			// Close match no case and do nothing.
			switch (currState)
			{
				case StateChestLife.WaitForOpen:
					{
						currState = StateChestLife.EmergenceLoot;
						// Taps are ignored in EmergenceLoot; after 2 s, taps open the waiting
						// slots.
						SetStateDelay(StateChestLife.OpenChest_CloseLoot, 2f);
						chestAnimator.SetTrigger("OpenChest");

						Invoke("ShowLootInChest", 0.8f);
						AudioController.PlaySound(openChestClips[UnityEngine.Random.Range(0, openChestClips.Length)], AudioController.StreamGroup.FX, -1, false, 1f);
					}
					break;
				case StateChestLife.OpenChest_CloseLoot:
					// One tap opens every slot still waiting, and each reports back through
					// OnOpenSingleLoot.
					if (readyLootAmount > 0)
					{
						for (int i = 0; i < lootInChestUI.Length; i++)
						{
							if (lootInChestUI[i].IsWaitOpen())
							{
								lootInChestUI[i].OpenLoot();
							}
						}
					}
					break;
				case StateChestLife.OpenChest:
				case StateChestLife.OpenRewardedAlready:
					CloseChest();
					break;
				case StateChestLife.OpenRewardedShown:
					HideRewardedBonuses();
					CloseChest();
					break;
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			TouchChestEvent_OnTouch();
		}

		private void OnApplicationPause(bool pause)
		{
			switch (currState)
			{
				case StateChestLife.WaitForOpen:
					// Rolls the loot without showing it, so the emergency close below still
					// credits the rewards through each slot's LetDrop.
					ActivateLootInChest(false);
					break;
				case StateChestLife.OpenRewardedShown:
				case StateChestLife.RewardedScreen:
					HideRewardedBonuses(false);
					break;
			}
			// Runs on both pausing and resuming; once the panel is closed, the Close guard makes
			// later calls return at once.
			CloseChestAction(true);
		}

		#endregion
		#region PublicMethods
		public void OpenTest()
		{
			GetAChest(ChestType.Rare);
		}

		/// <summary>
		/// Get a new chest and play appearance animation
		/// </summary>
		/// <param name="chestType"></param>
		public void GetAChest(ChestType chestType)
		{
			if (chestType == ChestType.none)
				return;

			// A chest requested during the 1.2 s closing delay would otherwise be hidden by the
			// pending DeactivateObject.
			CancelInvoke("DeactivateObject");
			currState = StateChestLife.EmergenceChest;
			GUIManager.Instance.HidePanels();
			gameObject.SetActive(true);
			SetStateDelay(StateChestLife.WaitForOpen, 1.2f);
			chestAnimator.SetTrigger("NewChest");

			currChestType = chestType;
			GUIManager.Instance.PanelIsOpen = true;
			// Reset here because ActivateLootInChest only counts upward.
			readyLootAmount = 0;
			rewardefAceptButton.interactable = true;

			LootChestParameters param = GetChestByType(chestType);

			for (int i = 0; i < gradeIndicatorsImage.Length; i++)
			{
				gradeIndicatorsImage[i].color = param.color;
			}
			for (int i = 0; i < gradeIndicatorsParticle.Length; i++)
			{
				gradeIndicatorsParticle[i].startColor = param.color;
			}
			AudioController.PlaySound(param.getChestClip, AudioController.StreamGroup.FX, -1, false, 1f);
		}
		/// <summary>
		/// Close the chest
		/// </summary>
		public void CloseChest()
		{
			CloseChestAction(false);
		}
		#endregion
		/// <summary>
		/// An emergency closure skips tweens so the panel settles at once; a normal one animates
		/// the boost button and the slot fades.
		/// </summary>
		public void CloseChestAction(bool isEmergencyClosure)
		{
			if (currState == StateChestLife.Close)
				return;

			// Runs before currState becomes Close, so the OpenRewardedAlready check inside still
			// sees the previous state and leaves the already hidden button alone.
			HideBoostButton(!isEmergencyClosure);

			// Stopping the pending transition keeps it from replacing Close afterwards.
			if (setterState != null)
				StopCoroutine(setterState);
			currState = StateChestLife.Close;
			CancelInvoke("CloseChest");
			AudioController.PlaySound(pickUpLootClip, AudioController.StreamGroup.FX, -1, false, 1f);

			if (backgroundAudioSource != null)
			{
				backgroundAudioSource.Stop();
				backgroundAudioSource.clip = null;
				backgroundAudioSource = null;
			}

			chestAnimator.SetTrigger("CloseChest");
			// Each slot credits its loot here, whether or not it was opened on screen.
			for (int i = 0; i < lootInChestUI.Length; i++)
			{
				lootInChestUI[i].OnCloseChest(!isEmergencyClosure);
			}
			Invoke("DeactivateObject", 1.2f);
		}

		private void DeactivateObject()
		{
			//Revert visual state loot
			foreach (var loot in lootInChestUI)
			{
				loot.RefreshState(defaultLootIcon);
			}
			// Clears an unconsumed CloseChest trigger so it cannot fire when the next chest
			// appears.
			chestAnimator.ResetTrigger("CloseChest");
			GUIManager.Instance.PanelIsOpen = false;
			gameObject.SetActive(false);
		}



		//
		//============ Internal chest settings ==============
		#region InternalMethods

		private LootChestParameters GetChestByType(ChestType type)
		{
			foreach (var chest in lootChests)
			{
				if (chest.type == type)
				{
					return chest;
				}
			}
			//Не найден - выводим по умолчанию обычный
			return lootChests[0];
		}

		private LootSprites GetSpriteLoot(LootType type)
		{
			foreach (var spriteLoot in lootSprites)
			{
				if (spriteLoot.type == type)
				{
					return spriteLoot;
				}
			}
			//Не найден - выводим по умолчанию обычный
			return lootSprites[0];
		}

		/// <summary>
		/// A new delayed change replaces any pending one, so only the latest target state is
		/// applied.
		/// </summary>
		private void SetStateDelay(StateChestLife nextState, float delay)
		{
			if (setterState != null)
				StopCoroutine(setterState);
			setterState = StartCoroutine(SetStateDelayAction(nextState, delay));
		}

		private IEnumerator SetStateDelayAction(StateChestLife nextState, float delay)
		{
			yield return new WaitForSeconds(delay);
			currState = nextState;
			setterState = null;
		}

		#endregion

		#region Rewarded area/сыылка на рекламу
		private void HideBoostButton(bool isTween = true)
		{
			if (currState == StateChestLife.OpenRewardedAlready)
				return;

			// 0.75 of the GUI width moves the button to the right; OnOpenSingleLoot brings it back
			// to 0.5.
			float posX = GUIManager.Instance.rectTransform.sizeDelta.x * 0.75f;
			if (isTween)
			{
				rewardedBoostButton.DOLocalMoveX(posX, 0.5f);
			}
			else
			{
				rewardedBoostButton.localPosition = new Vector3(posX, rewardedBoostButton.localPosition.y, rewardedBoostButton.localPosition.z);
			}
		}

		public void OnUseRewardedBoost()
		{
			if (currState == StateChestLife.OpenRewardedShown)
			{
				// Without internet, the accept button is disabled and a voice clip plays; when no
				// ad is ready, nothing changes and the state stays OpenRewardedShown.
				if (!GooglePlayGamesManager.IsInternetReady())
				{
					rewardefAceptButton.interactable = false;
					AudioController.PlaySound(internetMissing, AudioController.StreamGroup.VOICE, -1, false, 1f);
					return;
				}

				if (RewardetManager.IsRewardedReady())
				{
					// RewardedScreen makes chest taps do nothing while the ad runs; the closed
					// handler puts the state back to OpenRewardedShown.
					currState = StateChestLife.RewardedScreen;
					RewardetManager.OnRewardedClosed = OnCloseRewarded;
					RewardetManager.ShowReward(OnDoneRewardedBoost);
				}
			}
		}

		private void OnDoneRewardedBoost()
		{
			HideBoostButton();
			// Runs while the state is still RewardedScreen, which HideRewardedBonuses accepts
			// without changing the state.
			HideRewardedBonuses(false);
			//делаем финальную анимацию добавок видно
			foreach (var loot in lootInChestUI)
			{
				loot.RewardetBoostAmountDone();
			}

			AudioController.PlaySound(rewardedDoneClip, AudioController.StreamGroup.FX, -1, false, 1f);
			// One second later a tap can close the chest, and it closes by itself after three
			// seconds.
			SetStateDelay(StateChestLife.OpenRewardedAlready, 1);
			Invoke("CloseChest", 3);
		}

		private void OnCloseRewarded()
		{
			currState = StateChestLife.OpenRewardedShown;
		}

		public void HideRewardedBonuses(bool isTween = true)
		{
			// Acts only in OpenRewardedShown, which it turns into OpenChest, or in RewardedScreen,
			// which it leaves unchanged; any other state returns at once.
			if (currState == StateChestLife.OpenRewardedShown)
			{
				currState = StateChestLife.OpenChest;
			}
			else if (currState != StateChestLife.RewardedScreen)
			{
				return;
			}

			foreach (var loot in lootInChestUI)
			{
				loot.HideRewardetBoostAmount();
			}
			if (openRewarded.IsActive())
			{
				openRewarded.Kill(false);
			}
			//Прячем справа
			if (isTween)
			{
				// 0.56 of the GUI width moves the container to the right.
				rewardedButtonsCountainer.DOLocalMoveX(GUIManager.Instance.rectTransform.sizeDelta.x * 0.56f, 0.5f);
			}
			else
			{
				Vector3 pos = rewardedButtonsCountainer.localPosition;
				pos.x = GUIManager.Instance.rectTransform.sizeDelta.x * 0.56f;
				rewardedButtonsCountainer.localPosition = pos;
			}
			//Прячем фон
			rewardedCloseGroup.alpha = 0;
		}

		#endregion
		//
		#region Chest processes
		/// <summary>
		/// Открылась крышка сундука(C анимации)
		/// </summary>
		private void ShowLootInChest()
		{
			ActivateLootInChest();
		}

		/// <summary>
		/// Получаем лут изнутри сундука и заполняем UI кнопочки. По завершении - показываем и говорим(подключаем)
		/// </summary>
		private void ActivateLootInChest(bool isVisualOpen = true)
		{
			if (isVisualOpen)
			{
				// The out parameter keeps the playing source so CloseChestAction can stop it.
				AudioController.PlaySound(backgroundChestClip, out backgroundAudioSource, AudioController.StreamGroup.FX, 0.7f, false, 1f);
			}

			LootChestParameters param = GetChestByType(currChestType);
			LootParameters[] itemsInChest = param.GetRandomLootInChest();

			// Slot i shows rolled item i; an Empty draw leaves its slot untouched, so it stays
			// hidden and is not counted.
			for (int i = 0; i < itemsInChest.Length; i++)
			{
				if (itemsInChest[i].type != LootType.Empty)
				{
					lootInChestUI[i].SetLootAmount(GetSpriteLoot(itemsInChest[i].type), itemsInChest[i].GetAmount());
					// Only a visual open activates the slot, hooks its open callback and counts
					// it; otherwise the amount is only stored for crediting at close.
					if (isVisualOpen)
					{
						lootInChestUI[i].SetParams(transform, param.color);
						lootInChestUI[i].OnOpenLoot = OnOpenSingleLoot;
						readyLootAmount++;
					}
				}
			}
		}

		private void OnOpenSingleLoot()
		{
			readyLootAmount--;
			// When the last waiting slot opens, the boost button slides in, and after one second
			// in DelayAfterOpenAllLoot a tap closes the chest.
			if (readyLootAmount == 0)
			{
				rewardedBoostButton.DOLocalMoveX(GUIManager.Instance.rectTransform.sizeDelta.x * 0.5f, 0.5f);
				currState = StateChestLife.DelayAfterOpenAllLoot;
				SetStateDelay(StateChestLife.OpenChest, 1);
			}
			AudioController.PlaySound(openLootClip, AudioController.StreamGroup.FX, -1, false, 1f);
		}

		#endregion
	}
}
