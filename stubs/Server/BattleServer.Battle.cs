// Stand-in for the game's battle server, battle part: role info relayed to the room (the sender's
// own fish takes its input from the echo), the relay envelopes handed on under their inner id,
// bites answered with the new hp and experience, and every second the round's time left, the
// ranks by experience and the players' counts.
using System;
using System.Collections.Generic;

public partial class BattleServer
{
    public partial class Player
    {
        /// <summary>Players this one has brought to 0 hp.</summary>
        public int m_nKills;
    }

    public partial class Room
    {
        /// <summary>The last whole second of m_fTime for which the round's numbers went out.</summary>
        public int m_nBattleSecond;
    }

    const int RANK_SIZE = 10;

    /// <summary>
    /// A monster's hp as its part keeps it: asked after OnMonsterHurt for a bitten monster, and for
    /// a monster that bites, so the hurt answer carries it; left as given when no part keeps it.
    /// </summary>
    partial void GetMonsterHp(int monsterId, ref int hp);

    partial void InitBattle()
    {
        // Body (NetMsg_Game.SendPlayerInfo): role id, motion state, buff speed, x, y, input x, y,
        // rotation x, y, z, move-now flag, hp, experience.
        m_Handlers[(int)eGameMessage.CMSG_ROLE_INFO] = (player, body) =>
        {
            if (player.m_Room == null)
                return;
            DataBuffer data = new DataBuffer();
            data.Attach(body);
            data.ReadInt32();
            data.ReadInt32();
            data.ReadFloat();
            player.m_fX = data.ReadFloat();
            player.m_fY = data.ReadFloat();
            for (int i = 0; i < 5; i++)
                data.ReadFloat();
            data.ReadBool();
            player.m_nHp = data.ReadInt32();
            player.m_nExp = data.ReadInt32();
            SendRoom(player.m_Room, (int)eGameMessage.SMSG_ROLE_INFO, body);
        };
        m_Handlers[(int)eGameMessage.CMSG_SEND_TO_ALL_PLAYER] = (player, body) => Relay(player, body, null);
        m_Handlers[(int)eGameMessage.CMSG_SEND_TO_ALL_PLAYER_BUT_ME] = (player, body) => Relay(player, body, player);
        m_Handlers[(int)eGameMessage.CMSG_PLAYER_HURT] = OnHurt;
    }

    void Relay(Player player, byte[] body, Player except)
    {
        EatGameMsg.MsgSendToAllPlayer msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgSendToAllPlayer>(body);
        if (player.m_Room != null && msg != null)
            SendRoom(player.m_Room, msg.nCommand, msg.extraMsg, except);
    }

    /// <summary>
    /// Body (NetMsg_Game.SendPlayerHurt): attacker id and is-player byte, bitten id and is-player
    /// byte, the attacker's experience gain, the bitten one's hp loss, the enemy skill id. The
    /// experience is hp gained (the client keeps the two in step), so the attacker's hp grows by it.
    /// The answer (NetMsg_Game.OnMsgPlayerHurt) names the bitten one first; its change is added as
    /// sent, the attacker's is negated; then the enemy skill, both new hps and the pollution flag.
    /// </summary>
    void OnHurt(Player player, byte[] body)
    {
        Room room = player.m_Room;
        if (room == null)
            return;
        DataBuffer data = new DataBuffer();
        data.Attach(body);
        int attackerId = data.ReadInt32();
        bool attackerIsPlayer = data.ReadInt8() > 0;
        int bittenId = data.ReadInt32();
        bool bittenIsPlayer = data.ReadInt8() > 0;
        int exp = data.ReadInt32();
        int damage = data.ReadInt32();
        int enemySkillId = data.ReadInt32();

        Player attacker = attackerIsPlayer ? room.m_Players.Find(p => p.m_nRoleId == attackerId) : null;
        Player bitten = bittenIsPlayer ? room.m_Players.Find(p => p.m_nRoleId == bittenId) : null;
        if (attackerIsPlayer && attacker == null || bittenIsPlayer && bitten == null)
            return;
        int bittenHp = 0;
        if (bitten != null)
        {
            int hp = Math.Max(bitten.m_nHp - damage, 0);
            damage = bitten.m_nHp - hp;
            bittenHp = bitten.m_nHp = hp;
        }
        else
        {
            OnMonsterHurt(attacker, bittenId, damage);
            GetMonsterHp(bittenId, ref bittenHp);
        }
        int attackerHp = 0;
        if (attacker != null)
        {
            attacker.m_nHp += exp;
            attacker.m_nExp += exp;
            attackerHp = attacker.m_nHp;
            if (bitten != null && bittenHp == 0 && damage > 0)
                attacker.m_nKills++;
        }
        else
        {
            GetMonsterHp(attackerId, ref attackerHp);
        }

        DataBuffer answer = new DataBuffer();
        answer.WriteInt32(bittenId);
        answer.WriteBool(bittenIsPlayer);
        answer.WriteInt32(attackerId);
        answer.WriteBool(attackerIsPlayer);
        answer.WriteInt32(-damage);
        answer.WriteInt32(-exp);
        answer.WriteInt32(enemySkillId);
        answer.WriteInt32(bittenHp);
        answer.WriteInt32(attackerHp);
        answer.WriteBool(false);
        SendRoom(room, (int)eGameMessage.SMSG_PLAYER_HURT, Written(answer));
    }

    /// <summary>The bytes written to the buffer (it may hold more).</summary>
    static byte[] Written(DataBuffer data)
    {
        return data.GetBuffer().AsSpan(0, data.GetPos()).ToArray();
    }

    /// <summary>The seconds left of the room's round (its length is the round part's), never below 0.</summary>
    public static float RoundLeft(Room room)
    {
        return Math.Max((room.m_nMode == (int)eFightMode.MELEE ? MELEE_ROUND : ESCAPE_WAIT + ESCAPE_ROUND) - room.m_fTime, 0f);
    }

    /// <summary>Once a second: the time left, each player's rank among the fish by experience, and its counts.</summary>
    partial void TickBattle(Room room)
    {
        if ((int)room.m_fTime <= room.m_nBattleSecond)
            return;
        room.m_nBattleSecond = (int)room.m_fTime;
        DataBuffer time = new DataBuffer();
        time.WriteFloat(RoundLeft(room));
        SendRoom(room, (int)eGameMessage.SMSG_ROUND_TIME, Written(time));

        List<Player> ranked = room.m_Players.FindAll(p => p.m_ChooseRole != null);
        ranked.Sort((a, b) => a.m_nExp != b.m_nExp ? b.m_nExp - a.m_nExp : a.m_nRoleId - b.m_nRoleId);
        int alive = ranked.FindAll(p => p.m_nHp > 0).Count;
        foreach (Player player in ranked)
        {
            // The top ten as (is-player byte, role id, experience), then the player's own rank.
            DataBuffer rank = new DataBuffer();
            rank.WriteInt8((byte)Math.Min(ranked.Count, RANK_SIZE));
            for (int i = 0; i < ranked.Count && i < RANK_SIZE; i++)
            {
                rank.WriteInt8(1);
                rank.WriteInt32(ranked[i].m_nRoleId);
                rank.WriteInt32(ranked[i].m_nExp);
            }
            rank.WriteInt32(ranked.IndexOf(player) + 1);
            player.m_Conn.Send((int)eGameMessage.SMSG_ROUND_ENTER_SELF_RANK, Written(rank));

            // The player's weight (experience), its kills and the players still alive.
            DataBuffer rest = new DataBuffer();
            rest.WriteInt32(player.m_nExp);
            rest.WriteInt32(player.m_nKills);
            rest.WriteInt32(alive);
            player.m_Conn.Send((int)eGameMessage.SMSG_REST_PLAYER_INFO, Written(rest));
        }
    }
}
