using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 4, 21, 22, 23 and 24: the end of a life and of a round, in melee and battle royale, and back to the lobby.
public class RoundTests : IDisposable
{
    // The rank-up screen makes its tier the own rank: each test leaves the rank as it found it.
    GlobalRank m_SavedRank;

    public void Dispose()
    {
        if (m_SavedRank != null)
            GlobalRankMgr.m_MyRank = m_SavedRank;
    }

    /// <summary>
    /// Another player: a raw battle client from 127.0.0.2, so the main server (which takes the account
    /// of a battle connection from the main connection of its address) keeps none for it. It asks for a
    /// match at once and chooses a hero when its room is found.
    /// </summary>
    class Raw : IDisposable
    {
        public readonly Conn m_Conn;
        public int m_nRoleId;

        public Raw(ServerHost host, eFightMode mode, string name)
        {
            TcpClient tcp = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0));
            tcp.Connect(IPAddress.Loopback, host.m_nBattlePort);
            m_Conn = new Conn(tcp);
            m_Conn.Run((c, id, body) =>
            {
                if (id == (int)eGameMessage.SMSG_MATCH_ROOM_OK)
                    m_nRoleId = BitConverter.ToInt32(body, 0);
                if (id == (int)eGameMessage.SMSG_MATCH_ROOM_COMPLETE)
                {
                    byte[] n = Encoding.UTF8.GetBytes(name);
                    c.Send((int)eGameMessage.CMSG_PLAYER_CHOOSE_ROLE, BitConverter.GetBytes(m_nRoleId).Concat(BitConverter.GetBytes(15001))
                        .Concat(BitConverter.GetBytes(n.Length)).Concat(n).Concat(BitConverter.GetBytes(-1)).ToArray());
                }
            }, c => { });
            m_Conn.Send((int)eGameMessage.CMSG_MATCH_ROOM, new byte[] { 1, (byte)mode });
        }

        public Charactor2D Fish { get { return PlayerMgr.instance.FindPlayer(m_nRoleId); } }

        public void Dispose() { m_Conn.m_Client.Close(); }
    }

    ServerHost Lobby(bool speakToMain = false)
    {
        ServerHost host = Play.Start();
        Assert.True(Play.Until(() => UIChooseRole.instance != null));
        Play.Frames(0.1f);
        m_SavedRank = GlobalRankMgr.m_MyRank;
        // Opening the season ranks sends the GUID, so the main server knows the player.
        if (speakToMain)
            Do(0.5f, "click UI_ChooseRole/Rank", "click UI_Rank/back/Background");
        return host;
    }

    static void Do(float seconds, params string[] lines)
    {
        foreach (string line in lines)
            Commands.Run(line, 0);
        Play.Frames(seconds);
    }

    static string TextAt(string path)
    {
        return Commands.Find(path).GetComponent<Text>().text;
    }

    /// <summary>Presses melee or battle royale in the lobby, then "go" in hero select, until every fish is there.</summary>
    static Charactor2D_My Battle(eFightMode mode, params Raw[] others)
    {
        Do(0, mode == eFightMode.MELEE ? "down UI_ChooseRole/gamestar/go/bg" : "click UI_ChooseRole/BattleRoyaleMode/go/bg");
        Assert.True(Play.Until(() => UISelectHero.instance != null, 8));
        Play.Frames(0.1f);
        Do(0, "click UI_SelectHero/go");
        Assert.True(Play.Until(() => UIBattle.instance.m_MyRole != null && others.All(o => o.Fish != null)));
        return UIBattle.instance.m_MyRole;
    }

    /// <summary>Under the server's lock: what the battle part keeps of a player (hp, place) from role info and hurts.</summary>
    static void Server(ServerHost host, int roleId, Action<BattleServer.Player> change)
    {
        lock (host.m_Battle.m_Lock)
            change(host.m_Battle.m_Players.Find(p => p.m_nRoleId == roleId));
    }

    static void Clock(ServerHost host, float time)
    {
        lock (host.m_Battle.m_Lock)
            host.m_Battle.m_Rooms.ForEach(r => r.m_fTime = time);
    }

    /// <summary>The battle part's answer to a bite that eats a fish: its hp to 0 (hurt as SMSG_PLAYER_HURT lays it out).</summary>
    static void Eat(ServerHost host, int eater, int eaten, int hp)
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        w.Write(eaten); w.Write((byte)1); w.Write(eater); w.Write((byte)1);
        w.Write(-hp); w.Write(-hp); w.Write(0); w.Write(0); w.Write(100 + hp); w.Write((byte)0);
        Server(host, eaten, p =>
        {
            p.m_nHp = 0;
            host.m_Battle.SendRoom(p.m_Room, (int)eGameMessage.SMSG_PLAYER_HURT, s.ToArray());
        });
    }

    [Fact]
    public void EatenInMeleeTheTipNamesTheEaterAndItsRingRevivesOnTheButtonOrAfterTenSeconds()
    {
        ServerHost host = Lobby();
        using Raw other = new Raw(host, eFightMode.MELEE, "Other");
        Charactor2D_My me = Battle(eFightMode.MELEE, other);

        Eat(host, other.m_nRoleId, me.m_nRoleId, me.m_nHp);
        Assert.True(Play.Until(() => me.m_nHp == 0));
        Play.Frames(1);
        Assert.Equal(0, me.m_nHp);
        Assert.True(UIDietips.instance == null);
        Assert.True(Play.Until(() => UIDietips.instance != null, 1.5f));
        Play.Frames(0.1f);
        Assert.Equal("你被 <color=#FDFF74FF>Other</color> 吃掉了", TextAt("UI_Dietips/tipsText"));
        Assert.Equal("9", TextAt("UI_Dietips/timeText"));
        Do(0.1f, "click UI_Dietips/Resurrection/bg");
        Assert.True(UIDietips.instance == null);
        Assert.True(me.m_nHp > 0);

        // Left alone, the ring runs its 10 seconds down, then the fish revives.
        Eat(host, other.m_nRoleId, me.m_nRoleId, me.m_nHp);
        Assert.True(Play.Until(() => UIDietips.instance != null, 3));
        EngineLoop.Frame(9.5f);
        Assert.Equal("0", TextAt("UI_Dietips/timeText"));
        Assert.Equal(0.05f, Commands.Find("UI_Dietips/timeimage").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(0, me.m_nHp);
        EngineLoop.Frame(0.6f);
        Play.Frames(0.1f);
        Assert.True(UIDietips.instance == null);
        Assert.True(me.m_nHp > 0 && !me.IsDead());
    }

    [Fact]
    public void TheMeleeEndCountsTheScoreUpWithRecordAndWorldShareThenRanksUpAndShowsTheTable()
    {
        // The ranks screen was never opened: the main server knows the game from its connection.
        ServerHost host = Lobby();
        using Raw other = new Raw(host, eFightMode.MELEE, "Other");
        Charactor2D_My me = Battle(eFightMode.MELEE, other);
        me.m_nExp = 300;
        Server(host, me.m_nRoleId, p => p.m_nExp = 300);
        Server(host, other.m_nRoleId, p => { p.m_nExp = 100; p.m_nKills = 1; });

        Clock(host, BattleServer.MELEE_ROUND - 0.05f);
        Assert.True(Play.Until(() => Commands.Find("UI_Battle/GameEnd") != null, 2));
        Assert.True(Play.Until(() => UIGameover.isShow, 5));
        Play.Frames(0.2f);
        Assert.InRange(int.Parse("0" + TextAt("UIGameover/Score/Text")), 0, 299);
        // The count-up ends, and the main server's world share and rank-up come.
        Assert.True(Play.Until(() => TextAt("UIGameover/Score/Text") == "300" && TextAt("UIGameover/Scoretips/Text (3)") == "100%" && UIRiseRank.instance != null, 3));
        Assert.Equal("300", TextAt("UIGameover/Score/Text"));
        Assert.Equal("300", TextAt("UIGameover/MyMaxWeight/MyMaxWeight/NEWText"));
        Assert.Equal("100%", TextAt("UIGameover/Scoretips/Text (3)"));
        Assert.Equal("青铜", TextAt("UI_Dan/DanUp/textbg/Text"));
        Assert.Equal("2", TextAt("UI_Dan/AddText/Text"));

        Do(0.2f, "click UIGameover/Ranking/Ranking");
        Transform rows = Commands.Find("UI_Settlement/Scroll View/Viewport/Content").transform;
        string[] Column(string name) => Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).Find(name).GetComponent<Text>().text).ToArray();
        Assert.Equal(new[] { me.GetName(), "Other" }, Column("Text_playerName"));
        Assert.Equal(new[] { "300", "100" }, Column("Text_score"));
        Assert.Equal(new[] { "0", "1" }, Column("Text_killnumber"));
        Assert.Equal(me.GetName(), TextAt("UI_Settlement/RankingItemself/Text_playerName"));
    }

    [Fact]
    public void HomeReturnsToALobbyThatMatchesAgainAndAClosedBattleSocketTellsOfTheDisconnect()
    {
        ServerHost host = Lobby();
        using Raw other = new Raw(host, eFightMode.MELEE, "Other");
        Charactor2D_My me = Battle(eFightMode.MELEE, other);
        Eat(host, other.m_nRoleId, me.m_nRoleId, me.m_nHp);
        Assert.True(Play.Until(() => UIDietips.instance != null, 3));
        Play.Frames(0.1f);
        Noted.Watch(LuaGameMain.CMD_SHOW_MSG_BOX);

        Do(0.1f, "click UI_Dietips/home/bg");
        Assert.True(Play.Until(() => UIChooseRole.instance != null && UIBattle.instance.m_MyRole == null));
        Assert.True(LuaGameMain.instance.m_BattleMsgHandler.IsOpen());
        me = Battle(eFightMode.MELEE, other);
        Play.Frames(0.5f);
        Assert.Empty(Noted.All);
        // The battle screen on show is the one the round drives: the fish's names and the melee panel.
        Assert.NotNull(Commands.Find("UI_Battle/playerTextRoot/PlayerName"));
        Assert.NotNull(Commands.Find("UI_Battle/MeleeMode"));

        Server(host, me.m_nRoleId, p => p.m_Conn.m_Client.Close());
        Assert.True(Play.Until(() => Noted.All.Count > 0, 3));
        Assert.Equal("提示|已断线，请重新登录|CS.GameUtil.ReStart()|重新登录", Noted.All.Single().Body);
    }

    [Fact]
    public void BattleRoyaleWaitsWithMockFishThenStartsShrinksTheZoneWithItsTipHurtsOutsideAndTheLastOneWins()
    {
        ServerHost host = Lobby();
        using Raw other = new Raw(host, eFightMode.ESCAPE, "Other");
        Charactor2D_My me = Battle(eFightMode.ESCAPE, other);
        Play.Frames(1.1f);
        Transform mocks = GameObject.FindObjectOfType<MockPlayerMgr>().transform;
        Assert.InRange(mocks.childCount, 1, 3);
        Assert.Contains(mocks.GetChild(0).name, Enumerable.Range(0, GameUtil.m_pMonster_NameCfg.Count).SelectMany(i => Enumerable.Range(0, GameUtil.m_pMonster_NameCfg.Count)
            .Select(j => (string)GameUtil.m_pMonster_NameCfg[i]["liftname"] + (string)GameUtil.m_pMonster_NameCfg[j]["rightname"])));
        Assert.False(UIBattle.instance.m_bHasStartGame);

        Server(host, me.m_nRoleId, p => p.m_nHp = me.m_nHp);
        Server(host, other.m_nRoleId, p => p.m_nHp = 100);
        // No monster comes while they wait: a fish eaten before the start would never start.
        Play.Frames(0.3f);
        Server(host, me.m_nRoleId, p => Assert.Empty(p.m_Room.m_Monsters));
        Clock(host, BattleServer.ESCAPE_WAIT);
        Assert.True(Play.Until(() => UIBattle.instance.m_bHasStartGame));
        Assert.True(Play.Until(() => TextAt("UI_Battle/EscapeMode/scorebg/Text_ player") == "2"));
        Assert.Empty(GameObject.FindObjectsOfType<MockPlayerMgr>());
        Assert.Equal("2", TextAt("UI_Battle/EscapeMode/scorebg/Text_ player"));

        Clock(host, BattleServer.ESCAPE_WAIT + BattleServer.ZONE_FIRST - 0.05f);
        Assert.True(Play.Until(() => Commands.Find("UI_Battle/EscapeMode/waitTime") != null, 1));
        Assert.Equal("安全区即将缩小", TextAt("UI_Battle/EscapeMode/waitTime/Text"));
        Assert.Equal("10", TextAt("UI_Battle/EscapeMode/waitTime/time"));

        // Half way through the first shrink the zone is half way from the start's radius to the stage's.
        SafeArea zone = GameObject.FindObjectOfType<SafeArea>();
        float half = (BattleServer.SAFE_RADIUS[0] + BattleServer.SAFE_RADIUS[1]) / 2;
        Clock(host, BattleServer.ESCAPE_WAIT + BattleServer.ZONE_FIRST + BattleServer.ZONE_WARN + BattleServer.ZONE_SHRINK / 2 - 0.05f);
        Assert.True(Play.Until(() => zone.m_fRadius < BattleServer.SAFE_RADIUS[0], 1));
        Assert.True(Play.Until(() => Math.Abs(zone.m_fRadius - half) < 0.5f, 1.5f));
        // A zone set at once stays as set.
        BattleMain.instance.RefreshSafeArea(Vector2.zero, 40);
        Play.Frames(0.1f);
        Assert.Equal(40, zone.m_fRadius);

        me.transform.position = new Vector3(45, 45, 0);
        Server(host, me.m_nRoleId, p => { p.m_fX = 45; p.m_fY = 45; });
        Assert.True(Play.Until(() => Commands.Find("UI_Battle/EscapeMode/pollutionhurt") != null, 1.5f));
        Assert.Equal(90, me.m_nHp);

        Server(host, me.m_nRoleId, p => p.m_nKills = 1);
        Server(host, other.m_nRoleId, p => p.m_nHp = 0);
        Assert.True(Play.Until(() => UIGameover.isShow, 5));
        Play.Frames(0.1f);
        Assert.Equal("1", TextAt("UIGameover/escapeModel/Text_ranking"));
        Assert.Equal("1", TextAt("UIGameover/escapeModel/Text_devour"));
        Assert.InRange(int.Parse(TextAt("UIGameover/escapeModel/Text_survivaltime")), 20, 22);
        Assert.NotNull(Commands.Find("UIGameover/Win"));
    }

    [Fact]
    public void OutOfTheBattleRoyaleTheViewSwitchesBetweenTheFishLeftAndTheGameOverReturnsToTheLobby()
    {
        ServerHost host = Lobby();
        // C has no hp at the start (as if eaten while waiting), so it never starts and is not watched; it is not out either.
        using Raw a = new Raw(host, eFightMode.ESCAPE, "A"), b = new Raw(host, eFightMode.ESCAPE, "B"), c = new Raw(host, eFightMode.ESCAPE, "C");
        Charactor2D_My me = Battle(eFightMode.ESCAPE, a, b, c);
        foreach (int role in new[] { me.m_nRoleId, a.m_nRoleId, b.m_nRoleId })
            Server(host, role, p => p.m_nHp = 100);
        Clock(host, BattleServer.ESCAPE_WAIT);
        Assert.True(Play.Until(() => UIBattle.instance.m_bHasStartGame));
        Play.Frames(1.1f);

        Eat(host, a.m_nRoleId, me.m_nRoleId, me.m_nHp);
        Assert.True(Play.Until(() => UIGameover.isShow, 5));
        Play.Frames(0.1f);
        Assert.Equal("4", TextAt("UIGameover/escapeModel/Text_ranking"));
        Assert.Null(Commands.Find("UIGameover/Win"));

        MyFollowTarget view = GameObject.FindObjectOfType<MyFollowTarget>();
        Do(0, "click UIGameover/Ranking/Match");
        Assert.True(Play.Until(() => view.target == a.Fish.transform || view.target == b.Fish.transform));
        Transform first = view.target;
        Assert.True(UIBattle.instance.m_eBattleState == eBattleState.WATCH_GAME && !UIGameover.isShow);
        Do(0, "click UI_Battle/dieUI/SwitchingAngle");
        Assert.True(Play.Until(() => view.target != first && (view.target == a.Fish.transform || view.target == b.Fish.transform)));
        Do(0, "click UI_Battle/dieUI/SwitchingAngle");
        Assert.True(Play.Until(() => view.target == first));

        Server(host, a.m_nRoleId, p => p.m_nHp = 0);
        Assert.True(Play.Until(() => UIChooseRole.instance != null && UIBattle.instance.m_MyRole == null, 3));
    }

    // A round's stars: 2 for the first, 1 for the rest of the better half, none below; the rank-up
    // screen shows the new tier risen to when the total crosses a tier's stars, with its reward (the
    // rewards of every tier reached), else the tier kept, and does not come below the first tier.
    [Theory]
    [InlineData(0, 1, 2, "青铜", true, "", "")]
    [InlineData(2, 2, 4, "青铜", false, "", "")]
    [InlineData(9, 1, 4, "黄金", true, "2_1002,1_15", "解锁角色")]
    [InlineData(0, 2, 2, null, false, null, null)]
    public void ARoundsStarsShowTheTierRisenToWhenTheTotalCrossesOne(int stars, int rank, int players, string tier, bool rise, string rewards, string reward)
    {
        ServerHost host = Lobby(speakToMain: true);
        host.m_Main.m_LobbyPlayers.Find(p => p.m_GUID == 0).m_nStars = stars;
        host.m_Main.OnRoundResult(IPAddress.Loopback, rank, players, 100);
        bool shown = Play.Until(() => UIRiseRank.instance != null, 1);
        Play.Frames(0.1f);

        if (tier == null)
        {
            Assert.False(shown);
            return;
        }
        Transform dan = UIRiseRank.instance.transform;
        Assert.Equal(rise, dan.Find("DanUp").gameObject.activeSelf);
        Assert.Equal(!rise, dan.Find("DanIcon").gameObject.activeSelf);
        Assert.Equal(tier, dan.Find((rise ? "DanUp" : "DanIcon") + "/textbg/Text").GetComponent<Text>().text);
        Assert.Equal(stars + (rank == 1 ? 2 : 1), GlobalRankMgr.m_MyRank.m_nTotalScore);
        Assert.Equal(rewards, string.Join(",", GlobalRankMgr.m_MyRank.m_RewardList.Select(r => (int)r.type + "_" + r.reward)));
        Assert.Equal(reward, dan.Find("DanUp/Text").GetComponent<Text>().text);
    }
}
