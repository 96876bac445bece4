using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Counts a number text up (or down) to a target over a time, written as the callers write it:
/// "#,###", and "0" for zero.
/// </summary>
public class TextMeshEx : MonoBehaviour
{
	public void IncreaseNumberWithAnimation(tk2dTextMesh text, int target, float seconds)
	{
		StartCoroutine(CoIncrease(text, target, seconds));
	}

	IEnumerator CoIncrease(tk2dTextMesh text, int target, float seconds)
	{
		int from;
		int.TryParse(text.text, NumberStyles.AllowThousands, null, out from);
		for (float t = 0f; t < seconds; t += Time.deltaTime) {
			SetNumber(text, from + (int)((target - from) * t / seconds));
			yield return null;
		}
		SetNumber(text, target);
	}

	static void SetNumber(tk2dTextMesh text, int n)
	{
		text.text = n == 0 ? "0" : string.Format("{0:#,###}", n);
		text.Commit();
	}
}
