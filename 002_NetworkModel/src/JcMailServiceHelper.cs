/// <summary>
/// The player's in-game mail, asked for again each time the garage opens. The mail service has no
/// client in this code base (only its socket-error mapping), so Refresh has nothing to fetch.
/// </summary>
public static class JcMailServiceHelper
{
    public static void Refresh()
    {
    }
}
