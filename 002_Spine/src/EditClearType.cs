/*
 * Five level goal kinds, with AllBurst as 0 and the default.
 */
using UnityEngine;

public enum EditClearType
{
	AllBurst = 0,
	BirdRescue,
	KillWolf,
	GetCarrot,
	LeadTheDove	
}
