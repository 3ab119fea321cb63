using System;

/// <summary>Outcome of a scene's last build, kept in BuildSettings.</summary>
public enum BuildResult
{
}

/// <summary>Parts of a scene build; MarkRebuild resets the hash of each part given.</summary>
[Flags]
public enum BuildType
{
    CarAmbient = 1,
    StaticScene = 2,
    Player = 4,
}

/// <summary>An editor window the build log shows in.</summary>
public interface IWindow
{
    void Repaint();
    void Focus();
}
