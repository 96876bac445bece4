/*
 * Shows one of nine loading tips, chosen at random each time the component starts, by setting a
 * sprite name, the sprite's position, a caption and the caption's position. Start picks the index
 * and SetHowToPlay turns it into assets and layout. The static prevIndex outlives each instance,
 * so the tip shown last is dropped from the draw and two loads in a row never show the same tip.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingBySceneHandler : MonoBehaviour 
{
	public tk2dSprite howToPlay;
	public tk2dTextMesh text;
	/// <summary>
	/// Shared by every instance. -1 means no tip has been shown yet, so all nine stay in the draw.
	/// </summary>
	static int prevIndex = -1;
	// Use this for initialization
	void Start () 
	{
		List<int> tipIndices = new List<int>(){0,1,2,3,4,5,6,7,8};

		// Remove works by value, and the list holds each of 0 to 8 once, so at most one entry goes
		// and eight candidates remain.
		if(prevIndex > -1) {
			tipIndices.Remove(prevIndex);
		}
		// Random.Range with int bounds excludes the upper bound, so it yields 0 to Count-1. For
		// example, with prevIndex 3 the list is {0,1,2,4,5,6,7,8}, and Range(0,8) returning 3
		// selects tip 4.
		int randIndex = tipIndices[Random.Range(0, tipIndices.Count)];

		SetHowToPlay(randIndex);
		prevIndex = randIndex;
	}

	
	void SetHowToPlay(int index)
	{
		// An index outside 0 to 8 matches no case and leaves the sprite and caption as they were.
		switch(index)
		{
			case 0:
				howToPlay.spriteName = "img_adventure";
				howToPlay.transform.localPosition = new Vector3(0.49f, 0.7f, 0f);
				text.text = "Adventure Costume!";
				// Commit pushes the new string into the text mesh. Each case commits before it
				// moves the text.
				text.Commit();
				text.transform.localPosition = new Vector3(0f, -4.09f, 0f);
				break;
			case 1:
				howToPlay.spriteName = "img_blue";
				howToPlay.transform.localPosition = new Vector3(-0.03f, 0.63f, 0f);
				text.text = "Blue Costume!";
				text.Commit();
				text.transform.localPosition = new Vector3(0f, -4.09f, 0f);
				break;
			case 2:
				howToPlay.spriteName = "img_booster";
				howToPlay.transform.localPosition = new Vector3(0f, 0.9f, 0f);
				text.text = "Charge it Faster!";
				text.Commit();
				text.transform.localPosition = new Vector3(-0.08f, -2.01f, 0f);
				break;
			case 3:
				howToPlay.spriteName = "img_lineburster";
				howToPlay.transform.localPosition = new Vector3(0f, 0.53f, 0f);
				text.text = "Line Burster!";
				text.Commit();
				text.transform.localPosition = new Vector3(-0.15f, -3.15f, 0f);
				break;
			case 4:
				howToPlay.spriteName = "img_rainbow";
				howToPlay.transform.localPosition = new Vector3(-0.02f, 1.03f, 0f);
				text.text = "Rainbow!";
				text.Commit();
				text.transform.localPosition = new Vector3(-0.05f, -3.16f, 0f);
				break;
			case 5:
				howToPlay.spriteName = "img_twinklebomb";
				howToPlay.transform.localPosition = new Vector3(0.85f, 0.93f, 0f);
				text.text = "Twinkle Bomb!";
				text.Commit();
				text.transform.localPosition = new Vector3(-0.03f, -3.6f, 0f);
				break;
			case 6:
				howToPlay.spriteName = "img_winter";
				howToPlay.transform.localPosition = new Vector3(0.02f, 0.67f, 0f);
				text.text = "Winter Costume!";
				text.Commit();
				text.transform.localPosition = new Vector3(-0.03f, -4.09f, 0f);
				break;
			case 7:
				howToPlay.spriteName = "img_pilot";
				howToPlay.transform.localPosition = new Vector3(0.02f, 0.67f, 0f);
				text.text = "Pilot Costume!";
				text.Commit();
				text.transform.localPosition = new Vector3(-0.03f, -4.09f, 0f);
				break;
			case 8:
				howToPlay.spriteName = "img_fairy";
				howToPlay.transform.localPosition = new Vector3(0.02f, 0.67f, 0f);
				text.text = "Fairy Costume!";
				text.Commit();
				text.transform.localPosition = new Vector3(-0.03f, -5.8f, 0f);
				break;
		}
	}
}
