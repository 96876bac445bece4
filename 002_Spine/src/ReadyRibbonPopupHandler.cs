/*
 * Shows the current level's mission on a ribbon popup and closes it two seconds after it has fully
 * opened. OnEnterPopup unboxes an int count and fills the icon, title, text and count from the
 * first clear condition set on the level. OnDidEnterPopup then allows closing and restarts the
 * timer. Update counts frame time and calls OnClickClose once two seconds pass, while OnLeavePopup
 * blocks closing again.
 */
using UnityEngine;

public class ReadyRibbonPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    Camera cam;
    
    [SerializeField]
    GameObject curtain;

    // Use this for initialization
    void Awake()
    {
        // The ratio is the larger of screen/reference and reference/screen against 640:1136, so it
        // is at least 1 and grows the further the screen departs either way; a 768x1024 screen
        // gives 0.75/0.563, about 1.33, as the X scale.
        var ScreenRatio = (float)cam.pixelWidth / (float)cam.pixelHeight;
        var STDRatio = 640.0f / 1136.0f;
        var ratio = ScreenRatio / STDRatio > STDRatio / ScreenRatio ? ScreenRatio / STDRatio : STDRatio / ScreenRatio;
        if(ratio < 1.0f)
            ratio = 1.0f;
        
        // Only X follows the screen shape; Y stays fixed at 1.5.
        ribbonBG.scale = new Vector3(ratio, 1.5f, 1.0f);
    }

    public tk2dSprite missionIcon;
    public tk2dTextMesh missionCount;
    public tk2dTextMesh missionCountMessengerBird;
    public tk2dTextMesh missionTitle;
    public tk2dTextMesh missionText;
    public GameObject contents;
    public GameObject bossContents;

    public GameObject balloon;
    public GameObject balloonMessengerBird;
    public tk2dBaseSprite ribbonBG;

    private float time;
    private bool isClosable;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        this.isClosable = false;
        // The param must be a boxed int; any other type throws on unboxing.
        var count = (int)param;
        this.contents.gameObject.SetActive(true);
        this.bossContents.gameObject.SetActive(false);
        // Conditions are tested in this order and only the first true one is shown; if none is
        // true, the sprite and texts keep whatever they last held.
        if(DataContainer<Data.Root>.Data.currentLevel.clearCondition.isAllBurst)
        {
            this.missionIcon.spriteName = "icn_mission_allclear";
            this.missionTitle.text = "Clear All!";
            this.missionText.text = "Clear All the Bubbles!";
            this.missionTitle.scale = new Vector3(0.65f, 0.65f, 1.0f);
            this.balloon.SetActive(true);
            this.balloonMessengerBird.SetActive(false);
            this.missionCount.text = string.Format("{0}", count);
        }
        else if(DataContainer<Data.Root>.Data.currentLevel.clearCondition.isBirdRescue)
        {
            this.missionIcon.spriteName = "icn_mission_rescuebird";
            this.missionTitle.text = "Release the Blue Birds!";
            this.missionText.text = "Match the Blue Birds to Rescue them!";
            this.missionTitle.scale = new Vector3(0.5f, 0.5f, 1.0f);
            this.balloon.SetActive(true);
            this.balloonMessengerBird.SetActive(false);
            this.missionCount.text = string.Format("{0}", count);
        }
        else if(DataContainer<Data.Root>.Data.currentLevel.clearCondition.isGetCarrot)
        {
            this.missionIcon.spriteName = "icn_mission_carrot";
            this.missionTitle.text = "Collect Carrots!";
            this.missionText.text = "Hit the carrots to collect them!";
            this.missionTitle.scale = new Vector3(0.65f, 0.65f, 1.0f);
            this.balloon.SetActive(true);
            this.balloonMessengerBird.SetActive(false);
            this.missionCount.text = string.Format("{0}", count);
        }
        else if(DataContainer<Data.Root>.Data.currentLevel.clearCondition.isKillWolf)
        {
            // The boss layout swaps in bossContents, shows no count, and keeps the previous
            // missionText text, only making it visible.
            this.contents.gameObject.SetActive(false);
            this.bossContents.gameObject.SetActive(true);
            this.missionTitle.text = "Defeat the Wolf, Jack!";
            this.missionTitle.scale = new Vector3(0.5f, 0.5f, 1.0f);
            this.missionText.gameObject.SetActive(true);
        }
        else if(DataContainer<Data.Root>.Data.currentLevel.clearCondition.isLeadTheDove)
        {
            this.missionIcon.spriteName = "icn_mission_messengerbird";
            this.missionTitle.text = "Help the BiBi!";
            this.missionText.text = "Lead the Blue Bird, BiBi Upward";
            this.missionTitle.scale = new Vector3(0.65f, 0.65f, 1.0f);
            // This mode uses its own balloon and count field, so the standard balloon is hidden.
            this.balloon.SetActive(false);
            this.balloonMessengerBird.SetActive(true);
            this.missionCountMessengerBird.text = string.Format("{0}", count);
        }
    }
    
    void OnDidEnterPopup()
    {
        // Closing is enabled only here, and the timer is zeroed so the two seconds count from the
        // end of the opening.
        this.isClosable = true;
        this.time = 0.0f;
    }

    public void OnLeavePopup()
    {
        this.isClosable = false;
        this.time = 0.0f;
    }
    
    void OnClickClose()
    {
        // Blocks both the tap and the automatic close before OnDidEnterPopup and after
        // OnLeavePopup.
        if(isClosable == false)
            return;
        
        BMSoundHelper.Play("63_paly ready");
        Scene.ClosePopup("ReadyRibbonPopup");
    }
    
    void Update() {
        
        // Time also runs while not closable, which is why OnDidEnterPopup zeroes it.
        time += Time.deltaTime;
        
        if(isClosable == true && time >= 2.0f)
        {
            this.OnClickClose();
            // Zeroing the timer stops a second close call on the next frame if the popup is still
            // active.
            time = 0.0f;
        }
    }
}
