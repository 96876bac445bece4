/*
 * Switches the guide display between the filled area, the empty area or neither; each method
 * leaves at most one of the two objects active.
 */
using UnityEngine;

public class GuideArea : BMRecycler {
	public GameObject guideArea;
	public GameObject guideAreaEmpty;

	public void DoDataExchange() {
	}

	public void ShowGuideArea() {
		guideArea.SetActive (true);
		guideAreaEmpty.SetActive (false);
	}

	public void ShowGuideAreaEmpty() {
		guideArea.SetActive (false);
		guideAreaEmpty.SetActive (true);
	}

	public void TurnOff() {
		guideArea.SetActive (false);
		guideAreaEmpty.SetActive (false);
	}
}
