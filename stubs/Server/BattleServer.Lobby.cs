// Stand-in for the game's battle server, lobby part: the battle-royale invite shown on the lobby.
using System;

public partial class BattleServer
{
    public partial class Player
    {
        /// <summary>Whether this player's lobby was last told to show the battle-royale tip.</summary>
        public bool m_bInvited;
        /// <summary>When it connected: a game that has just connected opens its lobby with the battle scene, a moment later.</summary>
        public DateTime m_Connected = DateTime.Now;
    }

    /// <summary>Seconds from a connection until its lobby takes the invite.</summary>
    const double LOBBY_UP = 2;

    /// <summary>
    /// At each step of the clock, SMSG_INVITE to each player in the lobby (in no room) whose tip is to
    /// change, an Int8: 1 shows the lobby's battle-royale tip while a battle-royale room waits for players
    /// with free places, 0 hides it once none does (the room started, filled or closed). A player in a
    /// room comes back to a lobby without the tip. Call it under m_Lock.
    /// </summary>
    void SendInvite()
    {
        bool show = m_Rooms.Exists(r => r.m_nMode == (int)eFightMode.ESCAPE && r.m_fTime < ESCAPE_WAIT && r.m_Players.Count < ROOM_SIZE);
        foreach (Player p in m_Players)
        {
            if (p.m_Room != null)
                p.m_bInvited = false;
            else if (p.m_bInvited != show && (DateTime.Now - p.m_Connected).TotalSeconds >= LOBBY_UP)
            {
                p.m_bInvited = show;
                p.m_Conn.Send((int)eGameMessage.SMSG_INVITE, new byte[] { (byte)(show ? 1 : 0) });
            }
        }
    }
}
