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
		return Boot(null, shooters, bubbles);
	}

	// setup edits the level (its clear condition) and the puzzle (its costume) before the level loads.
	static PuzzleCtrl Boot(Action<Data.Level, PuzzleCtrl> setup, int[] shooters, params int[][] bubbles)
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
		if(setup != null)
			setup(level, pc);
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
	public void ABubbleLeftOnTheGridsLastLineDropsAfterAShot()
	{
		var pc = Boot(new[] { 0, 1 }, new[] { 4, 0, 0, 0 }, new[] { 9, 0, 0, 2 }, new[] { 5, 99, 0, 1 });
		Shoot(pc, -2, 0);
		Assert.DoesNotContain("5,99", Board(pc));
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

	// Boots a level with the given goal (wolf levels get one belt, entry 9,0 to exit 9,1), fires one shot and counts
	// the clear reports once the bonus time has run.
	static PuzzleCtrl PlayGoal(Data.ClearCondition goal, float x, float y, out int cleared, params int[][] bubbles)
	{
		int count = 0;
		goal.moveCount = 20;
		var pc = Boot((l, p) => { l.clearCondition = goal; p.onPuzzleClear += s => count++;
			l.boardCondition.bossMapBubbleProbability = new[] { 0, 1 };
			if(goal.isKillWolf)
				l.conveyors = new[] { new Data.Conveyor { x = 9, y = 0, inX = -1, inY = -1, outX = 9, outY = 1 }, new Data.Conveyor { x = 9, y = 1, inX = 9, inY = 0, outX = -1, outY = -1 } };
		}, new[] { 0, 1 }, bubbles);
		Shoot(pc, x, y);
		StandIn.RunFrames(600);
		cleared = count;
		return pc;
	}

	[Fact]
	public void EachGoalClearsOnItsOwnTarget()
	{
		// The only bird hangs from the popped pair.
		PlayGoal(new Data.ClearCondition { isBirdRescue = true }, -2, 0, out int cleared, new[] { 4, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, new[] { 4, 1, 1000, 0 }, new[] { 9, 0, 0, 2 });
		Assert.Equal(1, cleared);

		// One of two carrots drops with the pair, and one is the goal.
		PlayGoal(new Data.ClearCondition { isGetCarrot = true, carrotTotalCount = 2, getCarrotCount = 1 }, -2, 0, out cleared,
			new[] { 4, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, new[] { 4, 1, 1200, 0 }, new[] { 8, 0, 0, 2 }, new[] { 9, 0, 1200, 2 });
		Assert.Equal(1, cleared);

		// The dove waits under a full top row at 4,1; the pair of colour 0 pops and it flies through to row 0.
		var pc = PlayGoal(new Data.ClearCondition { isLeadTheDove = true }, -0.5f, -0.866f, out cleared, new[] { 0, 0, 0, 1 }, new[] { 1, 0, 0, 2 },
			new[] { 2, 0, 0, 1 }, new[] { 3, 0, 0, 2 }, new[] { 4, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, new[] { 6, 0, 0, 1 }, new[] { 7, 0, 0, 2 },
			new[] { 8, 0, 0, 1 }, new[] { 9, 0, 0, 2 }, new[] { 10, 0, 0, 1 });
		Assert.Equal((4, 0, 1), (pc.grid.GetDovePoint().x, pc.grid.GetDovePoint().y, cleared));

		// The shot lands at 1,0 beside a triple spark (three sparks, three lives) and matches a firecracker pointing
		// right at the wolf (two lives).
		pc = PlayGoal(new Data.ClearCondition { isKillWolf = true, wolfLife = 5 }, -4, 0, out cleared,
			new[] { 5, 0, 1100, 0 }, new[] { 0, 0, 23, 0 }, new[] { 2, 0, 0, 0 }, new[] { 3, 0, (int)BubbleType.Arrow180, 0 }, new[] { 9, 1, 0, 2 });
		Assert.Equal((0, 1), (pc.WolfLife, cleared));
	}

	// One board; the shot (of colour 2, the colours left decide) lands at 3,1 beside 2,1, which holds a special
	// bubble, or a plain one when an item booster is loaded instead.
	[Theory]
	[InlineData(5, 0, "1,0:0/1 2,0:0/2 5,0:0/1")]	// line burster: its row two each side and the two above
	[InlineData(19, 0, "1,0:0/1 2,0:0/2 5,0:0/1 1,1:0/1")]	// twinkle bomb: the ring round its cell
	[InlineData(8, 0, "1,0:0/1 1,1:0/1")]	// rainbow: every colour group beside it
	[InlineData(0, 22, "1,0:0/1 4,0:0/2 5,0:0/1 4,1:0/1")]	// magic, touched: the ring round it
	[InlineData(0, 24, "1,0:0/1 2,0:0/2 3,0:0/1 4,0:0/2 5,0:0/1")]	// water stream, touched: its row
	[InlineData(0, 62, "1,0:0/1 3,0:0/2 5,0:0/1 1,1:0/2 4,1:0/1")]	// paint, matched: its plain neighbours change colour
	public void BoostersAndSpecialBubblesClearTheirAreas(int item, int special, string left)
	{
		var pc = Boot(new[] { 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 2, 0, 0, 2 }, new[] { 3, 0, 0, 1 }, new[] { 4, 0, 0, 2 }, new[] { 5, 0, 0, 1 },
			new[] { 1, 1, 0, 1 }, new[] { 2, 1, special, 2 }, new[] { 4, 1, 0, 1 });
		if(item == 5)
			pc.BallLineBurster();
		else if(item == 19)
			pc.BallTwinkleBomb();
		else if(item == 8)
			pc.BallRainbow();
		StandIn.RunFrames(60);
		Assert.Equal(item, pc.shooter.bubbleInfo.t);

		Shoot(pc, -1.5f, -0.866f);
		Assert.Equal(left, Board(pc));
	}

	[Fact]
	public void AFullGaugeLoadsTheCostumesBooster()
	{
		var pc = Boot((l, p) => p.costumeIndex = 1, new[] { 0, 1 }, new[] { 4, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, new[] { 9, 0, 0, 2 });
		pc.scoreInfo.popCount = pc.comboCount - 3;

		Shoot(pc, -2, 0);	// three pops fill it

		Assert.Equal(((int)BubbleType.CarrotMissile, 0), (pc.shooter.bubbleInfo.t, pc.scoreInfo.popCount));
	}

	[Fact]
	public void PoppedPlusAndMinusBubblesChangeTheMoves()
	{
		int moves = 0;
		var pc = Boot((l, p) => p.onRemainCount += m => moves = m, new[] { 0, 1 }, new[] { 4, 0, 0, 0 }, new[] { 5, 0, 0, 0 },
			new[] { 4, 1, (int)BubbleType.Plus2, 0 }, new[] { 6, 0, (int)BubbleType.Minus1, 0 }, new[] { 9, 0, 0, 2 });

		Shoot(pc, -2, 0);

		Assert.Equal(20 - 1 + 2 - 1, moves);
	}

	[Fact]
	public void SpikeTakesAMissAndMorphGhostArrowAndSpikeChangeEachTurn()
	{
		var pc = Boot(new[] { 1, 0 }, new[] { 2, 0, 4, 0 }, new[] { 4, 0, 3, 0 }, new[] { 6, 0, 20, 0 }, new[] { 8, 0, 14, 0 }, new[] { 10, 0, 0, 2 });

		Shoot(pc, -2, 0);	// lands at 3,0, no match

		// The shot is gone; the new colour and arrow are drawn from the seeded random numbers.
		Assert.Equal("2,0:4/1 4,0:30/0 6,0:21/0 8,0:15/0 10,0:0/2", Board(pc));
	}

	[Fact]
	public void WhiteTakesTheColourOfTheMatchBesideItAndMatchesOnItsOwn()
	{
		var pc = Boot(new[] { 1, 0 }, new[] { 1, 0, 0, 1 }, new[] { 2, 0, 0, 1 }, new[] { 4, 0, 25, 0 }, new[] { 5, 0, 0, 1 }, new[] { 6, 0, 0, 1 }, new[] { 9, 0, 0, 2 });

		Shoot(pc, -2, 0);

		Assert.Equal("9,0:0/2", Board(pc));
	}
}
