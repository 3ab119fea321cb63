using System;

/// <summary>
/// Holds back a behaviour's OnEnable work until its Start has run: ProcessEnable is false before
/// Start, and ProcessStart runs the enable handler once Start is reached.
/// </summary>
public class DelayedEnable
{
    bool started;

    public void ProcessStart(Action onEnable)
    {
        started = true;
        if (onEnable != null)
            onEnable();
    }

    public bool ProcessEnable()
    {
        return started;
    }
}
