/*
 * A panel that scales in and out with DOTween together with a blocker object, and closes when the
 * CanvasBlocker is clicked. ShowPannel records the state, animates, and adds or removes the panel
 * with ExternalLinksManager when contains_external_links is set. On show the objects are activated
 * before the tween; on hide they are deactivated only when the tween completes.
 */
using UnityEngine;
using DG.Tweening;

namespace FenveFen
{
	public class DialoguePanel : MonoBehaviour, IExternalLink
	{
		public bool contains_external_links;
		public RectTransform pannel;
		public GameObject blocker;

		protected bool pannel_shown = false;

		public float anim_duration = 0.2f;
		public DG.Tweening.Ease easing = DG.Tweening.Ease.InCubic;

		protected virtual void OnEnable()
		{
			// Each enable starts hidden without a tween, which also calls DestroyLink, before the
			// click subscription is added.
			ShowPannel(false, false);
			CanvasBlocker.OnClick += OnBlockerClick;
		}

		protected virtual void OnDisable()
		{
			// Mirrors the subscription in OnEnable so a disabled panel stops reacting to blocker
			// clicks.
			CanvasBlocker.OnClick -= OnBlockerClick;

			if (pannel_shown)
			{
				DestroyLink();
			}
		}

		protected virtual void OnBlockerClick()
		{
			ShowPannel(false);
		}

		protected virtual void ShowPannel(bool param, bool use_tween = true)
		{
			pannel_shown = param;
			AnimatePanel(param, use_tween);

			if (pannel_shown)
			{
				CreateLink();
			}
			else
			{
				DestroyLink();
			}
		}

		protected virtual void AnimatePanel(bool show, bool use_tween)
		{
			if (use_tween)
			{
				if (show) 
				{
					ActivatePanelObjects (show);
				}

				// SetUpdate(true) makes the tween independent of timeScale, so it plays while the
				// game is paused.
				var param = new TweenParams().SetEase(easing).SetUpdate(true).
					OnComplete(() => {
						if (!show)
						{
							ActivatePanelObjects (show);
						}
					});

				TweenAnimation(show, param);

			}
			else
			{
				NoTweenAction(show);
				ActivatePanelObjects(show);
			}
		}

		protected virtual DG.Tweening.Tweener TweenAnimation(bool show, TweenParams tParams)
		{
			// Scales to 1 or 0 over anim_duration; subclasses can override this and NoTweenAction
			// to animate differently.
			return pannel.DOScale(show ? 1 : 0, anim_duration).SetAs(tParams);
		}

		protected virtual void NoTweenAction(bool show)
		{
			pannel.localScale = show ? Vector3.one : Vector3.zero;
		}

		protected virtual void ActivatePanelObjects(bool param)
		{
			pannel.gameObject.SetActive(param);
			blocker.SetActive(param);
		}

		#region IExternalLink implementation

		public bool IsStatic
		{
			get { return false; }
		}

		/// <summary>
		/// Only a hide request is acted on, and it hides at once without a tween.
		/// </summary>
		public void Show(bool param)
		{
			if (param == false)
			{
				ShowPannel(false, false);
			}
		}

		public void CreateLink()
		{
			if (contains_external_links)
			{
				ExternalLinksManager.Instance.AddLink(this);
			}
		}

		public void DestroyLink()
		{
			if (contains_external_links)
			{
				ExternalLinksManager.Instance.DeleteLink (this);
			}
		}

		#endregion
	}
}
