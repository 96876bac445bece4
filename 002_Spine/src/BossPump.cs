/*
 * Advances the conveyor belts on a boss level. Each pass pulls bubbles downstream into empty belt
 * cells, creates new bubbles at the wolf-hat entry cells, and animates every move with HOTween.
 * ResetPump must run first: it rebuilds the conveyor paths from the level data, places the hats
 * and stocks the initial bubbles that are fed in before random ones. Next returns itself while
 * tweens run, tracked by moveCount. It hands over to a freshly reset end pump when a pass moves
 * nothing, after a pass's moves finish, or once the wolf has no life left.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class BossPump : GamePump {
	/// <summary>
	/// Stays true until the first pass ends; while it is set, initial level bubbles are fed in and
	/// ShowBlocker places them.
	/// </summary>
	private bool isStart = true;
	/// <summary>
	/// Number of bubble tweens still running; each MoveBubble completion decrements it.
	/// </summary>
	private int moveCount = 0;
	private int rangeMax = 0;
	/// <summary>
	/// Set when a pass starts moves, so the call after they finish ends the turn instead of
	/// shifting again.
	/// </summary>
	private bool moved = false;

	/// <summary>
	/// Keyed by conveyor end cell; each list runs from that end back upstream to the entry cell,
	/// which is its last element.
	/// </summary>
	private Dictionary<Point, List<Point>> conveyors = new Dictionary<Point, List<Point>>();
	private Dictionary<Point, Data.Conveyor> dicConveyors = new Dictionary<Point, Data.Conveyor>();
	/// <summary>
	/// Entry cells, those with no inbound link, where the wolf hats sit and new bubbles appear.
	/// </summary>
	private Dictionary<Point, Data.Conveyor> startPoints = new Dictionary<Point, Data.Conveyor>();
	/// <summary>
	/// Non-wolf level bubbles by cell, handed out and removed by GetRandomBubble while isStart
	/// holds.
	/// </summary>
	private Dictionary<Point, Data.Bubble> initBubbles = new Dictionary<Point, Data.Bubble>();
	private BubbleHandler wolfBubble;

	/// <summary>
	/// Parallel lists: bubbleTypes[k] is drawn with weight probability[k], and rangeMax is the sum
	/// of the weights.
	/// </summary>
	private List<int> bubbleTypes = new List<int>();
	private List<int> probability = new List<int>();

	public override PUMP_STATE State { get { return PUMP_STATE.BOSS; } }

	public override GamePump Next() {
		// A level with no conveyors has nothing to shift.
		if (conveyors.Count <= 0) {
			PC.endPump.ResetPump ();
			return PC.endPump;
		}

		// Tweens from the previous pass are still running, so keep waiting.
		if (moveCount > 0) {
			return this;
		}

		if (PC.WolfLife == 0) {
			PlayAnimatorForWolfHat ("idle");
			PC.endPump.ResetPump ();
			return PC.endPump;
		}

		// The previous pass's moves have all completed, so the turn ends without shifting again.
		if (moved) {
			moved = false;
			isStart = false;
			PlayAnimatorForWolfHat ("idle");
			PC.endPump.ResetPump ();
			return PC.endPump;
		}
		
		List<Point> starts = new List<Point> (conveyors.Keys);
		List<Point> paths;
		Point path;
		Point start;
		Point current;
		BubbleHandler bubble;
		BubbleHandler movingBubble;
		List<Vector3> move = new List<Vector3>();
		Vector3 boardPos = PC.grid.transform.position;

		while (starts.Count > 0) {
			start = starts [0];
			starts.Remove (start);
			paths = conveyors [start];

			// count leaves out the entry cell holding the hat, so only belt cells are filled. For
			// each empty cell the nearest upstream bubble slides into it. Example with paths [E,
			// A, B, S] and a bubble only at A: i=0 moves A into E; i=1 finds B empty at j=count-1,
			// creates a bubble at B and moves it to A; i=2 finds B vacated and brings a new bubble
			// from the hat at S.
			for (int i = 0, count = paths.Count - 1; i < count; i++) {
				path = paths [i];
				bubble = PC.grid.Get (path);
				
				if (bubble != null) {
					continue;
				}

				move.Clear ();
				// Positions are inserted at the front, so the finished list runs from the farthest
				// upstream cell down to the target, the order the tween follows.
				move.Insert(0, boardPos + Coordinate.PuzzleToWorld (path));

				for (int j = i + 1; j < count; j++) {
					current = paths [j];
					movingBubble = PC.grid.Get (current);
					move.Insert(0, boardPos + Coordinate.PuzzleToWorld(current));

					// When the last belt cell is reached with nothing found, a bubble is created
					// there so the gap is still filled; it takes the target cell's pending initial
					// bubble if there is one.
					if (j == count - 1 && movingBubble == null) {
						Data.Bubble randomBubble = GetRandomBubble (path.x, path.y);
						randomBubble.x = current.x;
						randomBubble.y = current.y;
						PC.grid.Create (randomBubble, PC.currentLevel.boardCondition.color);
						movingBubble = PC.grid.Get (current);
					}

					if (movingBubble != null) {
						Data.Bubble info = movingBubble.bubbleInfo;
						info.x = path.x;
						info.y = path.y;
						// The bubble is recreated at the target in the grid but shown at its old
						// cell; the old cell and object are then released, and the tween carries
						// it along the path.
						PC.grid.Create (info, PC.currentLevel.boardCondition.color);
						bubble = PC.grid.Get (path);

						//for animation bug;
						if (HOTween.IsTweening (bubble.transform)) {
							HOTween.Complete (bubble.transform);
						}

						bubble.transform.position = boardPos + Coordinate.PuzzleToWorld (current);
						PC.grid.Destroy (current);
						BMPool.Abandon (movingBubble.gameObject);

						// Only the first upstream bubble found moves into this gap; the count
						// drops again when its tween completes.
						moveCount++;
						MoveBubble (bubble, move, _bubble => {
							moveCount--;
						});
						break;
					}
				}

				// last4_04 size fix
				if (i == count - 1) {
					// The last belt cell is empty, so a new bubble starts at the entry cell and
					// travels one step from the hat into it.
					current = paths [paths.Count - 1];
					move.Insert (0, boardPos + Coordinate.PuzzleToWorld (current));

					Data.Bubble randomBubble = GetRandomBubble (path.x, path.y);
					randomBubble.x = path.x;
					randomBubble.y = path.y;
					PC.grid.Create (randomBubble, PC.currentLevel.boardCondition.color);
					bubble = PC.grid.Get (path);

					//for animation bug;
					if (HOTween.IsTweening (bubble.transform)) {
						HOTween.Complete (bubble.transform);
					}

					bubble.transform.position = boardPos + Coordinate.PuzzleToWorld (current);
					
					moveCount++;
					// The new bubble starts small and grows to board bubble size over the same
					// second that its move takes.
					bubble.transform.localScale = new Vector3 (0.3f, 0.3f, 1f);
					HOTween.To (bubble.transform, 1f, "localScale", Vector3.one * Coordinate.sizeX);
					MoveBubble (bubble, move, _bubble => {
						moveCount--;
					});
				}
			}
		}

		// ShowBlocker acts only on the first pass.
		ShowBlocker ();

		// When something moved, the shoot effects and hat animation play, and this pump stays
		// active until the tweens finish.
		if (moveCount > 0) {
			BMSoundHelper.Play ("79_boss_bubble");

			moved = true;
			wolfBubble.WolfShoot ();
			PlayBossShoot ();
			PlayAnimatorForWolfHat ("play");
			return this;
		}

		// Nothing moved, so the turn ends at once.
		isStart = false;
		PlayAnimatorForWolfHat ("idle");
		PC.endPump.ResetPump ();
		return PC.endPump;
	}

	/// <summary>
	/// Creates each initial bubble not already handed out through a conveyor, so those cells are
	/// filled on the first pass as well.
	/// </summary>
	private void ShowBlocker() {
		if (!isStart) {
			return;
		}

		Data.Bubble initBubble = new Data.Bubble();
		List<Point> keyPoints = new List<Point> (initBubbles.Keys);
		BubbleHandler bubbleHandler;
		Point key;

		for (int i = 0, count = keyPoints.Count; i < count; i++) {
			key = keyPoints [i];
			initBubble = initBubbles [key];
			PC.grid.Create (initBubble, PC.currentLevel.boardCondition.color);

			bubbleHandler = PC.grid.Get (key);
			bubbleHandler.AppearBubble ();
		}
	}

	/// <summary>
	/// For each entry cell, launches a pooled shot from beside the wolf toward the hat along a
	/// four-point path over 0.5 seconds.
	/// </summary>
	private void PlayBossShoot() {
		List<Point> starts = new List<Point> (startPoints.Keys);
		BubbleHandler handler;

		for (int i = 0, count = starts.Count; i < count; i++) {
			handler = PC.grid.Get (starts [i]);

			BossShootHandler shootHandler = BMPool.GetItem<BossShootHandler> ("BossShoot", wolfBubble.transform);
			shootHandler.transform.localScale = Vector3.one;
			shootHandler.Play (1f);

			Vector3[] v3s = new Vector3[4];
			v3s [3] = handler.transform.position;
			// Entries in column 5 or lower are fired from the wolf's left side; all others from
			// its right.
			if (starts [i].x <= 5) {
				v3s [0] = wolfBubble.transform.position + new Vector3 (-0.8f, 0f, 0f);
				v3s [1] = wolfBubble.transform.position + new Vector3 (-1.3f, 1.5f, 0f);
			} else {
				v3s [0] = wolfBubble.transform.position + new Vector3 (0.8f, 0f, 0f);
				v3s [1] = wolfBubble.transform.position + new Vector3 (1.3f, 1.5f, 0f);
			}
			shootHandler.transform.position = v3s [0];

			// The third point lies horizontally halfway between the rise point and the hat, at the
			// rise point's height, so the shot runs level before heading to the hat.
			v3s [2] = (v3s [1] + v3s [3]) * 0.5f;
			v3s [2] = new Vector3 (v3s [2].x, v3s [1].y, v3s [1].z);

			var parms = new TweenParms().Prop ("position", new Holoville.HOTween.Plugins.PlugVector3Path(v3s, PathType.Linear)).Ease(EaseType.EaseOutQuad);
			HOTween.To (shootHandler.transform, 0.5f, parms);
		}
	}

	private void PlayAnimatorForWolfHat(string animationName) {
		List<Point> starts = new List<Point> (startPoints.Keys);
		BubbleHandler handler;

		for (int i = 0, count = starts.Count; i < count; i++) {
			handler = PC.grid.Get (starts [i]);
			handler.PlayAnimator (animationName);
		}
	}

	/// <summary>
	/// On the first pass a cell's initial level bubble is handed out once and then removed;
	/// otherwise a type is drawn by weight. Callers set x and y themselves.
	/// </summary>
	private Data.Bubble GetRandomBubble(int x, int y) {
		Data.Bubble randomBubble = new Data.Bubble ();
		Point key = new Point (x, y);

		if (isStart && initBubbles.ContainsKey (key)) {
			randomBubble.x = initBubbles [key].x;
			randomBubble.y = initBubbles [key].y;
			randomBubble.t = initBubbles [key].t;
			randomBubble.c = initBubbles [key].c;
			initBubbles.Remove (key);
		} else {
			int num = 0;
			// Cumulative weights pick the type. Example: types [3,5,7] with weights [50,30,20]
			// give rangeMax 100; rand 65 is not below 50 but is below 80, so index 1 gives type 5.
			// If no bucket matches, index 0 is used.
			int rand = BMCommon.BMTool.Rand (0, rangeMax);
			int bubbleIndex = 0;
			for (int j = 0; j < probability.Count; j++) {
				num += probability [j];

				if (rand < num) {
					bubbleIndex = j;
					break;
				}
			}

			randomBubble.t = bubbleTypes [bubbleIndex];
			randomBubble.c = 99;
		}

		return randomBubble;
	}

	/// <summary>
	/// Must run before Next: it clears the per-turn flags and rebuilds the weights, conveyor paths,
	/// hats and initial bubbles from the current level.
	/// </summary>
	public override void ResetPump() {
		moveCount = 0;
		moved = false;
		isStart = true;
		SetBubbleProbability ();
		UpdateConveyors ();

		// The wolf is looked up only on kill-the-wolf levels, yet Next uses it whenever a pass
		// moves bubbles.
		if (PC.currentLevel.clearCondition.isKillWolf) {
			wolfBubble = PC.grid.GetBubbles ((int)BubbleType.Wolf) [0];
		}
	}

	private void SetBubbleProbability() {
		// A null array leaves the previous lists and rangeMax unchanged.
		if (PC.currentLevel.boardCondition.bossMapBubbleProbability == null) {
			return;
		}

		bubbleTypes.Clear ();
		probability.Clear ();
		rangeMax = 0;

		// The array holds pairs of type then weight; for example [3,50,5,30] becomes types [3,5]
		// and weights [50,30].
		int[] prob = PC.currentLevel.boardCondition.bossMapBubbleProbability;
		for (int i = 0, count = prob.Length; i < count; i+= 2) {
			bubbleTypes.Add (prob [i]);
			probability.Add (prob [i + 1]);
		}

		for (int i = 0, count = probability.Count; i < count; i++) {
			rangeMax += probability [i];
		}
	}

	/// <summary>
	/// Links each conveyor cell to its upstream neighbour through inX/inY. A cell whose in-link is
	/// (-1,-1) is an entry, and one whose out-link is (-1,-1) is an end.
	/// </summary>
	private void UpdateConveyors() {
		dicConveyors.Clear ();
		conveyors.Clear ();
		startPoints.Clear ();
		
		if(PC.currentLevel.conveyors == null) {
			return;
		}
		
		Data.Conveyor[] levelConveyors = PC.currentLevel.conveyors;
		Point p = new Point ();
		
		for (int i = 0, count = levelConveyors.Length; i < count; i++) {
			p.x = levelConveyors [i].x;
			p.y = levelConveyors [i].y;
			
			// Only the first record for a cell counts; later duplicates are ignored.
			if (dicConveyors.ContainsKey (p)) {
				continue;
			}
			
			dicConveyors.Add (p, levelConveyors [i]);
			
			if (levelConveyors [i].inX == -1 && levelConveyors [i].inY == -1) {
				startPoints.Add (p, levelConveyors [i]);
			}
			
			if (levelConveyors [i].outX == -1 && levelConveyors [i].outY == -1) {
				List<Point> path = new List<Point> ();
				path.Add (p);
				this.conveyors.Add (p, path);
			}
		}
		
		Data.Conveyor conveyor;
		Point current;
		List<Point> endPoints = new List<Point>(this.conveyors.Keys);
		
		for(int i = 0, count = endPoints.Count; i < count; i++) {
			List<Point> path = this.conveyors[endPoints[i]];
			p = path[0];
			conveyor = dicConveyors[p];
			p.x = conveyor.inX;
			p.y = conveyor.inY;
			
			// Walks upstream from each end, appending cells until an in-link of -1, so the entry
			// cell ends up last. Point is a value type, so reusing p does not change stored
			// entries.
			for(current = p; current.x > -1 && current.y > -1; current = p) {
				path.Add(current);
				conveyor = dicConveyors[current];
				p.x = conveyor.inX;
				p.y = conveyor.inY;
			}
		}

		// Hats and initial bubbles depend on the entry points collected above.
		SetWolfHat ();
		SetInitBubbles ();
	}

	/// <summary>
	/// Removes whatever occupies each entry cell and puts a WolfHat bubble there.
	/// </summary>
	private void SetWolfHat() {
		List<Point> starts = new List<Point> (startPoints.Keys);
		for (int i = 0, count = starts.Count; i < count; i++) {
			BubbleHandler bubble = PC.grid.Get (starts [i]);

			if (bubble != null) { //Entryにバブルを置く
				BMPool.Abandon (bubble.gameObject);
				PC.grid.Destroy (new Point (bubble.bubbleInfo.x, bubble.bubbleInfo.y));
			}

			Data.Bubble wolfHat = new Data.Bubble ();
			wolfHat.x = starts [i].x;
			wolfHat.y = starts [i].y;
			wolfHat.t = (int)BubbleType.WolfHat;
			PC.grid.Create (wolfHat, PC.currentLevel.boardCondition.color);
		}
	}

	/// <summary>
	/// Records each non-wolf level bubble by cell; Dictionary.Add throws if two of them share a
	/// cell.
	/// </summary>
	private void SetInitBubbles() {
		initBubbles.Clear();

		Point key;
		for (int i = 0, count = PC.currentLevel.bubbles.Length; i < count; i++) {
			if (PC.IsWolf (PC.currentLevel.bubbles [i].t)) {
				continue;
			}

			key.x = PC.currentLevel.bubbles [i].x;
			key.y = PC.currentLevel.bubbles [i].y;
			initBubbles.Add (key, PC.currentLevel.bubbles [i]);
		}
	}

	/// <summary>
	/// Tweens the bubble through the given world positions along a linear path in one second, then
	/// passes the bubble to onComplete.
	/// </summary>
	private void MoveBubble (BubbleHandler bubble, List<Vector3> path, System.Action<BubbleHandler> onComplete) {
		var parms = new TweenParms().Prop ("position", new Holoville.HOTween.Plugins.PlugVector3Path(path.ToArray(), PathType.Linear)).OnComplete (() => {
			if (onComplete != null) {
				onComplete(bubble);	
			}
		});

		HOTween.To (bubble.transform, 1f, parms);
	}
}
