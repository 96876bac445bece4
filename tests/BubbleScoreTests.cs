/*
 * Checks that the match and drop score tables name the same bubble types, and pins sample pairs
 * such as 10 for matching and 50 for dropping a normal bubble.
 */
using System.Linq;
using Xunit;

public class BubbleScoreTests
{
	[Fact]
	public void MatchAndDropTablesScoreTheSameTypes()
	{
		Assert.Equal(BubbleScore.matchScore.Keys.OrderBy(t => t), BubbleScore.dropScore.Keys.OrderBy(t => t));
		Assert.Equal((10, 50), (BubbleScore.matchScore[BubbleType.Normal], BubbleScore.dropScore[BubbleType.Normal]));
		Assert.Equal((1000, 1000), (BubbleScore.matchScore[BubbleType.Wolf], BubbleScore.dropScore[BubbleType.Wolf]));
		Assert.Equal((10, 0), (BubbleScore.matchScore[BubbleType.WolfNeighbor], BubbleScore.dropScore[BubbleType.WolfNeighbor]));
		Assert.Equal((50, 100), (BubbleScore.matchScore[BubbleType.Arrow0], BubbleScore.dropScore[BubbleType.Arrow0]));
	}
}
