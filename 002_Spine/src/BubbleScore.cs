/*
 * Holds two static tables, matchScore and dropScore, that give an integer score for each
 * BubbleType. Both list the same 40 types, so a type missing from them has no entry, and reading
 * it through the indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class BubbleScore  
{
    /// <summary>
    /// The collection initializer calls Add, so listing a type twice would throw ArgumentException
    /// when the class is first used. Basic bubbles get 10 here and 50 in dropScore. WolfNeighbor is
    /// the only type worth more here (10) than there (0), and MessengerBird and WolfHat get 0 in
    /// both.
    /// </summary>
    public static Dictionary<BubbleType, int> matchScore = new Dictionary<BubbleType, int>()
    {
        //기본
        {BubbleType.Normal       ,10},
        {BubbleType.Metal        ,10},
        {BubbleType.Ice          ,10},
        {BubbleType.Spike        ,10},
        {BubbleType.Morph        ,10},

        //아이템
        {BubbleType.BubbleBurster,20},
        {BubbleType.CarrotMissile,30},
        {BubbleType.Paperplane   ,30},
        {BubbleType.Fairy        ,30},

        {BubbleType.BubbleBeam   ,20},

        {BubbleType.LineBurster  ,30},
        {BubbleType.TwinkleBomb  ,30},
        
        {BubbleType.Rainbow,10},

        {BubbleType.Bird,300},
        {BubbleType.Wolf,1000},
        {BubbleType.WolfNeighbor, 10},
        {BubbleType.Carrot,300},
        {BubbleType.Stone,30},
        

        {BubbleType.SpikeEnable,50},
        {BubbleType.SpikeDisable,50},

        {BubbleType.GhostEnable,50},
        {BubbleType.GhostDisable,50},

        {BubbleType.Event,10},
        {BubbleType.Plus1, 10},
        {BubbleType.Plus2, 10},
        {BubbleType.Minus1, 10},
        {BubbleType.Minus2,10},
        {BubbleType.Duo, 10},
        {BubbleType.Paint, 10},

        {BubbleType.MessengerBird, 0},

        {BubbleType.Spark, 30},

        {BubbleType.Arrow0, 50},
        {BubbleType.Arrow45, 50},
        {BubbleType.Arrow135, 50},
        {BubbleType.Arrow180, 50},
        {BubbleType.WolfHat, 0},

        {BubbleType.Magic, 30},
        {BubbleType.White, 10},
        {BubbleType.TripleSpark, 30},
        {BubbleType.WaterStream, 50},
    };

    /// <summary>
    /// Many values are raised from matchScore: Spark, Magic and TripleSpark go from 30 to 60, the
    /// arrows and WaterStream from 50 to 100, Event from 10 to 20 and White from 10 to 50. Item
    /// bubbles such as BubbleBurster keep the same value in both tables.
    /// </summary>
    public static Dictionary<BubbleType, int> dropScore = new Dictionary<BubbleType, int>()
    {
        //기본
        {BubbleType.Normal       ,50},
        {BubbleType.Metal        ,50},
        {BubbleType.Ice          ,50},
        {BubbleType.Spike        ,50},
        {BubbleType.Morph        ,50},

        //아이템
        {BubbleType.BubbleBurster,20},
        {BubbleType.CarrotMissile,30},
        {BubbleType.Paperplane   ,30},
        {BubbleType.Fairy        ,30},

        {BubbleType.BubbleBeam   ,20},

        {BubbleType.LineBurster  ,30},
        {BubbleType.TwinkleBomb  ,30},
        
        {BubbleType.Rainbow,10},

        {BubbleType.Bird,300},
        {BubbleType.Wolf,1000},
        {BubbleType.WolfNeighbor, 0},
        {BubbleType.Carrot,300},
        {BubbleType.Stone,30},
        

        {BubbleType.SpikeEnable,50},
        {BubbleType.SpikeDisable,50},

        {BubbleType.GhostEnable,50},
        {BubbleType.GhostDisable,50},

        {BubbleType.Event, 20},
        {BubbleType.Plus1, 50},
        {BubbleType.Plus2, 50},
        {BubbleType.Minus1, 50},
        {BubbleType.Minus2,50},
        {BubbleType.Duo, 50},
        {BubbleType.Paint, 50},
        
        {BubbleType.MessengerBird, 0},
        {BubbleType.Spark, 60},

        {BubbleType.Arrow0, 100},
        {BubbleType.Arrow45, 100},
        {BubbleType.Arrow135, 100},
        {BubbleType.Arrow180, 100},
        {BubbleType.WolfHat, 0},

        {BubbleType.Magic, 60},
        {BubbleType.White, 50},
        {BubbleType.TripleSpark, 60},
        {BubbleType.WaterStream, 100},
    };


 
}
