// Stand-in for the game's battle server, lobby part: the battle-royale invite shown on the lobby.

public partial class BattleServer
{
    /// <summary>
    /// SMSG_INVITE to every player in the lobby (in no room) but the one given: an Int8, 1 shows the
    /// lobby's battle-royale tip, 0 hides it. Call it under m_Lock.
    /// </summary>
    public void SendInvite(Player except, bool show)
    {
        foreach (Player p in m_Players)
        {
            if (p != except && p.m_Room == null)
                p.m_Conn.Send((int)eGameMessage.SMSG_INVITE, new byte[] { (byte)(show ? 1 : 0) });
        }
    }
}
