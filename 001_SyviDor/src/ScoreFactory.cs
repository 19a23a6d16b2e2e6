/*
 * Turns the number of tiles changed in one move into a score, a multiplier and bonus moves, using
 * a table of tile-count thresholds.
 */
using System.Collections.Generic;
using System.Linq;

public class ScoreFactory
{
    private static Dictionary<ScoreComparision, MultiplierPair> _MultiplierTable 
        = new Dictionary<ScoreComparision, MultiplierPair> 
    {
            {x => x >= 20, new MultiplierPair() { multiplier = 2, extraMoves = 0} },
            {x => x >= 25, new MultiplierPair() { multiplier = 4, extraMoves = 0} },
            {x => x >= 30, new MultiplierPair() { multiplier = 8, extraMoves = 2} }
    };

    public static ScoreDetail For(int TilesTurned)
    {
        int multiplier = 1;
        int extraMoves = 0;

        foreach (KeyValuePair<ScoreComparision,MultiplierPair> entry in _MultiplierTable.Reverse())
        {
            if (entry.Key(TilesTurned))
            {
                multiplier = entry.Value.multiplier;
                extraMoves = entry.Value.extraMoves;
                break;
            }
        }


        // Adds 5 for each full group of five tiles, then applies the multiplier. For example, 27
        // tiles meets the 25 threshold, giving (270 + 25) × 4 = 1180 and no extra moves.
        return new ScoreDetail { Score = (TilesTurned * 10 + 5 * (TilesTurned / 5)) * multiplier , Multiplier = multiplier, ExtraMoves = extraMoves};
    }
}
