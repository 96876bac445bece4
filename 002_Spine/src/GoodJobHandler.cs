/*
 * Shows a pooled praise text effect. Play hides its parts, and after half a second the coroutine
 * shows the sprite named from the text and runs the animation; it returns the object to the pool
 * once the effect has lingered.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;

public class GoodJobHandler : BMRecycler {
	public tk2dSprite textImg;
	public GameObject glow;
	public GameObject effect;
	public Animator animator;

	public void Play(string text) {
		animator.enabled = false;
		glow.SetActive(false);
		effect.SetActive(false);
		textImg.gameObject.SetActive(false);
		StartCoroutine(StartAnimation (text));
	}

	private IEnumerator StartAnimation(string text) {
		yield return new WaitForSeconds (0.5f);

		textImg.spriteName = "txtfx_" + text;
		textImg.gameObject.SetActive(true);
		animator.enabled = true;
		animator.Play("play");

		if (text.Equals("awesome") || text.Equals("super")) {
			// Random.Range with ints excludes the upper bound, so each of the two praise sounds
			// has an even chance.
			if (Random.Range (0, 2) == 0) {
				BMSoundHelper.Play("71_play praise a");
			} else {
				BMSoundHelper.Play("72_play praise b");
			}
		}

		yield return new WaitForSeconds (1.67f); //停留animation
		Debugger.Assert (this != null, "GoodJobHandler == null");
		// Unity reports a destroyed object as null, so the pool return is skipped if the object
		// was destroyed during the wait.
		if (this != null) {
			BMPool.Abandon (gameObject);
		}
	}
}
