/*
 * Backs up and restores local progress through Playtomic leaderboard tables, keyed by the Facebook
 * user id stored in PlayerPrefs: per-package level records go to a table named after the app and
 * package, held consumable counts to "userdata", and non-consumable item ids to "purchase". Value
 * lists are flattened into comma-separated strings on save and split back by position on sync.
 * Every public method returns at once, without calling its callback, when there is no current
 * access token user id. Restores only add to local state: nothing is relocked, stars and scores
 * are never lowered, and items are granted only where the wallet holds none.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Playtomic;
using Facebook;
using Facebook.Unity;
using PriveLio;
using PriveLio.Context;
using PriveLio.Store;

//참조 : http://developers.playtomic.com/api/data.html#saving-a-score

//싱크 처리 방식..
// 1. 특정 레벨에 대한 결과 리스트를 모두 가져온다.
// 2. 가장 높은 스타 개수를 가져온다.
// 3. 클라에 저장되어 있는 스타 개수를 비교해서 더 높으면 갱신시켜준다.

public class PlaytomicLeaderboard : SingletonMonoBehaviour<PlaytomicLeaderboard>
{
    public void SaveAllPackageLevelClearInfo()
    {
        // The ?. lets a null CurrentAccessToken fall into the same early return.
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;
        
        Data.Package[] packages = DataContainer.Data.packages;
        // Each package goes through SavePackageLevelClearInfo, which skips null and locked ones,
        // giving one save request per remaining package.
        for (int i = 0; i < DataContainer.Data.PackageLength(); i++)
        {
            SavePackageLevelClearInfo(packages[i]);
        }
    }

    public void SavePackageLevelClearInfo(Data.Package package)
    {
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;
        
        if (package == null)
            return;
        
        if (package.record.locked)
            return;
        
        // Must match the table name built in SyncPackageLevelClearInfo, which reads this row back.
        string snsTableName = BMPlatform.appID + "_" + package.fileName;

        int levelCount = package.levels.Length;
        string levelLockedString = null;
        string levelIsClearString = null;
        string levelStarCountString = null;
        string levelBestScoreString = null;
        
        string packageIsClearString = null;
        string packageLockedString = null;

        // Builds one comma-separated string per field, one entry per level in array order,
        // booleans as 1/0; three levels with stars 3, 2 and 0 give "3,2,0". The sync side splits
        // these back by that same position.
        for (int j = 0; j < levelCount; j++)
        {
            Data.Level level = package.levels[j];

            if (string.IsNullOrEmpty(levelLockedString) == false)
                levelLockedString = string.Format("{0},{1}", levelLockedString, level.record.locked == true ? 1 : 0);
            else
                levelLockedString = string.Format("{0}", level.record.locked == true ? 1 : 0);

            if (string.IsNullOrEmpty(levelIsClearString) == false)
                levelIsClearString = string.Format("{0},{1}", levelIsClearString, level.record.isClear == true ? 1 : 0);
            else
                levelIsClearString = string.Format("{0}", level.record.isClear == true ? 1 : 0);

            if (string.IsNullOrEmpty(levelStarCountString) == false)
                levelStarCountString = string.Format("{0},{1}", levelStarCountString, level.record.starCount);
            else
                levelStarCountString = string.Format("{0}", level.record.starCount);

            if (string.IsNullOrEmpty(levelBestScoreString) == false)
                levelBestScoreString = string.Format("{0},{1}", levelBestScoreString, level.record.bestScore);
            else
                levelBestScoreString = string.Format("{0}", level.record.bestScore);
        }

        packageIsClearString = string.Format("{0}", package.record.isClear == true ? 1 : 0);
        packageLockedString = string.Format("{0}", package.record.locked == true ? 1 : 0);

        // populate a dictionary of additional field data.
        // this mirrors the column => data pairs you see in the web dashboard
        PDictionary saveData = (new PDictionary
        {
			{"level_locked", levelLockedString},
            {"level_isClear", levelIsClearString},
			{"level_starCount", levelStarCountString},
			{"level_bestScore", levelBestScoreString},

            {"package_isClear", packageIsClearString},
            {"package_locked", packageLockedString}
		});

        // playername and playerid both carry the stored Facebook user id, which the sync queries
        // filter on.
        PlayerScore playerScore = new PlayerScore()
        {
            playername = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty),
            playerid = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty),
            points = 0, // 여기다 숫자를 넣으면 점수 등록도 됨.
            table = snsTableName,
            fields = saveData,
            allowduplicates = false
        };

        // post the score
        Leaderboards.Save(playerScore, delegate(PResponse response) {
            // The result is not acted on; a failed upload is not retried here.
            if (response.success == true)
            {
                // 보인 이익 전송 성공.
				
            }
        });
    }

    public void SyncAllPackageLevelClearInfo(Action<SYNC_MESSAGE, Data.Package> callback = null)
    {
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;
        
        // Each package is queried separately, so the callback fires once per package whose request
        // returns.
        Data.Package[] packages = DataContainer.Data.packages;
        for (int i = 0; i < DataContainer.Data.PackageLength(); i++)
        {
            SyncPackageLevelClearInfo(packages[i], callback);
        }
    }

    public void SyncPackageLevelClearInfo(Data.Package package, Action<SYNC_MESSAGE, Data.Package> callback = null)
    {
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;
        
        string snsTableName = BMPlatform.appID + "_" + package.fileName;

        // create the options.
        // these will build the WHERE clause in the SQL query
        PLeaderboardOptions options = new PLeaderboardOptions()
        {
            table = snsTableName,
            playerid = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty) // (optional) similar to friends, only return scores for the player
        };

        // call the List method, passing in the type and the options
        Leaderboards.List(options, delegate(List<PlayerScore> scores, int numscores, PResponse response) {
            // loop through the returned scores
            if (response.success == true)
            {
                // No stored row for this package leaves local data as it is and reports
                // SUCCESS_NOTCHANGED.
                if (scores.Count == 0)
                {
                    if (callback != null)
                        callback(SYNC_MESSAGE.SUCCESS_NOTCHANGED, package);
                }
                else
                {
                    SyncLevelClearInfo(package, scores, callback);
                }
            }
            else
            {
                if (callback != null)
                    callback(SYNC_MESSAGE.FAIL, package);
            }
        });
    }

    private void SyncLevelClearInfo(Data.Package package, List<PlayerScore> scores, Action<SYNC_MESSAGE, Data.Package> callback = null)
    {
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;
        
        // Only the first returned row is read; the four level strings are split back into
        // per-level entries aligned with package.levels.
        string[] levelLockedArray = scores[0].fields["level_locked"].ToString().Split(',');
        string[] levelIsClearArray = scores[0].fields["level_isClear"].ToString().Split(',');
        string[] levelStarCountArray = scores[0].fields["level_starCount"].ToString().Split(',');
        string[] levelBestScoreArray = scores[0].fields["level_bestScore"].ToString().Split(',');
        
        bool packageClear = scores[0].fields["package_isClear"].ToString().Equals("1") ? true : false;
        bool packageLocked = scores[0].fields["package_locked"].ToString().Equals("1") ? true : false;

        Data.Level[] levels = package.levels;
        int savedCount = 0;
        // Stops at the shorter of the local level list and the remote locked list, so entries
        // merge by position; the other three arrays are read at the same index.
        for (int j = 0; j < levels.Length && j < levelLockedArray.Length; j++)
        {
            bool locked = (levelLockedArray[j].Equals("1") ? true : false);
            bool isClear = (levelIsClearArray[j].Equals("1") ? true : false);
            int starCount = Convert.ToInt32(levelStarCountArray[j]);
            // Convert.ToInt32 requires each stored star and score entry to be a plain integer.
            int score = Convert.ToInt32(levelBestScoreArray[j]);

            //다를 경우에만 셋팅한 다음 저장한다.
            if (levels[j].record.locked != locked ||
                levels[j].record.isClear != isClear ||
                levels[j].record.starCount != starCount ||
                levels[j].record.bestScore != score)
            {
                //이미 클리어 한 상태라면 풀리지 않는다.
                levels[j].record.locked = (true == levels[j].record.locked ? locked : false);
                // Merge rules: a level stays locked only if both sides say locked, isClear is an
                // OR, and stars and best score take the larger value; e.g. local stars 2 with
                // remote 3 becomes 3.
                levels[j].record.isClear = (true == levels[j].record.isClear ? true : isClear);
                levels[j].record.starCount = (levels[j].record.starCount > starCount) ? levels[j].record.starCount : starCount;
                levels[j].record.bestScore = (levels[j].record.bestScore > score) ? levels[j].record.bestScore : score;
                levels[j].SaveContext();
                // Counts every level that differed from the remote row, even when the merge kept
                // all local values, which makes the callback report SUCCESS_CHANGED.
                savedCount++;
            }
        }
        
        // Package flags merge by the same rules as the level records.
        if (packageClear != package.record.isClear || packageLocked != package.record.locked)
        {
            package.record.isClear = package.record.isClear ? true : packageClear;
            package.record.locked = (true == package.record.locked ? packageLocked : false);
            package.SaveContext();
            savedCount++;
        }

        if (savedCount > 0)
        {
            if (callback != null)
                callback(SYNC_MESSAGE.SUCCESS_CHANGED, package);
        }
        else
        {
            if (callback != null)
                callback(SYNC_MESSAGE.SUCCESS_NOTCHANGED, package);
        }
    }
    
    public void SaveUserDataInfo()
    {
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;

        // The consumable items held, each with its count: "star:12,bunnycoin:300,".
        string snsItemString = string.Empty;
        // Only consumables with a positive count are listed.
        foreach (InventoryItem item in Wallet.inventory)
        {
            if (item.consumable && item.count > 0)
                snsItemString = snsItemString + item.id + ":" + item.count + ",";
        }

        // Written to the "userdata" table under the same player id, with no points or
        // allowduplicates set.
        PlayerScore playerScore = new PlayerScore()
        {
            playername = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty),
            playerid = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty),
            table = "userdata",
            fields = new PDictionary { {"item", snsItemString} }
        };

        // The save result is discarded.
        Leaderboards.Save(playerScore, delegate(PResponse response) { });
    }

    public void SyncUserDataInfo(Action<bool> callback = null)
    {
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;

        PLeaderboardOptions options = new PLeaderboardOptions()
        {
            table = "userdata",
            playerid = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty)
        };

        Leaderboards.List(options, delegate(List<PlayerScore> scores, int numscores, PResponse response) {
            // A failed request or an empty result skips the restore; the callback still receives
            // response.success, so no stored row reports true.
            if (response.success == true && scores.Count > 0)
            {
                // Only the items this device holds none of come back, with their saved counts.
                string[] snsItemArray = scores[0].fields["item"].ToString().Split(',');
                // Length - 1 drops the empty element after the trailing comma:
                // "star:12,bunnycoin:300," splits into three parts, of which two are read.
                for (int i = 0; i < snsItemArray.Length - 1; i++)
                {
                    string[] item = snsItemArray[i].Split(':');
                    if (Wallet.GetItemCount(item[0]) <= 0)
                        Wallet.Gain(item[0], Convert.ToInt32(item[1]));
                }
                // The wallet is saved once after the loop, even when nothing was granted.
                Wallet.Save();
            }

            if (callback != null)
                callback(response.success);
        });
    }

    public void SavePurchasedInfo()
    {
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;
        
        string snsItemString = string.Empty;
        string snsTableName = "purchase";

        // populate a dictionary of additional field data.
        // this mirrors the column => data pairs you see in the web dashboard

		if(UncleBill.IsRich == true && Wallet.GetItemCount("adfree") <= 0)
		{
			// Granting adfree before the inventory is read puts it in this upload.
			Wallet.Gain("adfree");
			Wallet.Save();
		}	
        List<InventoryItem> inventory = Wallet.inventory;
        for (int i = 0; i < inventory.Count; i++)
        {
            // Only non-consumable ids go up, each followed by a comma; null entries are skipped.
            if (inventory[i] != null && !inventory[i].consumable)
                snsItemString = snsItemString + inventory[i].id + ",";
        }

        // An inventory with no non-consumables sends nothing.
        if (snsItemString == string.Empty)
            return;

        PDictionary saveData = (new PDictionary
		{
			{"item", snsItemString}
		});

        PlayerScore playerScore = new PlayerScore()
        {
            playername = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty),
            playerid = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty),
            points = 0, // 여기다 숫자를 넣으면 점수 등록도 됨.
            table = snsTableName,
            fields = saveData,
            allowduplicates = false
        };

        // Without a stored user id the upload is skipped.
        if (string.IsNullOrEmpty(playerScore.playerid))
            return;

        // post the score
        Leaderboards.Save(playerScore, delegate(PResponse response) {
            if (response.success == true)
            {
                // 보인 이익 전송 성공.
				
            }
        });
    }

    public void SyncPurchasedInfo(Action<bool> callback = null)
    {
        if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken?.UserId))
            return;

        string snsTableName = "purchase";

        // create the options.
        // these will build the WHERE clause in the SQL query
        PLeaderboardOptions options = new PLeaderboardOptions()
        {
            table = snsTableName,
            playerid = PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty) // (optional) similar to friends, only return scores for the player
        };

        // call the List method, passing in the type and the options
        Leaderboards.List(options, delegate(List<PlayerScore> scores, int numscores, PResponse response) {
            // loop through the returned scores
            if (response.success == true)
            {
                if (scores.Count > 0)
                {
					// The row holds ids as "id1,id2,"; the loop bound again skips the empty
					// element after the last comma.
					string snsItemString = scores[0].fields["item"].ToString();
                    string[] snsItemArray = snsItemString.Split(',');

					// 기존 구매 아이템을 복구한다.
					for (int i = 0; i < snsItemArray.Length - 1; i++)
					{
						// Grants a single unit of each missing id and saves the wallet after each
						// grant.
						if (Wallet.GetItemCount(snsItemArray[i]) <= 0)
						{
							Wallet.Gain(snsItemArray[i]);
							Wallet.Save();
						}
					}
                }

                // Success is reported even when no row exists.
                if (callback != null)
                    callback(true);
            }
            else
            {
                if (callback != null)
                    callback(false);
            }
        });
    }
}
