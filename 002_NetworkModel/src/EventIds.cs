/// <summary>
/// Input events the HUD buttons, swipes and keys send to an EventsListener (EventsProxy).
/// </summary>
public enum EventIds
{
    GAS = 0,
    GEAR,
    NITRO,
    SHOOT,
    LEFT,
    RIGHT,
    LAUNCH,
    TURBO,
    GEAR_DOWN,
    HAND_BRAKE,
    DRIFT,
    SWIPE_REARRANGE,
    PROGRAMMED_REARRANGE,
    PSEUDO_GAS,
}
