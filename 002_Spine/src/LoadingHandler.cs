/*
 * Shows loading progress every frame as a percentage label and a progress bar, both taken from
 * Scene.LoadingProgress. It also picks a seasonal background once, in Awake, from the current
 * date.
 */
using UnityEngine;
using System;
public class LoadingHandler : MonoBehaviour 
{
	public tk2dCamera cam;
	public tk2dProgress progress;
	public tk2dTextMesh progressText;
	public tk2dSprite bg;
	
	private void Awake()
	{
		SetBG();
	}

	private void Update()
	{
		float loadProgress = Scene.LoadingProgress;
		// Only the upper end is clamped, so a value above 1 shows as 100% and the bar is never set
		// past 100.
		if(loadProgress > 1f) loadProgress = 1f;

		// The cast truncates, so 0.456 becomes 45, not 46.
		int percent = (int)(loadProgress * 100f);
		
		progressText.text = "Loading... " + percent + "%";
		progressText.Commit();

		SetProgress(loadProgress * 100f);
	}
	
	void SetProgress(float progressValue)
	{
		progress.Percent = progressValue;
	}

	void SetBG()
	{
		// The window bounds are built from the current year. DateTime.Today is at midnight, so
		// both the start day and the end day count as inside the window.
		DateTime halloween_start = DateTime.Parse(DateTime.Today.Year + "/10/11");
		DateTime halloween_end = DateTime.Parse(DateTime.Today.Year + "/11/07");
		DateTime christmas_start = DateTime.Parse(DateTime.Today.Year + "/12/05");
		DateTime christmas_end = DateTime.Parse(DateTime.Today.Year + "/12/31");
		DateTime thisTime = DateTime.Today;
		
		
		if(halloween_start <= thisTime && thisTime <= halloween_end)
		{
			bg.spriteName = "bg_mainscene_halloween";
		}
		else if(christmas_start <= thisTime && thisTime <= christmas_end)
		{
			bg.spriteName = "bg_mainscene_christmas";
		}
		else
		{
			bg.spriteName = "bg_mainscene";
		}
	}
}
