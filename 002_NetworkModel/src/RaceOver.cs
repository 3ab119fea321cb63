/// <summary>
/// Last race stage: its object (the result screens under it) shows and its controllers report the race's end;
/// the race is told it finished. It lasts until the scene is left.
/// </summary>
public class RaceOver : StageBase
{
    protected override void InitStage()
    {
        base.InitStage();
        if (Race.Instance)
            Race.Instance.OnRaceFinish();
    }
}
