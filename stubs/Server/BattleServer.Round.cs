// Stand-in for the game's battle server, round part: the round's end in each mode (the result table,
// SMSG_ROUND_ENTER_RANK, then SMSG_GAME_OVER; each player's result goes on to the main server), the
// spectator's sight (CMSG_CHANGE_SIGHT), and in battle royale the start after the wait, the shrinking
// safe zone with its tips, the pollution hurt outside it, the remaining players and the end of each
// player that is eaten.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

public partial class BattleServer
{
    public partial class Player
    {
        /// <summary>Battle royale: in the round since m_fStartTime, out (eaten) since m_fOutTime, in seconds of the round.</summary>
        public bool m_bStarted;
        public bool m_bOut;
        public float m_fStartTime;
        public float m_fOutTime;
        /// <summary>The role id this player watches after its end.</summary>
        public int m_nSightId;
    }

    public partial class Room
    {
        /// <summary>Battle royale: the safe zone's radius around the scene's centre.</summary>
        public float m_fSafeRadius = SAFE_RADIUS[0];
    }

    /// <summary>
    /// Round lengths in seconds of the room's clock (Room.m_fTime): melee ends at MELEE_ROUND; battle
    /// royale waits ESCAPE_WAIT with mock players, then runs ESCAPE_ROUND at most.
    /// </summary>
    public const float MELEE_ROUND = 90f, ESCAPE_WAIT = 20f, ESCAPE_ROUND = 120f;
    /// <summary>The safe zone's radius at the start (the 100-wide scene's half diagonal) and after each stage.</summary>
    public static readonly float[] SAFE_RADIUS = { 70.7f, 30f, 10f, 5f };
    /// <summary>Stage k's tip comes ZONE_FIRST + (k - 1) * ZONE_EVERY seconds into the round; the zone shrinks ZONE_WARN later, over ZONE_SHRINK.</summary>
    public const float ZONE_FIRST = 5f, ZONE_EVERY = 30f, ZONE_WARN = 10f, ZONE_SHRINK = 10f;
    /// <summary>Hp lost each second outside the safe zone.</summary>
    public const int POLLUTION_DAMAGE = 10;

    /// <summary>The main server, told each player's result (set by ServerHost).</summary>
    public MainServer m_Main;

    partial void InitRound()
    {
        // The next fish of the room still in the round after the one watched: Int32 role id, Int8 1 (a player).
        // A room that has ended is no longer watched.
        m_Handlers[(int)eGameMessage.CMSG_CHANGE_SIGHT] = (player, body) =>
        {
            List<Player> others = m_Rooms.Contains(player.m_Room) ? player.m_Room.m_Players.FindAll(p => p != player && p.m_bStarted && !p.m_bOut) : null;
            if (others == null || others.Count == 0)
                return;
            Player next = others[(others.FindIndex(p => p.m_nRoleId == player.m_nSightId) + 1) % others.Count];
            player.m_nSightId = next.m_nRoleId;
            Console.WriteLine("[battle] role " + player.m_nRoleId + " watches role " + next.m_nRoleId);
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            w.Write(next.m_nRoleId);
            w.Write((byte)1);
            player.m_Conn.Send((int)eGameMessage.SMSG_CHANGE_SIGHT, s.ToArray());
        };
    }

    partial void TickRound(Room room)
    {
        if (room.m_nMode == (int)eFightMode.MELEE)
        {
            if (room.m_fTime >= MELEE_ROUND)
                EndRound(room, room.m_fTime);
            return;
        }
        float t = room.m_fTime - ESCAPE_WAIT;
        if (t < 0)
            return;
        // A player starts once its fish has chosen and reported its hp.
        foreach (Player p in room.m_Players)
        {
            if (!p.m_bStarted && p.m_ChooseRole != null && p.m_nHp > 0)
            {
                p.m_bStarted = true;
                p.m_fStartTime = t;
                p.m_Conn.Send(eBattleMsg.ESCAPE_MATCH_COMPLETE, null);
                p.m_Conn.Send((int)eGameMessage.SMSG_START_GAME, null);
            }
        }
        List<Player> alive = room.m_Players.FindAll(p => p.m_bStarted && !p.m_bOut);
        for (int k = 1; k < SAFE_RADIUS.Length; k++)
        {
            // Stage k's tip: Float seconds to the shrink, Int32 stage (the pollution config's id).
            float tip = ZONE_FIRST + (k - 1) * ZONE_EVERY;
            if (t - TICK < tip && tip <= t)
            {
                MemoryStream s = new MemoryStream();
                BinaryWriter w = new BinaryWriter(s);
                w.Write(ZONE_WARN);
                w.Write(k);
                SendRoom(room, (int)eGameMessage.SMSG_CHANGE_MAP_TIPS, s.ToArray());
            }
        }
        if (Math.Floor(t) != Math.Floor(t - TICK))
        {
            float radius = SafeRadius(t);
            if (radius != room.m_fSafeRadius)
            {
                // Float centre x, Float centre y, Float radius, Float seconds to get there, Int32 state.
                room.m_fSafeRadius = radius;
                Console.WriteLine("[battle] safe zone radius " + radius.ToString("0.0"));
                MemoryStream s = new MemoryStream();
                BinaryWriter w = new BinaryWriter(s);
                w.Write(0f);
                w.Write(0f);
                w.Write(radius);
                w.Write(1f);
                w.Write(0);
                SendRoom(room, (int)eGameMessage.SMSG_CHANGE_MAP_SCALE, s.ToArray());
            }
            foreach (Player p in alive)
            {
                if (p.m_fX * p.m_fX + p.m_fY * p.m_fY > radius * radius)
                {
                    p.m_nHp = Math.Max(0, p.m_nHp - POLLUTION_DAMAGE);
                    SendRoom(room, (int)eGameMessage.SMSG_PLAYER_HURT, PollutionHurt(p));
                }
            }
            // Each player's own weight and devours, and the players left.
            foreach (Player p in room.m_Players.FindAll(p => p.m_bStarted))
            {
                MemoryStream s = new MemoryStream();
                BinaryWriter w = new BinaryWriter(s);
                w.Write(p.m_nExp);
                w.Write(p.m_nKills);
                w.Write(alive.Count);
                p.m_Conn.Send((int)eGameMessage.SMSG_REST_PLAYER_INFO, s.ToArray());
            }
        }
        foreach (Player p in alive.ToArray())
        {
            if (p.m_nHp <= 0)
            {
                p.m_bOut = true;
                p.m_fOutTime = t;
                alive.Remove(p);
                SendResult(room, p, t);
            }
        }
        int started = room.m_Players.FindAll(p => p.m_bStarted).Count;
        if ((started > 0 && alive.Count <= Math.Min(1, started - 1)) || t >= ESCAPE_ROUND)
            EndRound(room, t);
    }

    /// <summary>The safe zone's radius t seconds into a battle-royale round: each stage shrinks it evenly to the next radius.</summary>
    public static float SafeRadius(float t)
    {
        float radius = SAFE_RADIUS[0];
        for (int k = 1; k < SAFE_RADIUS.Length; k++)
        {
            float f = (t - ZONE_FIRST - (k - 1) * ZONE_EVERY - ZONE_WARN) / ZONE_SHRINK;
            if (f <= 0)
                break;
            radius = SAFE_RADIUS[k - 1] + (SAFE_RADIUS[k] - SAFE_RADIUS[k - 1]) * Math.Min(f, 1);
        }
        return radius;
    }

    /// <summary>
    /// SMSG_PLAYER_HURT for the pollution: no one bit (role 0, not a player), the player loses hp as an
    /// attacker's damage, its new hp, and the flag 1 that flashes the pollution hurt.
    /// </summary>
    static byte[] PollutionHurt(Player p)
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        w.Write(0);
        w.Write((byte)0);
        w.Write(p.m_nRoleId);
        w.Write((byte)1);
        w.Write(0);
        w.Write(POLLUTION_DAMAGE);
        w.Write(0);
        w.Write(0);
        w.Write(p.m_nHp);
        w.Write((byte)1);
        return s.ToArray();
    }

    /// <summary>The room's fish best first: in the round by weight, then those out, the last out first.</summary>
    static List<Player> Standing(Room room)
    {
        List<Player> list = room.m_Players.FindAll(p => p.m_ChooseRole != null);
        list.Sort((a, b) => a.m_bOut != b.m_bOut ? (a.m_bOut ? 1 : -1) : a.m_bOut ? b.m_fOutTime.CompareTo(a.m_fOutTime) : b.m_nExp - a.m_nExp);
        return list;
    }

    /// <summary>
    /// SMSG_ROUND_ENTER_RANK: Int8 count, then Int32 role id, Int32 devours, Int32 weight, Int8 1 (a
    /// player) each, best first; in battle royale then the player's Int32 rank, Int32 devours and Int32
    /// seconds survived. The player's result goes on to the main server.
    /// </summary>
    void SendResult(Room room, Player p, float t)
    {
        List<Player> standing = Standing(room);
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        w.Write((byte)standing.Count);
        foreach (Player one in standing)
        {
            w.Write(one.m_nRoleId);
            w.Write(one.m_nKills);
            w.Write(one.m_nExp);
            w.Write((byte)1);
        }
        int rank = standing.IndexOf(p) + 1;
        if (room.m_nMode == (int)eFightMode.ESCAPE)
        {
            w.Write(rank);
            w.Write(p.m_nKills);
            w.Write((int)((p.m_bOut ? p.m_fOutTime : t) - p.m_fStartTime));
        }
        p.m_Conn.Send((int)eGameMessage.SMSG_ROUND_ENTER_RANK, s.ToArray());
        Console.WriteLine("[battle] role " + p.m_nRoleId + " ends the round " + rank + " of " + standing.Count + ", weight " + p.m_nExp + ", devours " + p.m_nKills);
        m_Main?.OnRoundResult((p.m_Conn.m_Client.Client?.RemoteEndPoint as IPEndPoint)?.Address, rank, standing.Count, Math.Max(0, p.m_nExp));
    }

    /// <summary>The round's end: every player still in it gets its result, then all SMSG_GAME_OVER; the room takes no one more.</summary>
    void EndRound(Room room, float t)
    {
        m_Rooms.Remove(room);
        foreach (Player p in Standing(room))
        {
            if (room.m_nMode == (int)eFightMode.MELEE || (p.m_bStarted && !p.m_bOut))
                SendResult(room, p, t);
        }
        SendRoom(room, (int)eGameMessage.SMSG_GAME_OVER, null);
    }
}
