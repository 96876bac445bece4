/*
 * Runs the main title scene. Awake hides the form, passes BMConsent a callback that creates a
 * "1.Director" object if none exists, and picks a seasonal background. OnEnterScene shows the
 * form, clears scene history, anchors the banner, starts a Play Store version check and sets up
 * the data-set buttons once per instance. The version checks compare the store version with
 * Application.version and may open an update popup, limited to once per calendar day through a
 * PlayerPrefs key. Click handlers start play, switch data sets or open popups.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using P31.RestKit;

public class MainSceneHandler : MonoBehaviour, IGameScene, IHandlerBase {




	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;




    #region Implements IGameScene.

    public tk2dCamera tk2dCam;
    public GameObject form;
	public GameObject bottom;
	public tk2dTextMesh dataSet;
    public tk2dSprite bg;
    public GameObject btnEditor;

    /// <summary>
    /// Set on the first OnEnterScene so the data-set buttons are only set up on the first entry for
    /// this instance.
    /// </summary>
    private bool __isUpdatedDataSetButton = false;

    public GameObject btnDataSetA;
    public GameObject btnDataSetB;

    private static Action aps;
    private static Action<object> apt;

    /// <summary>
    /// Shapes for JsonFx to deserialize the store lookup response into.
    /// </summary>
    public class Result {
		public string version;
	}

	public class AppInfo {
		public int resultCount;
		public Result[] results;
	}

    private void Awake() {
        form.SetActive(false);

        // The Director object is found by name first, so a second pass through this callback does
        // not create a duplicate.
        BMConsent.Begin(delegate {
            var mngr = GameObject.Find("1.Director");
            if (mngr == null) {
                mngr = new GameObject("1.Director");
                mngr.AddComponent<Director>();
                Director.textMeshEx = mngr.AddComponent<TextMeshEx>();
                mngr.AddComponent<AutoSync>();
                mngr.AddComponent<AudioListener>();
            }
        });
        // Runs right after BMConsent.Begin returns.
        SetBG();
    }

    private void SetBG()
    {
        // Both seasonal windows are built for the current year and compared inclusively against
        // DateTime.Today, which has no time part, so a match is by whole date only.
        var halloweenStartDate = DateTime.Parse(DateTime.Today.Year + "/10/11");
        var halloweenEndDate = DateTime.Parse(DateTime.Today.Year + "/11/07");


        var christmasStartDate = DateTime.Parse(DateTime.Today.Year + "/12/05");
        var christmasEndDate = DateTime.Parse(DateTime.Today.Year + "/12/31");
        var today = DateTime.Today;
        if (halloweenStartDate <= today && today <= halloweenEndDate)
        {
            bg.spriteName = "bg_mainscene_halloween";
        }
        else if (christmasStartDate <= today && today <= christmasEndDate)
        {
            bg.spriteName = "bg_mainscene_christmas";
        }
        else
        {
            bg.spriteName = "bg_mainscene";
        }
    }

    public void DoDataExchange() { }

	public void OnEnterScene (object param) {
		form.SetActive (true);
		Scene.ClearHistory();

		BunnyBannerAnchor.SetBottomPosition (bottom);

		StartCoroutine (PlayStoreVersionCheck ());

		btnEditor.SetActive(false);
        // The flag keeps later entries from resetting button visibility; the data-set click
        // handlers refresh it themselves.
        if (__isUpdatedDataSetButton == false)
        {
            __isUpdatedDataSetButton = true;
            ShowDataSetButton();
        }
    }

	public void OnDidEnterScene() {
		if(PriveLio.Store.UncleBill.IsRich) {
			Director.BannerDestroy();
		}
	}

	public void OnLeaveScene () {
		form.SetActive (false);
	}
	#endregion
	
	/// <summary>
	/// Scrapes the store page HTML for the version text. Example: "Current
	/// Version&lt;div&gt;&lt;span&gt;1.2.3&lt;/span&gt;" becomes "Current
	/// Version,&lt;span&gt;1.2.3.", so the second comma field is "&lt;span&gt;1.2.3.", then
	/// "&lt;span.1.2.3.", which splits into "&lt;span","1","2","3","" and gives "1.2.3".
	/// </summary>
	IEnumerator PlayStoreVersionCheck() {
		string url = "https://play.google.com/store/apps/details?id=com.privelio.go.bunnypopbubble2&hl=en";
        WWW www = new WWW(url);
		yield return www;

		if (www.error == null) {
			int index = www.text.IndexOf ("Current Version");
			if (index < 0)
				yield break;
			// Looks at no more than 100 characters after the marker.
			string versionText = www.text.Substring (index, Mathf.Min (100, www.text.Length - index));

			versionText = versionText.Replace ("<div>", ",");
			versionText = versionText.Replace ("</span>", ".");
			
			string[] data = versionText.Split (',');
			if (data.Length < 2)
				yield break;
			versionText = data [1];
			versionText = versionText.Replace (">", ".");

			data = versionText.Split ('.');
			if (data.Length < 4)
				yield break;

			int[] result = new int[3];
			// All three parts must be integers or the check stops silently.
			if (!int.TryParse (data [1], out result [0]) || !int.TryParse (data [2], out result [1]) || !int.TryParse (data [3], out result [2])) {
				yield break;
			}

			versionText = data [1] + "." + data [2] + "." + data [3];
			if (!versionText.Equals (Application.version)) {
				int storeScore = Director.GetVersionScore(versionText);
				int installedScore = Director.GetVersionScore(Application.version);

                // A score of -1 means the version string could not be scored, and no popup is
                // shown in that case.
                if (installedScore == -1) {
                    Debug.LogError("Check Version!!!!!! Format Fixed : 0.0.0 (" + Application.version + ")");
                }

                if (storeScore != -1 && installedScore != -1 && storeScore > installedScore) {
					ShowUpdatePopup (versionText);
				}
			}
			else {
				// When the installed version matches the store, the stored impression time is
				// cleared so the next newer release can show the popup without waiting a day.
				if (PlayerPrefs.HasKey ("UPDATE_IMPRESSION_TIME"))
				{
					PlayerPrefs.DeleteKey ("UPDATE_IMPRESSION_TIME");
				}
			}
		}
	}
    
	/// <summary>
	/// Reads the first result of the store lookup JSON. The else branch also runs when the store
	/// version is empty, clearing the impression key.
	/// </summary>
	IEnumerator AppleStoreVersionCheck() {
		string url = "http://itunes.apple.com/lookup?bundleId=com.privelio.ap.bunnypopbubble2";
        WWW www = new WWW(url);
		yield return www;

		if (www.error == null) {
			string json = www.text;
			AppInfo info = JsonFx.Json.JsonReader.Deserialize<AppInfo> (json);

			Result[] data = info.results;
			if (data.Length < 1)
				yield break;

			if (!data [0].version.Equals (string.Empty) && !data [0].version.Equals (Application.version)) {
                int storeScore = Director.GetVersionScore(data[0].version);
				int installedScore = Director.GetVersionScore(Application.version);

                if (installedScore == -1) {
                    Debug.LogError("Check Version!!!!!! Format Fixed : 0.0.0 (" + Application.version + ")");
                }

                if (storeScore != -1 && installedScore != -1 && storeScore > installedScore) {
					ShowUpdatePopup(data[0].version);
				}
			}
			else {
				if (PlayerPrefs.HasKey ("UPDATE_IMPRESSION_TIME"))
				{
					PlayerPrefs.DeleteKey ("UPDATE_IMPRESSION_TIME");
				}
			}
		}
	}

	void ShowUpdatePopup(string version) {
		// With no stored time, yesterday is used, so the difference is one day and the popup shows
		// on the first call.
		string last_show_tm = PlayerPrefs.GetString ("UPDATE_IMPRESSION_TIME", "NONE");
		if (last_show_tm.Equals ("NONE")) {
			last_show_tm = DateTime.Today.AddDays (-1).ToString ("yyyy/MM/dd");
		}

		DateTime last_show_dt = DateTime.Parse (last_show_tm);
		TimeSpan sinceLastShow = DateTime.Today - last_show_dt;
		// Days counts whole days, so at most one popup per calendar day; the new date is saved
		// before the popup opens.
		if (sinceLastShow.Days > 0) {
			PlayerPrefs.SetString ("UPDATE_IMPRESSION_TIME", DateTime.Today.ToString ("yyyy/MM/dd"));
			PlayerPrefs.Save();
			Scene.ShowPopup ("UpdatePopup", version);
		}
	}

	void OnClickPlay () {
        Director.InitLevelNumber();
        
        BMSoundHelper.Play("64_common button");

        #region EmergencyHotFix
        // Makes sure the first package and its first level are unlocked and saved before the
        // destination is chosen.
        if (DataContainer<Data.Root>.Data.packages[0].record.locked)
        {
            DataContainer<Data.Root>.Data.packages[0].record.locked = false;
            DataContainer<Data.Root>.Data.packages[0].SaveContext();
            DataContainer<Data.Root>.Data.packages[0].levels[0].record.locked = false;
            DataContainer<Data.Root>.Data.packages[0].levels[0].SaveContext();
        }
        #endregion

        // A new player whose first level is not cleared goes straight into PlayScene on that
        // level. Everyone else goes to the world map with the current package index.
        if (!DataContainer<Data.Root>.Data.packages[0].levels[0].record.isClear) {
            DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[0];
            DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.packages[0].levels[0];

            Dictionary<string, object> param = new Dictionary<string, object> () {
				{"isEdit", false},
				{"addMoveCount", 0 }
			};
			Scene.ChangeUnityScene ("PlayScene", "PlayScene", param);
		}
		else {
			Director.SetCurrentPackage ();
			Director.SetCurrentLevel ();

            object[] goPackageParam = {
                DataContainer<Data.Root>.Data.currentPackage.index,
				false, false, 0
			}; 

			Scene.ChangeUnityScene ("WorldMapScene1", "WorldMapScene", goPackageParam);
		}
	}

	void OnClickEdit() {
	}

    void ShowDataSetButton()
    {
        if (PriveLio.Profile.IsEnableCheat)
        {
            // Each button switches to the other set: postfix "B" shows the A button and "A" shows
            // the B button. Any other postfix hides both.
            btnDataSetA.SetActive(DataContainer<Data.Root>.GetPostfix().Equals("B"));
            btnDataSetB.SetActive(DataContainer<Data.Root>.GetPostfix().Equals("A"));
        }
        else
        {
            HideDataSetButton();
        }
    }

    void HideDataSetButton()
    {
        btnDataSetA.SetActive(false);
        btnDataSetB.SetActive(false);
    }

    /// <summary>
    /// Order matters: the postfix picks the data, Reload reads it, level numbers and
    /// post-processing then run on the new data, and the buttons refresh to offer the other set.
    /// </summary>
    void OnClickDataSetA()
    {
        DataContainer<Data.Root>.SetPostfix("A");
        DataContainer<Data.Root>.Reload();
        Director.InitLevelNumber();

        Director.PostProcessForDataSet();
        ShowDataSetButton();
    }

    void OnClickDataSetB()
    {
        DataContainer<Data.Root>.SetPostfix("B");
        DataContainer<Data.Root>.Reload();
        Director.InitLevelNumber();

        Director.PostProcessForDataSet();
        ShowDataSetButton();
    }

    void OnClickDataSet() {
    }

    void OnClickMenu()
    {
        BMSoundHelper.Play("64_common button");
		Scene.QueuePopup("MenuPopup", "MainScene");
    }

	void OnEscape () {
		// The queued popup's result is cast to EXIT_RESULT, and only QUIT closes the application.
		Scene.QueuePopup ("ExitPopup", null, result => {
			if ((ExitPopupHandler.EXIT_RESULT)result == ExitPopupHandler.EXIT_RESULT.QUIT) {
				PriveLio.NativeInterface.ApplicationQuit();
			}
		});
	}
}
