/// <summary>
/// When a screen is swapped for its alternative prefab: a device layout, a platform build or a
/// special event. EventMode (the default) means "whenever the current level's mode matches".
/// </summary>
public enum AlternativeEvent
{
    EventMode,
    iPhoneX,
    iPhoneX_split,
    iPhoneX_championship,
    Championship,
    SplitTv,
    SplitTablet,
    TvGarage,
    TabletGarage,
    Tricolor,
    NorviDex,
}
