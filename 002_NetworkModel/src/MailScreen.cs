/// <summary>Screen showing the player's mail (prefab "TRICOLOR_mail").</summary>
public class MailScreen : IScreen
{
}
