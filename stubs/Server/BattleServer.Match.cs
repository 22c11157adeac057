// Stand-in for the game's battle server, match part: rooms by mode (a newcomer joins the first open
// room of the mode asked), leaving them, and the hero choices relayed to the whole room.
using System;

public partial class BattleServer
{
    public partial class Player
    {
        /// <summary>The body of this player's last choose-role message in its room, or null.</summary>
        public byte[] m_ChooseRole;
    }

    const int ROOM_SIZE = 4;

    partial void InitMatch()
    {
        // Body: bool match (else cancel), byte mode. Answers OK with the role id, then COMPLETE with
        // the mode, then the choices already made in the room.
        m_Handlers[(int)eGameMessage.CMSG_MATCH_ROOM] = (player, body) =>
        {
            DataBuffer data = new DataBuffer();
            data.Attach(body);
            bool match = data.ReadBool();
            int mode = data.ReadInt8();
            LeaveRoom(player);
            if (!match)
                return;
            Room room = m_Rooms.Find(r => r.m_nMode == mode && r.m_Players.Count < ROOM_SIZE);
            if (room == null)
            {
                room = new Room { m_nMode = mode };
                m_Rooms.Add(room);
            }
            room.m_Players.Add(player);
            player.m_Room = room;
            Console.WriteLine("[battle] role " + player.m_nRoleId + " joins a room of mode " + mode + " (" + room.m_Players.Count + " players)");
            player.m_Conn.Send((int)eGameMessage.SMSG_MATCH_ROOM_OK, BitConverter.GetBytes(player.m_nRoleId));
            player.m_Conn.Send((int)eGameMessage.SMSG_MATCH_ROOM_COMPLETE, BitConverter.GetBytes(mode));
            foreach (Player other in room.m_Players)
            {
                if (other.m_ChooseRole != null)
                    player.m_Conn.Send((int)eGameMessage.SMSG_PLAYER_CHOOSE_ROLE, other.m_ChooseRole);
            }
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

    /// <summary>Takes the player out of its room; the others drop its fish; an empty room closes.</summary>
    void LeaveRoom(Player player)
    {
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
