/*
 * Shows one of four directional lightning effects and pools itself after two seconds. Play hides
 * effects 0 to 3, then enables index 0 for up, 1 for down, 2 for left or 3 for right by matching
 * type against BubbleType values. Any other type leaves all effects hidden but still schedules the
 * return.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class LightningArrowHandler : BMRecycler
{
	public GameObject[] effects;

    public void DoDataExchange()
    {
    }

    public void Play(int type)
    {
		// effects must hold at least four entries.
		for(int i = 0 ; i < 4; i ++)
		{
			this.effects[i].SetActive(false);
		}

		switch(type)
		{
		case (int)BubbleType.LightningArrowUp :
				this.effects[0].SetActive(true);
				break;
		case (int)BubbleType.LightningArrowDown :
				this.effects[1].SetActive(true);
				break;
		case (int)BubbleType.LightningArrowLeft :
				this.effects[2].SetActive(true);
				break;
		case (int)BubbleType.LightningArrowRight :
				this.effects[3].SetActive(true);
				break;
		}
        StartCoroutine(StartAnimation());
    }

    private IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(2f);

        Debugger.Assert(this != null, "LightningArrowHandler  == null");
        if (this != null)
        {
            BMPool.Abandon(gameObject);
        }
    }
}
