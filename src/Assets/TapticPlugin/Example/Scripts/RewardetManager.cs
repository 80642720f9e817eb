/*
 * Wraps rewarded ads. ShowReward stores a completion callback, subscribes to the ad events and
 * shows an ad. When the ad completes or is closed, the matching callback runs at most once and
 * both handlers are then unsubscribed. The default reward adds 20 crystals, to the running game's
 * factory manager when one exists and to the saved total otherwise.
 */
using System;
using FenveFen;
using SpaceFly;
using SpaceMap;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class RewardetManager
{
    private static Action OnRewardedDone;
    public static Action OnRewardedClosed;

    private static void OnRewardedCompleted()
    {
        if (OnRewardedDone != null)
        {
            OnRewardedDone.Invoke();
            OnRewardedDone = null;
        }

        // Completion also drops the pending closed callback, so it cannot run for a later ad.
        OnRewardedClosed = null;

        UnsubscribeRewardet();
        
        // A completed ad also reports progress of 100 on an achievement; the result of the report
        // is ignored.
        Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100L, (success) =>
        {
        });
    }

    public static void ShowReward()
    {
        ShowReward(AddRewadedCrystalls);
    }

    public static void ShowReward(Action OnCompleted)
    {
        OnRewardedDone = OnCompleted;
        AdsInterop.OnRewardedClosed += AdsInterop_OnRewardedClosed;
        AdsInterop.OnRewardedCompleted += OnRewardedCompleted;
        AdsInterop.ShowRewarded(false);
    }

    private static void AdsInterop_OnRewardedClosed()
    {
        if(OnRewardedClosed != null)
        {
            OnRewardedClosed.Invoke();
            OnRewardedClosed = null;
        }
        UnsubscribeRewardet();
    }

    public static void UnsubscribeRewardet()
    {
        AdsInterop.OnRewardedClosed -= AdsInterop_OnRewardedClosed;

        AdsInterop.OnRewardedCompleted -= OnRewardedCompleted;
    }

    public static bool IsRewardedReady()
    {
        return ManagerGoogle.Instance.IsRewardedReady();
    }

    private static void AddRewadedCrystalls()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.FactoryManager.AddCrystalAmount(20);
        }
        else
        {
            SaveManager.SetTotalCrystals(SaveManager.GetTotalCrystals() + 20);
        }
    }
}
