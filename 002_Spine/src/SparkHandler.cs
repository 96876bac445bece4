/*
 * Shows the idle sparks and hands out pooled play sparks, either as one spark or as a set of
 * several. Init(count) must run first, because it sets sparkCount and sparkIdles, and ShowIdle,
 * ShowPlay and GetSpark all loop over them. GetSpark takes "SparkPlay" objects from BMPool under
 * this object's parent and lays them out the same way as the idle sparks.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class SparkHandler : BMRecycler 
{
	/// <summary>
	/// One local offset per spark in the multi-spark layout, indexed the same way as tripleIdle and
	/// as the sparks from GetSpark.
	/// </summary>
	Vector3[] orgPos = new Vector3[] {
		new Vector3(-0.248f, -0.043f, -0.1f),
		new Vector3(0.16f, 0.19f, -0.1f),
		new Vector3(0.14f, -0.212f, -0.1f)
	};

	public GameObject sparkIdle;
	public GameObject[] tripleIdle;
	GameObject[] sparkIdles;
	int sparkCount;

	public void DoDataExchange() { }


	public void  Init(int count) 
	{
		sparkCount  = count;
		sparkIdles = new GameObject[sparkCount];
		// A count of 1 uses sparkIdle alone and hides the parent that holds the triple set.
		if(sparkCount == 1) {
			sparkIdles[0] = sparkIdle;
			tripleIdle[0].transform.parent.gameObject.SetActive(false);
		}
		else {
			tripleIdle[0].transform.parent.gameObject.SetActive(true);
			sparkIdle.SetActive(false);
			// The fresh array is replaced by tripleIdle itself, so ShowIdle and ShowPlay toggle
			// those scene objects directly.
			sparkIdles = tripleIdle;
			for (int i = 0; i < sparkCount; i++)
			{
				sparkIdles[i].transform.localPosition = orgPos[i];
			}
		}

	}

	public void ShowIdle()
	{
		for (int i = 0; i < sparkCount; i++) {
			sparkIdles[i].SetActive(true);
		}
	}
	
	public void ShowPlay()
	{
		for (int i = 0; i < sparkCount; i++) {
			sparkIdles[i].SetActive(false);
		}
	}

	public GameObject[] GetSpark() 
	{
		GameObject[] sparks = new GameObject[sparkCount];
		if(sparkCount == 1)
		{
			sparks[0] = BMPool.GetItem("SparkPlay", transform.parent);
			// The single spark sits at the parent's origin. The z of -0.1 matches the offsets in
			// orgPos.
			sparks[0].transform.localPosition = new Vector3(0f, 0f, -0.1f);
			sparks[0].transform.localScale = Vector3.one;
		}
		else
		{
			for (int i = 0; i < sparkCount; i++)
			{
				sparks[i] = BMPool.GetItem("SparkPlay", transform.parent);
				sparks[i].transform.localPosition = orgPos[i];
				sparks[i].transform.localScale = Vector3.one;
			}
		}
		return sparks;
	}
}
