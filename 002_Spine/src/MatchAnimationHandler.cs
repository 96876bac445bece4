/*
 * A pooled match effect with three variants: plain, rainbow and coloured duo. Each Start method
 * first hides all three effects through Reset, enables one, and schedules Destroy one second later
 * to return the object to the pool.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MatchAnimationHandler : BMRecycler
{
	public GameObject matchEffect;
	public GameObject rainbowEffect;
	public GameObject duoMatchEffect;
	public ParticleSystem duoPak;

	public GameObject[] colorBubbles;
	
	/// <summary>
	/// One particle colour for each of the six duo bubble colours, indexed in the same order as
	/// colorBubbles.
	/// </summary>
	private Color[] duoMatchColors = new Color[] {new Color32(255,24,86,255),
					                              new Color32(138,255,6,255),
												  new Color32(4,180,251,255),
												  new Color32(241,255,6,255),
												  new Color32(253,92,255,255),
												  new Color32(255,111,0,255)};

	void Reset()
	{
		matchEffect.SetActive(false);
		rainbowEffect.SetActive(false);
        duoMatchEffect.SetActive(false);
	}

    public void DoDataExchange()
    {
    }
	
	public void StartAnimation()
	{
		Reset();
		matchEffect.SetActive(true);
		Invoke("Destroy",1f);
	}
	
	public void StartRainbowAnimation()
	{
		Reset();
		rainbowEffect.SetActive(true);
		Invoke("Destroy",1f);
	}
	/// <summary>
	/// color must be 0 to 5, since it indexes both colorBubbles and duoMatchColors. For example, 2
	/// gives Color32(4,180,251).
	/// </summary>
	public void StartDuoAnimation(int color)
	{
		Reset();
		for(int i = 0 ; i < 6; i++)
		{
			colorBubbles[i].SetActive(false);
		}

		duoPak.startColor = duoMatchColors[color];
		colorBubbles[color].SetActive(true);

        duoMatchEffect.SetActive(true);
		Invoke("Destroy",1f);
	}
	
	void Destroy()
	{
		BMPool.Abandon(gameObject);
	}
}
