/// <summary>
/// Pooled combo label: the same pop, rise and fade as a bubble's score, with the combo text.
/// </summary>
public class BubbleComboScoreHandler : BubbleScoreHandler
{
}
