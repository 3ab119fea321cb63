/// <summary>
/// Receives the swipes Swipe tracks, one call per touch move until the listener takes the swipe.
/// </summary>
public interface SwipeListener
{
    /// <summary>True when the listener has used the swipe; it is then not asked about it again.</summary>
    bool SwipeUpdate(SwipeInfo swipe);

    /// <summary>The swipe ended without this listener having used it.</summary>
    void SwipeEnd(SwipeInfo swipe);
}
