/*
 * Abstract base for UI that makes room for an ad banner. While enabled it follows
 * ManagerGoogle.OnBannerChanged, and on enable and on each change it passes the current banner
 * size and anchor to the subclass's BannerUpdated.
 */
using UnityEngine;

namespace FenveFen {
    public abstract class BannerListener : MonoBehaviour {

        protected virtual void OnEnable() {
            ManagerGoogle.OnBannerChanged += UpdateBannerPanel;
            UpdateBannerPanel();
        }

        protected virtual void OnDisable() {
            ManagerGoogle.OnBannerChanged -= UpdateBannerPanel;
        }

        protected void UpdateBannerPanel() {
            Vector2 size = Vector2.zero;
            // These defaults apply when no ManagerGoogle exists: zero size at the bottom-centre
            // anchor (0.5, 0).
            Vector2 anchor = ManagerGoogle.GetAnchor(AdsInterop.AdPosition.Bottom_Centered);
            if(ManagerGoogle.Instance != null) {
                ManagerGoogle.Instance.GetBannerLayout(out size, out anchor);
            }
            BannerUpdated(size, anchor);
        }

        protected abstract void BannerUpdated(Vector2 size, Vector2 anchor);
    }
}
