// Stand-in for the Spine runtime's Spine.Unity.SkeletonAnimation: plays AnimationName on track 0 and advances it each frame.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		public bool loop;

		// readonly: a clone gets its own (the engine copies no readonly field).
		public readonly AnimationState state = new AnimationState();
		public readonly Skeleton skeleton = new Skeleton();

		public string AnimationName
		{
			get { return state.current == null ? null : state.current.name; }
			set
			{
				TrackEntry entry = state.current;
				if (entry != null && entry.name == value && entry.loop == loop)
					return;
				if (string.IsNullOrEmpty(value))
					state.ClearTracks();
				else
					state.SetAnimation(0, value, loop);
			}
		}

		void Update()
		{
			state.Update(Time.deltaTime);
		}
	}
}
