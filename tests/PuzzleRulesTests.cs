using System;
using UnityEngine;
using Xunit;

// The puzzle's rules as PuzzleCtrl and BubbleGrid join them: a level is loaded, shots are aimed
// and released through the touch area, and the board and score are read back.
public class PuzzleRulesTests
{
	// bubbles: {x, y, t, c}; shooters: the level's opening shooter colours.
	static PuzzleCtrl Boot(int[] shooters, params int[][] bubbles)
	{
		StandIn.Reset();
		Coordinate.sizeX = 1; Coordinate.sizeY = 0.866f;
		var level = new Data.Level { key = "T", levelNumber = 10,
			bubbles = Array.ConvertAll(bubbles, b => new Data.Bubble { x = b[0], y = b[1], t = b[2], c = b[3] }),
			clearCondition = new Data.ClearCondition { moveCount = 20, isAllBurst = true },
			boardCondition = new Data.BoardCondition { color = new[] { 0, 1, 2 }, startColor = shooters, starScore = new[] { 100, 200, 300 } } };
		DataContainer<Data.Root>.Data.currentLevel = level;
		var pc = new GameObject("PuzzleCtrl").AddComponent<PuzzleCtrl>();
		// The shooter sits 12 units below the top row.
		pc.currentPosition.transform.position = new Vector3(0, -12, 0);
		new GameObject("TouchArea") { tag = "_PlayTouchArea" }.AddComponent<BoxCollider>().size = new Vector3(100, 100, 100);
		pc.LoadLevel(level);
		StandIn.RunFrames(300);
		pc.GameStart();
		StandIn.RunFrames(60);
		return pc;
	}

	// Aims at a world point (the top row is y = 0, column x sits at x - 5), releases, and lets the turn end.
	static void Shoot(PuzzleCtrl pc, float x, float y)
	{
		Vector3 s = pc.viewCamera.WorldToScreenPoint(new Vector3(x, y, 0));
		StandIn.SetMouse(s.x, s.y, true);
		StandIn.RunFrames(10);
		StandIn.SetMouse(s.x, s.y, false);
		StandIn.RunFrames(360);
	}

	static string Board(PuzzleCtrl pc)
	{
		var list = pc.grid.GetRemainBubbles();
		list.Sort((a, b) => a.bubbleInfo.y != b.bubbleInfo.y ? a.bubbleInfo.y - b.bubbleInfo.y : a.bubbleInfo.x - b.bubbleInfo.x);
		return string.Join(" ", list.ConvertAll(b => b.bubbleInfo.x + "," + b.bubbleInfo.y + ":" + b.bubbleInfo.t + "/" + b.bubbleInfo.c));
	}

	[Fact]
	public void ThreeOfAColourPopTheUnlinkedDropAndTheScoreGivesStars()
	{
		var pc = Boot(new[] { 2, 0, 1, 1 }, new[] { 4, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, new[] { 4, 1, 0, 1 }, new[] { 9, 0, 0, 2 });

		Shoot(pc, 3, 0);	// two of colour 2 stay
		Assert.Equal("4,0:0/0 5,0:0/0 8,0:0/2 9,0:0/2 4,1:0/1", Board(pc));
		Assert.Equal((0, 0), (pc.scoreInfo.score, pc.scoreInfo.star));

		Shoot(pc, -2, 0);	// three of colour 0 pop, and 4,1 hung from them
		Assert.Equal("8,0:0/2 9,0:0/2", Board(pc));
		// 3 pops of 10, the first combo step (x1) on those 30, one drop of 50: past the first star at 100.
		Assert.Equal((110, 1), (pc.scoreInfo.score, pc.scoreInfo.star));
	}

	[Fact]
	public void PopComboAtItsCapScoresWithTheLastMultiplier()
	{
		var pc = Boot(new[] { 0, 1, 1 }, new[] { 4, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, new[] { 9, 0, 0, 2 });
		pc.scoreInfo.popCombo = 5;

		Shoot(pc, -2, 0);

		Assert.Equal(6, pc.scoreInfo.popCombo);
		Assert.Equal((30 + 30 * 30, 3), (pc.scoreInfo.score, pc.scoreInfo.star));
	}

	[Fact]
	public void IceStoneAndIronKeepTheirRules()
	{
		var pc = Boot(new[] { 0, 1, 2, 2 }, new[] { 4, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, new[] { 6, 0, 2, 0 }, new[] { 4, 1, 2, 1 },
			new[] { 4, 2, 0, 2 }, new[] { 2, 1, 1, 0 }, new[] { 2, 0, 10, 1 });

		// Colour 0 lands at 3,0: the ice of that colour turns plain, the loose ice 4,1 holds 4,2 up,
		// the stone next to the shot loses its hit, the iron stays.
		Shoot(pc, -2, 0);
		Assert.Equal("2,0:10/0 6,0:0/0 2,1:1/0 4,1:2/1 4,2:0/2", Board(pc));

		// Colour 1 lands next to the spent stone with no match: the stone breaks, its spike takes the
		// shot, and the iron, now unlinked, drops.
		Shoot(pc, -4, 0);
		Assert.Equal("6,0:0/0 4,1:2/1 4,2:0/2", Board(pc));
	}
}
