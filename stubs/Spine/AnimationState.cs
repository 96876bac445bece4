// Stand-in for the Spine runtime's AnimationState, TrackEntry and Skeleton: one track; an animation completes after a fixed time.
namespace Spine
{
	public class TrackEntry
	{
		internal string name;
		internal bool loop;
		internal float time;
		internal int loops;
	}

	public class AnimationState
	{
		// Every animation lasts this long (seconds).
		internal const float Duration = 1f;

		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public event CompleteDelegate Complete;

		internal TrackEntry current;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			current = new TrackEntry { name = animationName, loop = loop };
			return current;
		}

		public void ClearTracks()
		{
			current = null;
		}

		// Raises Complete each time the current animation reaches its end (again and again while it loops).
		internal void Update(float delta)
		{
			TrackEntry entry = current;
			if (entry == null || (!entry.loop && entry.loops > 0))
				return;
			entry.time += delta;
			if (entry.time < Duration - 0.0001f)
				return;
			entry.time -= Duration;
			entry.loops++;
			if (Complete != null)
				Complete(this, 0, entry.loops);
		}

		// As in the Spine runtime, the name of the animation playing: the game's Complete handlers compare it.
		public override string ToString()
		{
			return current == null ? "<none>" : current.name;
		}
	}

	public class Skeleton
	{
		public void SetSkin(string skinName)
		{
		}
	}
}
