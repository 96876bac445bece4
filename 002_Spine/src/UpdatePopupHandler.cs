/*
 * A popup announcing a new app version. OnEnterPopup puts the version passed as param into the
 * message, and both buttons close "UpdatePopup", with "now" first opening the store.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Store;

public class UpdatePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
  [SerializeField] Camera cam;
  [SerializeField] GameObject curtain;
  
  public tk2dTextMesh text;

  public void DoDataExchange()
  {
  }

  public void OnEnterPopup(object param)
  {
    BMSoundHelper.Play("32_popup open", false, 1f);
    // The cast throws InvalidCastException if param is not a string.
    string newVer = (string)param;

    text.text = string.Format("New '{0}' Released!\nGo to store for update your app\nAnd get new features!", newVer);
    text.Commit();
  }

  public void OnLeavePopup()
  {
    BMSoundHelper.Play("33_popup close", false, 1f);
  }

  void OnClickNow()
  {
    BMSoundHelper.Play("64_common button", false, 1f);
    UncleBill.OpenStore(null, false);
    Scene.ClosePopup("UpdatePopup", null);
  }

  void OnClickNotNow()
  {
    BMSoundHelper.Play("64_common button", false, 1f);
    Scene.ClosePopup("UpdatePopup", null);
  }
}
