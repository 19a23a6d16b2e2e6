/// <summary>
/// Plain data holders: one move's scoring result, and one row of the multiplier table.
/// </summary>
public class ScoreDetail {
    public int Score { get; set; }
    public int Multiplier { get; set; }
    public int ExtraMoves { get; set; }
}

public class MultiplierPair {
    public int multiplier { get; set; }

    public int extraMoves { get; set; }
}
