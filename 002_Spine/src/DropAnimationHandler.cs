/*
 * Restarts the drop child by toggling it, then pools itself one second later.
 */
using UnityEngine;

public class DropAnimationHandler : BMRecycler {
	public GameObject drop;

	public void StartAnimation()
	{
		drop.SetActive(false);
		drop.SetActive(true);
		Invoke("Destroy", 1f);
	}
	
	void Destroy()
	{
		BMPool.Abandon(gameObject);
	}
}
