/*
 * Button handlers for an ads demo screen that forward to the ManagerGoogle singleton.
 * banner_toggle selects the small banner over the native one for show, hide and move. home_toggle
 * is passed as the isHome argument to every show call.
 */
using FenveFen;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class AdsDemo : MonoBehaviour
{
    public Toggle banner_toggle;

    public Toggle home_toggle;

    public void ShowInterstitial()
    {
        ManagerGoogle.Instance.ShowFullscreenBanner(IsHome(), true);
    }

    public void ShowRewarded()
    {
        ManagerGoogle.Instance.ShowRewardedVideoAd(IsHome());
    }

    public void ShowBanner()
    {
        bool isHome = IsHome();
        if (IsBanner())
        {
            ManagerGoogle.Instance.ShowSmallBanner(isHome);
        }
        else
        {
            ManagerGoogle.Instance.ShowNativeBanner(isHome);
        }
    }

    public void HideBanner()
    {
        if (IsBanner())
        {
            ManagerGoogle.Instance.HideSmallBanner(true);
        }
        else
        {
            ManagerGoogle.Instance.HideNativeBanner(true);
        }
    }

    /// <summary>
    /// Repositions whichever banner kind is selected, pairing the small banner with the 320x50 size
    /// and the native one with the minimal 320x80 size. The six public MoveAdsTo methods only
    /// choose the position.
    /// </summary>
    private void MoveAdsToPos(AdsInterop.AdPosition pos)
    {
        if (IsBanner())
        {
            ManagerGoogle.Instance.RefreshSmallBanner(pos, AdsInterop.AdSize.Standard_banner_320x50);
        }
        else
        {
            ManagerGoogle.Instance.RefreshNativeBanner(pos, AdsInterop.AdSize.Native_banner_minimal_320x80);
        }
    }

    public void MoveAdsToTop()
    {
        MoveAdsToPos(AdsInterop.AdPosition.Top_Centered);
    }

    public void MoveAdsToTopRight()
    {
        MoveAdsToPos(AdsInterop.AdPosition.Top_Right);
    }

    public void MoveAdsToTopLeft()
    {
        MoveAdsToPos(AdsInterop.AdPosition.Top_Left);
    }

    public void MoveAdsToBottom()
    {
        MoveAdsToPos(AdsInterop.AdPosition.Bottom_Centered);
    }

    public void MoveAdsToBottomRight()
    {
        MoveAdsToPos(AdsInterop.AdPosition.Bottom_Right);
    }

    public void MoveAdsToBottomLeft()
    {
        MoveAdsToPos(AdsInterop.AdPosition.Bottom_Left);
    }

    private bool IsBanner()
    {
        return banner_toggle.isOn;
    }

    private bool IsHome()
    {
        return home_toggle.isOn;
    }
}
