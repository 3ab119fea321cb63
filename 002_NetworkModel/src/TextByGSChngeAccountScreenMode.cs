/// <summary>
/// Pairs a display text with a GSChangeAccountScreenMode, serializable so both can be set in the
/// inspector.
/// </summary>
[System.Serializable]
public class TextByGSChngeAccountScreenMode {
    public string Text;
    public GSChangeAccountScreenMode Mode;
}
