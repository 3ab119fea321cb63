/// <summary>The garage's main menu screen (prefab "GarageScreen"), the root the other garage screens pop back to.</summary>
public class GarageMenu : IScreen
{
}
