/*
 * Round-trips game data through the DataBuilder model and checks its encoding rules on hand-made
 * bytes. In those bytes each tag is the field number shifted left by three, with the wire type in
 * the low bits.
 */
using System;
using System.IO;
using Xunit;

public class DataBuilderTests
{
	/// <summary>
	/// One model serves all cases; Write and Read wrap it around memory streams.
	/// </summary>
	static readonly DataBuilder model = new DataBuilder();

	static byte[] Write(object o) { var s = new MemoryStream(); model.Serialize(s, o); return s.ToArray(); }
	static T Read<T>(byte[] b) { return (T)model.Deserialize(new MemoryStream(b), null, typeof(T)); }

	[Fact]
	public void RootRoundTripsThroughTheModel()
	{
		// Negative coordinates such as -1 and nested condition objects check that signed values
		// and sub-messages come through.
		var level = new Data.Level { num = 3, key = "L3",
			bubbles = new[] { new Data.Bubble { x = 1, y = 2, t = 5, c = 4 } },
			conveyors = new[] { new Data.Conveyor { x = 2, y = 3, inX = -1, inY = 4, outX = 5, outY = -1, group = 1 } },
			clearCondition = new Data.ClearCondition { moveCount = 25, isKillWolf = true, wolfLife = 3 },
			boardCondition = new Data.BoardCondition { color = new[] { 1, 2, 3 }, starScore = new[] { 100, 200, 300 } } };
		var root = new Data.Root { packages = new[] { new Data.Package { name = "P", unLockStarCount = 9, rewardCoin = 50, isLive = true, levels = new[] { level } } },
			userdata = new Data.UserData { key = "user" }, options = new Data.Options { key = "opt" } };

		var back = Read<Data.Root>(Write(root));

		var p = back.packages[0];
		Assert.Equal(("P", 9, 50, true), (p.name, p.unLockStarCount, p.rewardCoin, p.isLive));
		var l = p.levels[0];
		Assert.Equal((3, "L3"), (l.num, l.key));
		Assert.Equal((1, 2, 5, 4), (l.bubbles[0].x, l.bubbles[0].y, l.bubbles[0].t, l.bubbles[0].c));
		Assert.Equal((-1, 4, 5, -1, 1), (l.conveyors[0].inX, l.conveyors[0].inY, l.conveyors[0].outX, l.conveyors[0].outY, l.conveyors[0].group));
		Assert.Equal((25, true, 3), (l.clearCondition.moveCount, l.clearCondition.isKillWolf, l.clearCondition.wolfLife));
		Assert.Equal(new[] { 1, 2, 3 }, l.boardCondition.color);
		Assert.Equal(("user", "opt"), (back.userdata.key, back.options.key));
	}

	[Fact]
	public void WireRulesHoldAsCommented()
	{
		// zero and false are not written; -1 survives
		Assert.Empty(Write(new Data.Bubble { x = 0 }));
		Assert.Empty(Write(new Data.ClearCondition { isAllBurst = false }));
		Assert.Equal(-1, Read<Data.Bubble>(Write(new Data.Bubble { x = -1 })).x);
		// an empty array writes nothing and reads back as null
		Assert.Null(Read<Data.BoardCondition>(Write(new Data.BoardCondition { color = new int[0] })).color);
		// an unknown field (9, varint 7) is skipped; a packed repeated int (field 1, bytes 1 2 3) still loads
		Assert.Equal(6, Read<Data.Bubble>(new byte[] { 9 << 3, 7, 1 << 3, 6 }).x);
		// Tag 1 << 3 | 2 marks a length-delimited field of 3 bytes, read as the three packed ints
		// 1, 2 and 3.
		Assert.Equal(new[] { 1, 2, 3 }, Read<Data.BoardCondition>(new byte[] { 1 << 3 | 2, 3, 1, 2, 3 }).color);
		// an instance of a subclass throws
		Assert.ThrowsAny<Exception>(() => Write(new Data.Root { packages = new Data.Package[] { new SubPackage() } }));
	}

	class SubPackage : Data.Package { }
}
