// Stand-in for the game's battle server, monster part: once a player of a room is in the round (its role
// info has come; in battle royale, once the round has started), an ordinary monster comes into view near
// it and a surprise fish farther off; the monster roams around where it came, chases and bites a player
// who comes near, and lets go of one who gets away;
// the hurts that name a monster lower its hp, and a monster whose hp is gone leaves the view and comes back
// after a while. Monsters are made from the hero table (Resources/Config/game/common/hero.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public partial class BattleServer
{
    public class Monster
    {
        public int m_nId;
        public int m_nKey;
        /// <summary>MonsterAI.typeId: 1 ordinary, 3 surprise fish.</summary>
        public int m_nType;
        public int m_nHp;
        public string m_sName;
        public float m_fX, m_fY;
        public float m_fHomeX, m_fHomeY;
        public float m_fToX, m_fToY;
        /// <summary>Its heading: as MonsterAI does, a roaming monster that has come to its place swims on along it.</summary>
        public float m_fDirX, m_fDirY;
        public float m_fNextRoam;
        /// <summary>Bitten, it swims off and chases no one until this room time.</summary>
        public float m_fFleeing;
        public Player m_Target;
        /// <summary>The players it has come into view for.</summary>
        public List<Player> m_Seen = new List<Player>();
    }

    public partial class Room
    {
        public List<Monster> m_Monsters = new List<Monster>();
        /// <summary>For each kind of monster, the room time from which it may come (again).</summary>
        public float[] m_fMonsterDue = new float[MONSTER_KINDS.Length];
    }

    /// <summary>The kinds of monster a round has: hero key, type, and how far from the player it comes into view.</summary>
    static readonly (int m_nKey, int m_nType, float m_fDistance)[] MONSTER_KINDS = { (15001, 1, 8f), (10003, 3, 25f) };
    /// <summary>As the game moves it: 1 / the hero's "speed" (0.18 for 15001).</summary>
    const float MONSTER_SPEED = 5.5f;
    const float MONSTER_ROAM = 4f;
    const float MONSTER_ROAM_TIME = 1.5f;
    const float MONSTER_CHASE = 7f;
    const float MONSTER_GIVE_UP = 12f;
    const float MONSTER_RESPAWN = 10f;
    const float MONSTER_FLEE = 3f;

    int m_nLastMonsterId = 10000;
    JsonElement m_Heroes;
    readonly Random m_MonsterRandom = new Random();

    partial void InitMonsters()
    {
        m_Heroes = Table("hero");
    }

    partial void TickMonsters(Room room)
    {
        // In battle royale the monsters, like the players, wait for the round to start.
        if (room.m_nMode == (int)eFightMode.ESCAPE && room.m_fTime < ESCAPE_WAIT)
            return;
        List<Player> live = room.m_Players.FindAll(p => p.m_nHp > 0);
        for (int kind = 0; kind < MONSTER_KINDS.Length; kind++)
        {
            if (live.Count > 0 && room.m_fTime >= room.m_fMonsterDue[kind] && !room.m_Monsters.Exists(m => m.m_nType == MONSTER_KINDS[kind].m_nType))
                SpawnMonster(room, kind, live[0]);
        }
        foreach (Monster m in room.m_Monsters)
        {
            foreach (Player p in live)
            {
                if (!m.m_Seen.Contains(p))
                {
                    m.m_Seen.Add(p);
                    p.m_Conn.Send((int)eGameMessage.SMSG_MONSTER_ENTER_VIEW, EnterView(m));
                }
            }
            if (m.m_Target != null && (!live.Contains(m.m_Target) || Distance(m, m.m_Target) > MONSTER_GIVE_UP))
            {
                m.m_Target = null;
                m.m_fNextRoam = 0;
            }
            if (m.m_Target == null && m.m_nType == 1 && room.m_fTime >= m.m_fFleeing)
            {
                m.m_Target = live.Find(p => Distance(m, p) < MONSTER_CHASE);
                if (m.m_Target != null)
                {
                    Console.WriteLine("[battle] monster " + m.m_nId + " chases role " + m.m_Target.m_nRoleId);
                    SendRoom(room, (int)eGameMessage.SMSG_MONSTER_ATTACK, Message(w =>
                    {
                        w.Write(m.m_nId);
                        w.Write((byte)1);
                        w.Write(m.m_Target.m_nRoleId);
                        w.Write((byte)0);
                        w.Write((byte)0);
                    }));
                }
            }
            if (m.m_Target != null)
            {
                m.m_fToX = m.m_Target.m_fX;
                m.m_fToY = m.m_Target.m_fY;
            }
            else if (room.m_fTime >= m.m_fNextRoam)
            {
                m.m_fNextRoam = room.m_fTime + MONSTER_ROAM_TIME;
                double angle = m_MonsterRandom.NextDouble() * Math.PI * 2;
                m.m_fToX = m.m_fHomeX + MONSTER_ROAM * (float)Math.Cos(angle);
                m.m_fToY = m.m_fHomeY + MONSTER_ROAM * (float)Math.Sin(angle);
                SendRoom(room, (int)eGameMessage.SMSG_MONSTER_LOCATION, Message(w =>
                {
                    w.Write(m.m_nId);
                    w.Write(m.m_fToX);
                    w.Write(m.m_fToY);
                }));
            }
            float dx = m.m_fToX - m.m_fX, dy = m.m_fToY - m.m_fY, d = (float)Math.Sqrt(dx * dx + dy * dy);
            if (d > 0.5f)
            {
                m.m_fDirX = dx / d;
                m.m_fDirY = dy / d;
            }
            float step = m.m_Target != null ? Math.Min(d, MONSTER_SPEED * TICK) : MONSTER_SPEED * TICK;
            float halfW = room.m_nMode == (int)eFightMode.MELEE ? 30 : 50, halfH = room.m_nMode == (int)eFightMode.MELEE ? 20 : 50;
            m.m_fX = Math.Clamp(m.m_fX + m.m_fDirX * step, -halfW, halfW);
            m.m_fY = Math.Clamp(m.m_fY + m.m_fDirY * step, -halfH, halfH);
        }
    }

    /// <summary>A monster's hp for the battle part's hurt answer; one that has left keeps 0.</summary>
    partial void GetMonsterHp(int monsterId, ref int hp)
    {
        foreach (Room room in m_Rooms)
        {
            Monster m = room.m_Monsters.Find(x => x.m_nId == monsterId);
            if (m != null)
                hp = m.m_nHp;
        }
    }

    /// <summary>From is the player whose bite it was (null when a monster bit it).</summary>
    partial void OnMonsterHurt(Player from, int monsterId, int damage)
    {
        Room room = m_Rooms.Find(r => r.m_Monsters.Exists(x => x.m_nId == monsterId));
        Monster m = room?.m_Monsters.Find(x => x.m_nId == monsterId);
        if (m == null)
            return;
        m.m_nHp = Math.Max(0, m.m_nHp - damage);
        SendRoom(room, (int)eGameMessage.SMSG_MONSTER_HP, Message(w =>
        {
            w.Write(m.m_nId);
            w.Write(m.m_nHp);
            w.Write((byte)0);
        }));
        if (m.m_nHp > 0 && from != null)
        {
            // It lets go and swims off, away from the biter (back the way it came when it is on it), for a while.
            float dx = m.m_fX - from.m_fX, dy = m.m_fY - from.m_fY, d = (float)Math.Sqrt(dx * dx + dy * dy);
            if (d < 0.5f)
            {
                dx = -m.m_fDirX;
                dy = -m.m_fDirY;
                d = 1;
            }
            m.m_Target = null;
            m.m_fFleeing = m.m_fNextRoam = room.m_fTime + MONSTER_FLEE;
            m.m_fToX = m.m_fX + dx / d * MONSTER_ROAM * 2;
            m.m_fToY = m.m_fY + dy / d * MONSTER_ROAM * 2;
            Console.WriteLine("[battle] monster " + m.m_nId + " bitten by role " + from.m_nRoleId + " (hp " + m.m_nHp + "), swims off");
            SendRoom(room, (int)eGameMessage.SMSG_MONSTER_LOCATION, Message(w =>
            {
                w.Write(m.m_nId);
                w.Write(m.m_fToX);
                w.Write(m.m_fToY);
            }));
        }
        if (m.m_nHp > 0)
            return;
        Console.WriteLine("[battle] monster " + m.m_nId + " leaves, its hp gone");
        room.m_Monsters.Remove(m);
        room.m_fMonsterDue[Array.FindIndex(MONSTER_KINDS, k => k.m_nType == m.m_nType)] = room.m_fTime + MONSTER_RESPAWN;
        SendRoom(room, (int)eGameMessage.SMSG_MONSTER_LEAVE_VIEW, BitConverter.GetBytes(m.m_nId));
    }

    /// <summary>A monster of the kind, its hp and name from the hero table, put toward the scene's middle from the player, inside the scene.</summary>
    void SpawnMonster(Room room, int kind, Player near)
    {
        JsonElement hero = m_Heroes.GetProperty(MONSTER_KINDS[kind].m_nKey.ToString());
        float length = (float)Math.Sqrt(near.m_fX * near.m_fX + near.m_fY * near.m_fY);
        float dirX = length < 1 ? 1 : -near.m_fX / length, dirY = length < 1 ? 0 : -near.m_fY / length;
        float halfW = room.m_nMode == (int)eFightMode.MELEE ? 28 : 48, halfH = room.m_nMode == (int)eFightMode.MELEE ? 18 : 48;
        Monster m = new Monster
        {
            m_nId = ++m_nLastMonsterId,
            m_nKey = MONSTER_KINDS[kind].m_nKey,
            m_nType = MONSTER_KINDS[kind].m_nType,
            m_nHp = hero.GetProperty("life").GetInt32(),
            m_sName = hero.GetProperty("name").GetString(),
            m_fX = Math.Clamp(near.m_fX + dirX * MONSTER_KINDS[kind].m_fDistance, -halfW, halfW),
            m_fY = Math.Clamp(near.m_fY + dirY * MONSTER_KINDS[kind].m_fDistance, -halfH, halfH),
        };
        m.m_fHomeX = m.m_fToX = m.m_fX;
        m.m_fHomeY = m.m_fToY = m.m_fY;
        room.m_Monsters.Add(m);
        Console.WriteLine("[battle] monster " + m.m_nId + " (hero " + m.m_nKey + ", type " + m.m_nType + ", hp " + m.m_nHp + ") comes at " + m.m_fX + "," + m.m_fY);
    }

    /// <summary>As NetMsg_Game.OnMsgMonsterEnterView reads it (handed on to MonsterAIMgr.CreateMonster): id, hero key,
    /// x, y, portrait id, prefab id (-1: the hero's model), type, name length and bytes.</summary>
    static byte[] EnterView(Monster m)
    {
        byte[] name = System.Text.Encoding.UTF8.GetBytes(m.m_sName);
        return Message(w =>
        {
            w.Write(m.m_nId);
            w.Write(m.m_nKey);
            w.Write(m.m_fX);
            w.Write(m.m_fY);
            w.Write(0);
            w.Write(-1);
            w.Write((byte)m.m_nType);
            w.Write(name.Length);
            w.Write(name);
        });
    }

    static float Distance(Monster m, Player p)
    {
        return (float)Math.Sqrt((m.m_fX - p.m_fX) * (m.m_fX - p.m_fX) + (m.m_fY - p.m_fY) * (m.m_fY - p.m_fY));
    }

    static byte[] Message(Action<BinaryWriter> write)
    {
        MemoryStream stream = new MemoryStream();
        write(new BinaryWriter(stream));
        return stream.ToArray();
    }
}
