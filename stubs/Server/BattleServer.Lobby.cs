// Stand-in for the game's battle server, lobby part: the battle-royale invite shown on the lobby.

public partial class BattleServer
{
    /// <summary>Whether the lobby was last told to show the battle-royale tip.</summary>
    bool m_bInviting;

    /// <summary>
    /// At each step of the clock, when the invite changes: SMSG_INVITE to every player in the lobby (in
    /// no room), an Int8: 1 shows the lobby's battle-royale tip once a battle-royale room waits for
    /// players with free places, 0 hides it once none does (the room started, filled or closed). Call it
    /// under m_Lock.
    /// </summary>
    void SendInvite()
    {
        bool show = m_Rooms.Exists(r => r.m_nMode == (int)eFightMode.ESCAPE && r.m_fTime < ESCAPE_WAIT && r.m_Players.Count < ROOM_SIZE);
        if (show == m_bInviting)
            return;
        m_bInviting = show;
        foreach (Player p in m_Players)
        {
            if (p.m_Room == null)
                p.m_Conn.Send((int)eGameMessage.SMSG_INVITE, new byte[] { (byte)(show ? 1 : 0) });
        }
    }
}
