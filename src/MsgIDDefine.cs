/// <summary>
/// Main-server message ids.
/// </summary>
public enum MsgIDDefine
{
    // A barrage line for the lobby.
    SC_RandMsg = 170,
}
