// Stand-in for the game's battle server: players, rooms and the handlers of each part of the game
// (each part in its own BattleServer.*.cs file, joined in through its Init method).
using System;
using System.Collections.Generic;

public partial class BattleServer
{
    public partial class Player
    {
        public Conn m_Conn;
        public int m_nRoleId;
        public Room m_Room;
        /// <summary>Kept by the battle part from the role info and hurt messages; read by the round's parts.</summary>
        public int m_nHp;
        public int m_nExp;
        public float m_fX;
        public float m_fY;
    }

    public partial class Room
    {
        public int m_nMode;
        public List<Player> m_Players = new List<Player>();
        /// <summary>Seconds since the room was made, counted by the clock.</summary>
        public float m_fTime;
    }

    /// <summary>The clock's step: every part's Tick runs this often for each room, under m_Lock.</summary>
    public const float TICK = 0.1f;

    /// <summary>Every handler runs under this lock, and so does the round's clock.</summary>
    public readonly object m_Lock = new object();
    public readonly List<Room> m_Rooms = new List<Room>();
    /// <summary>Every connected player, in a room or in the lobby.</summary>
    public readonly List<Player> m_Players = new List<Player>();
    private readonly Dictionary<int, Action<Player, byte[]>> m_Handlers = new Dictionary<int, Action<Player, byte[]>>();
    private int m_nLastRoleId;

    public BattleServer()
    {
        m_Handlers[(int)eGameMessage.CMSG_PING] = (player, body) => player.m_Conn.Send((int)eGameMessage.CMSG_PING, body);
        InitMatch();
        InitBattle();
        InitItems();
        InitMonsters();
        InitRound();
        InitVoice();
        new System.Threading.Thread(() =>
        {
            while (true)
            {
                System.Threading.Thread.Sleep((int)(TICK * 1000));
                lock (m_Lock)
                {
                    foreach (Room room in m_Rooms.ToArray())
                    {
                        room.m_fTime += TICK;
                        TickBattle(room);
                        TickItems(room);
                        TickMonsters(room);
                        TickRound(room);
                    }
                    SendInvite();
                }
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>The battle part's hurt handler hands on a hurt that names a monster as the one bitten.</summary>
    partial void OnMonsterHurt(Player from, int monsterId, int damage);

    partial void TickBattle(Room room);
    partial void TickItems(Room room);
    partial void TickMonsters(Room room);
    partial void TickRound(Room room);

    partial void InitMatch();
    partial void InitBattle();
    partial void InitItems();
    partial void InitMonsters();
    partial void InitRound();
    partial void InitVoice();
    partial void OnLeave(Player player);

    public void Accept(Conn conn)
    {
        lock (m_Lock)
        {
            conn.m_Tag = new Player { m_Conn = conn, m_nRoleId = ++m_nLastRoleId };
            m_Players.Add((Player)conn.m_Tag);
        }
        conn.Run(OnPacket, c =>
        {
            lock (m_Lock)
            {
                m_Players.Remove((Player)c.m_Tag);
                OnLeave((Player)c.m_Tag);
            }
        });
    }

    void OnPacket(Conn conn, int msgId, byte[] body)
    {
        lock (m_Lock)
        {
            if (m_Handlers.TryGetValue(msgId, out Action<Player, byte[]> handler))
                handler((Player)conn.m_Tag, body);
            else
                Console.WriteLine("[battle] message " + msgId + " (" + body.Length + " bytes)");
        }
    }

    /// <summary>Sends to every player of the room, but the one given.</summary>
    public void SendRoom(Room room, int msgId, byte[] body, Player except = null)
    {
        foreach (Player p in room.m_Players)
        {
            if (p != except)
                p.m_Conn.Send(msgId, body);
        }
    }
}
