/*
 * Works out where the bottom edge of the play area sits in world units, raised by the ad banner's
 * height when a banner applies, and places top and bottom objects against those edges.
 * GetBannerPositionY caches the view size and banner height on its first call, and
 * SetBottomPosition reads that cache. GetScreenSize2 measures the full camera view without
 * touching the cache.
 */
using UnityEngine;
using BMCommon;
using PriveLio.Store;
using PriveLio.Context;

public static class BunnyBannerAnchor
{
	private static bool isSet = false;
	private static Vector2 totalpoint = Vector2.zero;
	/// <summary>
	/// World-space banner height: the world y of the banner's top pixel row plus half the view
	/// height, so for a view centred on y=0 it is measured up from the bottom edge.
	/// </summary>
	private static float bannerHeightToWorldPointY = 0.0f;
	public static float GetBannerPositionY()
	{
		// Computed only once, so later camera or banner-size changes are not picked up.
		if (isSet == false)
		{
			totalpoint = GetScreenSize2();

			int height = AdManager.GetBannerHeightInPixel();
			bannerHeightToWorldPointY = Camera.main.ScreenToWorldPoint(new Vector3(0, height, 0)).y
				+ totalpoint.y / 2.0f;
			isSet = true;
		}
		//banner 배너
		if (!UncleBill.IsRich || AdManager.BannerInst != null)
			return -Mathf.Abs(totalpoint.y) / 2.0f + bannerHeightToWorldPointY;
		else
			return -Mathf.Abs(totalpoint.y) / 2.0f;
	}

	public static Vector2 GetScreenSize()
	{
		Vector3 bottomLeft = Camera.main.ViewportToWorldPoint (new Vector3(0.0f, 0.0f, Camera.main.nearClipPlane));
		Vector3 topRight = Camera.main.ViewportToWorldPoint (new Vector3(1.0f, 1.0f, Camera.main.nearClipPlane));

		bottomLeft.y = GetBannerPositionY();

		float x = topRight.x - bottomLeft.x;
		float y = topRight.y - bottomLeft.y;

		return new Vector2(x, y);
	}

	public static Vector2 GetScreenSize2()
	{
		Vector3 bottomLeft = Camera.main.ViewportToWorldPoint (new Vector3(0.0f, 0.0f, Camera.main.nearClipPlane));
		Vector3 topRight = Camera.main.ViewportToWorldPoint (new Vector3(1.0f, 1.0f, Camera.main.nearClipPlane));

		float x = topRight.x - bottomLeft.x;
		float y = topRight.y - bottomLeft.y;
		return new Vector2 (x, y);
	}

	public static float GetWidgetInterval(GameObject topMask, GameObject bottomMask, float originalwidgetInterval)
	{
		float distance = Mathf.Abs(topMask.transform.localPosition.y - 2) + Mathf.Abs(bottomMask.transform.localPosition.y);
		int intervalCount = (int)(distance / originalwidgetInterval);
		// Splits the distance into equal gaps no wider than the requested one: distance 10 with
		// interval 3 gives intervalCount 3 and a result of 10/4 = 2.5.
		return distance / (intervalCount + 1);
	}

	public static void SetBottomPosition(GameObject bottom)
	{
		float bannerPositionY = GetBannerPositionY();
		float bannerHeight = BMTool.ConvertPixelToWorldLength (Camera.main, AdManager.GetBannerHeightInPixel ());

		// Half of what remains of the view height after the fixed 20 units; a 30-unit view gives
		// 5, so a banner shorter than 5 world units leaves the bottom at -10.
		float value = (totalpoint.y - 20) * 0.5f;
		if (value > bannerHeight) //담장높이(20.0)가 배너하단까지 침범하지 않을 경우.
			bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, -10, bottom.transform.localPosition.z);
		else if(!UncleBill.IsRich || AdManager.BannerInst != null)	//일반유저 이거나 리치유저가 배너를 보고 있는 경우.
			bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, bannerPositionY, bottom.transform.localPosition.z);
		else if(totalpoint.y >= 20.0f)	//리치유저가 배너를 보고있지 않고 화면높이가 담장 높이 이상인 경우.
			bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, -10, bottom.transform.localPosition.z);
		else		//그 외의 경우.
			bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, -Mathf.Abs(totalpoint.y) * 0.5f, bottom.transform.localPosition.z);
	}

	public static void SetTopPosition(GameObject top)
	{
		//백키를 누를 경우, 화면 위로 나온 fail 배너가 겹치는 현상 수정.
		tk2dCamera tkCam = Camera.main.GetComponent<tk2dCamera> ();
		float topPositionY = (tkCam.ScreenExtents.height - 20) * 0.5f;

		top.transform.localPosition = new Vector3(top.transform.localPosition.x, -topPositionY, top.transform.localPosition.z);
	}
}
