/// <summary>
/// Item message ids on the battle server. SIUseItem goes out inside a SEND_TO_ALL_PLAYER envelope
/// and comes back to every player under the same id.
/// </summary>
public enum NetCmd
{
    SICreateItems = 201,
    COEatItem = 202,
    SIEatItem = 203,
    SIDestroyItem = 204,
    SIUseItem = 205,
}
