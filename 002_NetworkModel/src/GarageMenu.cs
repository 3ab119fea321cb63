/// <summary>The garage's main menu screen (prefab "GarageScreen"), the root the other garage screens pop back to.</summary>
public class GarageMenu : IScreen
{
    /// <summary>Opens the customization screens (the tutorial points at it).</summary>
    public UIButton customButton;
}
