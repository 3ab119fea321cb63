/// <summary>Kind of a step in the loading screen's queue: load a scene, or connect to the game server.</summary>
public enum LoadItemType
{
    Scene,
    ServerConnect,
}
