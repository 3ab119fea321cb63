/// <summary>
/// End of a stage of the TV-network underground tournament. It is the underground win/lose screen
/// (both types are mapped to the same prefab, so one instance serves both look-ups).
/// </summary>
public class UndergroundTTVStageEndPopup : GSUndergroundWinScreen
{
}
