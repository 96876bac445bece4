using UnityEngine;
using PriveLio.Store;

/// <summary>
/// Asks for a store review and records that the review page was opened, so the prompt is not
/// offered again.
/// </summary>
public class RatePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickRate()
	{
		BMSoundHelper.Play( "64_common button" );
		DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReview = true;
		DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
		UncleBill.OpenStore(null, false);
		// True reports that the store was opened; close and escape report false.
		Scene.ClosePopup("RatePopup", true);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("RatePopup", false);
	}

	void OnEscape()
	{
		Scene.ClosePopup("RatePopup", false);
	}
}
