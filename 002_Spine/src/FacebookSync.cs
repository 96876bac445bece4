using System;
using UnityEngine;
using Facebook;
using Facebook.Unity;
using PriveLio;

/// <summary>
/// Field names match the Graph API JSON keys that JsonFx reads, so renaming them breaks
/// deserialization.
/// </summary>
public class MyInfo
{
    public string id;
    public string first_name;
    public string last_name;
    public Picture picture;

    public class Picture
    {
        public PictureInfo data;
        public class PictureInfo
        {
            public string url;

            public bool is_silhouette;

            public bool isSilhouette { get { return is_silhouette; } }
        }
    }
}

// 게임정보 동기화
// 스테이지별 클리어 정보
// 스테이지별 별개수 정보
// 스테이지별 베스트 점수
// 구매아이템 정보
// 레벨별 클리어 정보
public static class FacebookSync
{
    /// <summary>
    /// 모든 팩키지별 레벨 클리어 정보를 저장한다.
    /// </summary>
    public static void SaveAllPackageLevelClearInfo()
    {
        //로그인을 했는지 체크한다.
        if (IsLogin() == true)
            SingletonMonoBehaviour<PlaytomicLeaderboard>.Instance.SaveAllPackageLevelClearInfo();
    }

    /// <summary>
    /// 팩키지별 레벨 클리어 정보를 저장한다.
    /// </summary>
    public static void SavePackageLevelClearInfo(Data.Package package)
    {
        //로그인을 했는지 체크한다.
        if (IsLogin() == true)
            SingletonMonoBehaviour<PlaytomicLeaderboard>.Instance.SavePackageLevelClearInfo(package);
    }

    /// <summary>
    /// 모든 팩키지별 레벨 클리어 정보를 싱크한다.
    /// </summary>
    public static void SyncAllPackageLevelClearInfo(Action<SYNC_MESSAGE, Data.Package> callback = null)
    {
        //로그인을 했는지 체크한다.
        if (IsLogin() == true)
            SingletonMonoBehaviour<PlaytomicLeaderboard>.Instance.SyncAllPackageLevelClearInfo(callback);
    }

    /// <summary>
    /// 팩키지별 레벨 클리어 정보를 싱크한다.
    /// </summary>
    public static void SyncPackageLevelClearInfo(Data.Package package, Action<SYNC_MESSAGE, Data.Package> callback = null)
    {
        //로그인을 했는지 체크한다.
        if (IsLogin() == true)
            SingletonMonoBehaviour<PlaytomicLeaderboard>.Instance.SyncPackageLevelClearInfo(package, callback);
        else
        {
            // The single sync calls report failure at once when not logged in, while the save
            // calls just do nothing. SyncAllPackageLevelClearInfo calls nothing at all in that
            // case.
            if (callback != null)
                callback(SYNC_MESSAGE.FAIL, package);
        }
    }

    /// <summary>
    /// 구매 정보를 저장한다.
    /// </summary>
    public static void SavePurchasedInfo()
    {
        //로그인을 했는지 체크한다.
        if (IsLogin() == true)
            SingletonMonoBehaviour<PlaytomicLeaderboard>.Instance.SavePurchasedInfo();
    }

    /// <summary>
    /// 구매 정보를 싱크한다.
    /// </summary>
    public static void SyncPurchasedInfo(Action<bool> callback = null)
    {
        //로그인을 했는지 체크한다.
        if (IsLogin() == true)
            SingletonMonoBehaviour<PlaytomicLeaderboard>.Instance.SyncPurchasedInfo(callback);
        else
        {
            if (callback != null)
                callback(false);
        }
    }
    
    //게임데이터 저장
    public static void SaveUserDataInfo()
    {
        //로그인을 했는지 체크한다.
        if( IsLogin() == true )
			SingletonMonoBehaviour<PlaytomicLeaderboard>.Instance.SaveUserDataInfo();
    }

    public static void SyncUserDataInfo(Action<bool> callback = null)
    {
        //로그인을 했는지 체크한다.
        if (IsLogin() == true)
            SingletonMonoBehaviour<PlaytomicLeaderboard>.Instance.SyncUserDataInfo(callback);
        else
        {
            if (callback != null)
                callback(false);
        }
    }

    /// <summary>
    /// 이미 로그인 되어있는 상태인지 체크한다.
    /// </summary>
    public static bool IsLogin()
    {
        //인터넷이 되어 있는 상태에서만 로그인이 가능.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        if (FB.IsLoggedIn == false)
            return false;

        // The id is written only in SaveMyInfo's response handler, so a fresh Facebook session
        // still counts as logged out until that handler runs.
        if (PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty) == string.Empty)
            return false;
        
        return true;
    }

    /// <summary>
    /// FaceBook로그아웃 처리.
    /// </summary>
    public static void LogOut()
    {
        FB.LogOut();
        
        // Clearing the id makes IsLogin false even if the Facebook session lingers.
        PlayerPrefs.DeleteKey("DATASYNC_FB_USERID");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// FaceBook로그인 처리.
    /// </summary>
    public static void LogIn(Action<bool> callback = null)
    {
        Platform.SetRecoverPoint("facebooklogin");
        
        // This does not start a Facebook login. SaveMyInfo only records the id of a session that
        // is already logged in.
        if (Application.internetReachability != NetworkReachability.NotReachable)
            SaveMyInfo(callback);
        else
        {
            if (callback != null)
                callback(false);
        }
    }

    /// <summary>
    /// 유저아이디를 저장 해놓는다.
    /// </summary>
    private static void SaveMyInfo(Action<bool> callback = null)
    {
        if(FB.IsLoggedIn == true)
		{
			// Asynchronous: the callback runs from the response handler, not before LogIn returns.
			FB.API("me?fields=id,first_name,last_name,picture", HttpMethod.GET, delegate(IGraphResult meResponse) { 
				MyInfo myInfo = JsonFx.Json.JsonReader.Deserialize<MyInfo>(meResponse.RawResult);
				
				PlayerPrefs.SetString("DATASYNC_FB_USERID", myInfo.id);
				PlayerPrefs.Save();
				DWATTHelper.logEvent("FB.Login", AccessToken.CurrentAccessToken.UserId, string.Empty);

				// The id is read back so that an empty one reports failure.
				if( PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty) == string.Empty )
				{
					if (callback != null)
						callback(false);
				}
				else
				{
                    //로그인
					DWATTHelper.logEvent("FACEBOOK_DATASYNC", myInfo.id);

					if (callback != null)
						callback(true);
				}
			});
		}
		else
		{
			if (callback != null)
				callback(false);
		}
    }
}
