/*
 * Limits how many reward videos a player can watch from the continue popup each day. The date and
 * count are kept in PlayerPrefs, and the count resets whenever the stored date is not today.
 * ShowVideo raises the count after a continue-popup video finishes. An in-memory roulette flag and
 * a one-time alert popup flag sit alongside the limit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PriveLio;
using PriveLio.BMCommon;

public static class RewardVideoAd
{
    /// <summary>
    /// Continue-popup videos allowed per day; IsAvailableReward allows one only while the count is
    /// below this.
    /// </summary>
    private static int DAILY_REWARD_CONTINUE_COUNT = 10;
    private static int DAY = 1;
    private static string rewardDateKey = "REWARD_DATE";
    private static string rewardCountKey = "REWARD_COUNT";

    /// <summary>
    /// Kept only in memory, so Init clears it on every launch.
    /// </summary>
    private static bool isPossibleToRoulette = false;

    public static void Init()
    {
        isPossibleToRoulette = false;
        SetRewardDate();
    }

    public static bool IsPossibleToRoulette()
    {
        return isPossibleToRoulette;
    }

    /// <summary>
    /// Needs both today's quota and the ad manager to report that a video can be shown.
    /// </summary>
    public static bool IsPossibleToContinueShowVideo()
    {
        return IsAvailableReward() && PriveLio.Context.AdManager.IsPossibleToShowVideo();
	}

    public static bool IsPossibleToShowVideo()
    {
        return PriveLio.Context.AdManager.IsPossibleToShowVideo();
	}

    public static void SetPossibleToRoulette(bool isPossible)
    {
        isPossibleToRoulette = isPossible;
    }

    public static void ShowVideo(bool isFromContinuePopup, System.Action<bool> callback)
    {
        // The caller's callback runs first. A continue-popup video then counts toward the daily
        // limit whatever result is reported.
        PriveLio.Context.AdManager.ShowVideo("rvzone",(bool result) => {
            callback(result);

            if(isFromContinuePopup){
                SetRewardCount();
            }
        });
    }

    public static void SetRewardCount()
    {
        string key = rewardCountKey;
        int count = PlayerPrefs.GetInt(key, 0);
        count++;
        PlayerPrefs.SetInt(key, count);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// "NONE" means no date has been stored yet: returns true without writing. The same day returns
    /// true only while the count is below the limit. A different day writes today, zeroes the
    /// count, and returns true.
    /// </summary>
    private static bool IsAvailableReward()
    {
        bool result = false;

        string dateValue = PlayerPrefs.GetString(rewardDateKey, "NONE");

        if(dateValue == "NONE")
        {
            result = true;
        }
        else
        {
            // The fixed 00:00:00 makes the string name only the calendar day, so plain string
            // equality tests "same day".
            string currentTime = System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00");

            if(currentTime == dateValue)
            {
                int count = PlayerPrefs.GetInt(rewardCountKey, 0);

                if (count < DAILY_REWARD_CONTINUE_COUNT)
                    result = true;
            }
            else
            {
                SetRewardDate();
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Writes only when the stored day differs from today, so repeated calls on one day keep the
    /// count.
    /// </summary>
    private static void SetRewardDate()
    {
        string dateValue = PlayerPrefs.GetString(rewardDateKey, "NONE");
        string currentTime = System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00");

        if(currentTime != dateValue)
        {
            PlayerPrefs.SetInt(rewardCountKey, 0);
            PlayerPrefs.SetString(rewardDateKey, System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
            PlayerPrefs.Save();
        }
        
    }

    /// <summary>
    /// Returns true until SetShowRewardAdAlertPopup stores 1; nothing in this class clears that
    /// flag.
    /// </summary>
    public static bool IsShowRewardAdAlertPopup()
    {
        bool result = false;

        int value = PlayerPrefs.GetInt("REWARD_VIDEOAD_POPUP", 0);

        if(value == 0)
        {
            result = true;
        }

        return result;
    }

    public static void SetShowRewardAdAlertPopup()
    {
        PlayerPrefs.SetInt("REWARD_VIDEOAD_POPUP", 1);
        PlayerPrefs.Save();
    }
}
