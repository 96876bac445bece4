/*
 * Forwards Play and Stop to the assigned ParticleSystem of this pooled object.
 */
using UnityEngine;

public class TailParticleHandler : BMRecycler 
{
	public ParticleSystem particleSystem;
	
	public void Play()
	{
		particleSystem.Play();
	}	

	public void Stop()
	{
		particleSystem.Stop();
	}		
}
