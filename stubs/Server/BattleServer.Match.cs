// Stand-in for the game's battle server, match part: a match request is answered with the role id at
// once and, after the matchmaking wait, puts the player in the first open room of the mode asked;
// cancel and leave take it out; the hero choices are relayed to the whole room.
using System;
using System.Threading.Tasks;

public partial class BattleServer
{
    public partial class Player
    {
        /// <summary>The body of this player's last choose-role message in its room, or null.</summary>
        public byte[] m_ChooseRole;
        /// <summary>Counts match requests, cancels and leaves, so a wait they overtook comes to nothing.</summary>
        public int m_nMatchTicket;
    }

    const int ROOM_SIZE = 4;
    const int MATCH_WAIT_MS = 3000;

    partial void InitMatch()
    {
        // Body: bool match (else cancel), byte mode.
        m_Handlers[(int)eGameMessage.CMSG_MATCH_ROOM] = (player, body) =>
        {
            DataBuffer data = new DataBuffer();
            data.Attach(body);
            bool match = data.ReadBool();
            int mode = data.ReadInt8();
            LeaveRoom(player);
            if (!match)
                return;
            int ticket = player.m_nMatchTicket;
            player.m_Conn.Send((int)eGameMessage.SMSG_MATCH_ROOM_OK, BitConverter.GetBytes(player.m_nRoleId));
            Task.Delay(MATCH_WAIT_MS).ContinueWith(t =>
            {
                lock (m_Lock)
                {
                    if (player.m_nMatchTicket == ticket)
                        JoinRoom(player, mode);
                }
            });
        };
        m_Handlers[(int)eGameMessage.CMSG_LEAVE_ROOM] = (player, body) => LeaveRoom(player);
        m_Handlers[(int)eGameMessage.CMSG_PLAYER_CHOOSE_ROLE] = (player, body) =>
        {
            if (player.m_Room == null)
                return;
            player.m_ChooseRole = body;
            SendRoom(player.m_Room, (int)eGameMessage.SMSG_PLAYER_CHOOSE_ROLE, body);
        };
    }

    partial void OnLeave(Player player)
    {
        LeaveRoom(player);
    }

    /// <summary>Puts the player in the first open room of the mode (or a new one): COMPLETE with the mode, then the choices made there.</summary>
    void JoinRoom(Player player, int mode)
    {
        Room room = m_Rooms.Find(r => r.m_nMode == mode && r.m_Players.Count < ROOM_SIZE);
        if (room == null)
        {
            room = new Room { m_nMode = mode };
            m_Rooms.Add(room);
        }
        room.m_Players.Add(player);
        player.m_Room = room;
        Console.WriteLine("[battle] role " + player.m_nRoleId + " joins a room of mode " + mode + " (" + room.m_Players.Count + " players)");
        player.m_Conn.Send((int)eGameMessage.SMSG_MATCH_ROOM_COMPLETE, BitConverter.GetBytes(mode));
        foreach (Player other in room.m_Players)
        {
            if (other.m_ChooseRole != null)
                player.m_Conn.Send((int)eGameMessage.SMSG_PLAYER_CHOOSE_ROLE, other.m_ChooseRole);
        }
    }

    /// <summary>Ends the player's matchmaking wait and takes it out of its room; the others drop its fish; an empty room closes.</summary>
    void LeaveRoom(Player player)
    {
        player.m_nMatchTicket++;
        Room room = player.m_Room;
        if (room == null)
            return;
        room.m_Players.Remove(player);
        player.m_Room = null;
        if (player.m_ChooseRole != null)
            SendRoom(room, (int)eGameMessage.SMSG_PLAYER_LEAVE, ProtobufHelper.Serialize(new EatGameMsg.MsgPlayerId { RoleID = player.m_nRoleId, Name = "" }));
        player.m_ChooseRole = null;
        if (room.m_Players.Count == 0)
            m_Rooms.Remove(room);
        Console.WriteLine("[battle] role " + player.m_nRoleId + " leaves its room");
    }
}
