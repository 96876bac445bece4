/*
 * Declares an empty MonoBehaviour whose constructor does nothing.
 */
using UnityEngine;
 
public class StartHandler : MonoBehaviour 
{
	public StartHandler()
	{
	}
}
