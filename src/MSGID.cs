/// <summary>
/// The battle server's reply to eGameMessage.CMSG_PING: the same id, with the sent MsgPing echoed.
/// </summary>
public enum MSGID
{
    ID_MS_PING = 177,
}
