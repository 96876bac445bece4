/*
 * Runs a one-time sync of stored game data against a Facebook account once the SDK is ready. The
 * coroutine polls every half second until FB is initialized, then gives up when the device is
 * offline or logged out. If no user ID is saved it logs in first; otherwise it syncs at once. The
 * static isFinish flag is shared by all instances and is never cleared here, so after one pass no
 * later enable syncs again.
 */
using UnityEngine;
using System.Collections;

public class AutoSync : MonoBehaviour {
    public static bool isFinish = false;

    void OnEnable()
    {
        StartCoroutine("CoDataSync");
    }
    void OnDisable()
    {
        StopCoroutine("CoDataSync");
    }
    IEnumerator CoDataSync()
    {
        while (!isFinish)
        {
            if (Facebook.Unity.FB.IsInitialized == false)
            {
                yield return new WaitForSeconds(0.5f);
                continue;
            }
            else
            {
                if (Application.internetReachability == NetworkReachability.NotReachable || Facebook.Unity.FB.IsLoggedIn == false)
                {
                    isFinish = true;
                    break;
                }
                else if (PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty) == string.Empty)
                {
                    //페이스북 로그인 함.
                    FacebookSync.LogIn((login) =>
                    {
                        OnSync();
                        isFinish = true;
                    });
                }
                else
                {
                    OnSync();
                    isFinish = true;
                }
            }
        }
    }
    void OnSync()
    {
        //패키지 및 레벨 클리어 정보 동기화
        FacebookSync.SyncAllPackageLevelClearInfo((sync, package) =>
        {
            // Package clear info is saved on both success results, changed or not; any other
            // result leaves it unsaved.
            if (sync == SYNC_MESSAGE.SUCCESS_CHANGED)
            {
                FacebookSync.SavePackageLevelClearInfo(package);
            }
            else if (sync == SYNC_MESSAGE.SUCCESS_NOTCHANGED)
            {
                FacebookSync.SavePackageLevelClearInfo(package);
            }
        });

        //기존 유료 결제 정보 동기화
        FacebookSync.SyncPurchasedInfo((sync) =>
        {
            // Purchase info is saved only when the callback reports true, and user data below
            // follows the same rule.
            if(sync)
            {
                FacebookSync.SavePurchasedInfo();
            }
        });

        //유저 힌트 동기화
        FacebookSync.SyncUserDataInfo((sync) =>
        {
            if(sync)
            {
                FacebookSync.SaveUserDataInfo();
            }
        });
    }
}
