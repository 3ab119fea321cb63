/// <summary>What the account screen is opened for: a new account, tying the current one, or switching to another.</summary>
public enum GSChangeAccountScreenMode
{
    CreateNewAccount,
    TiedAccount,
    ChangeAccount,
}
