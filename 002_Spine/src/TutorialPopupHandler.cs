using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An in-level tutorial step: an arrow over each pointed object. A tap closes it, and the caller
/// then presses the pointed control and tries the next step.
/// </summary>
public class TutorialPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public GameObject arrow;

	List<GameObject> arrows = new List<GameObject>();

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param must be object[]{ TutorialInfo.Tutorial, Camera, GameObject[] }. The points are
	/// seen through the level's camera and may be null; each gets an arrow at the same place on
	/// this popup's camera.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		object[] data = (object[])param;
		Camera sceneCam = (Camera)data[1];
		GameObject[] points = (GameObject[])data[2];

		arrow.SetActive(false);
		for (int i = 0; points != null && i < points.Length; i++)
		{
			GameObject go = Instantiate(arrow);
			go.transform.parent = arrow.transform.parent;
			Vector3 pos = cam.ScreenToWorldPoint(sceneCam.WorldToScreenPoint(points[i].transform.position));
			go.transform.position = new Vector3(pos.x, pos.y, arrow.transform.position.z);
			go.SetActive(true);
			arrows.Add(go);
		}
	}

	public void OnLeavePopup()
	{
		for (int i = 0; i < arrows.Count; i++)
		{
			Destroy(arrows[i]);
		}
		arrows.Clear();
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("TutorialPopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("TutorialPopup");
	}
}
