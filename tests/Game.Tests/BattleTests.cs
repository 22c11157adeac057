using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// A melee room reached from the start: the own fish, and a second player (a raw battle client)
/// whose fish shows on the game; the second player keeps what the server sends it.
/// </summary>
public class Melee : IDisposable
{
    public readonly ServerHost m_Host;
    public readonly MsgHandler m_Conn = new MsgHandler();
    public readonly List<(int id, byte[] body)> m_Got = new List<(int, byte[])>();
    public Charactor2D_My m_Mine;
    public Charactor2D m_Theirs;
    public int m_nRoleId;

    /// <summary>No monsters (a bite of theirs holds and hides a fish for a while), and items only for the buff and item tests.</summary>
    public Melee() : this(false) { }

    protected Melee(bool items)
    {
        m_Host = Play.Start();
        // The role-info rate limit keeps the last send time across games; this world's time starts at 0.
        typeof(NetMsg_Game).GetField("m_fLastSendPlayerInfoTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        Assert.True(Play.Until(() => UIChooseRole.instance != null, 8));
        Play.Frames(0.1f);
        m_Conn.ConnectServer("127.0.0.1", m_Host.m_nBattlePort, null);
        m_Conn.RegEvent((int)eGameMessage.SMSG_MATCH_ROOM_OK, (id, body) => m_nRoleId = BitConverter.ToInt32(body, 0));
        foreach (eGameMessage id in new[] { eGameMessage.SMSG_ROLE_INFO, eGameMessage.SMSG_PLAYER_HURT, eGameMessage.SMSG_PLAY_ANIMATION })
            m_Conn.RegEvent((int)id, (i, body) => m_Got.Add((i, body)));
        m_Conn.SendMsg((int)eGameMessage.CMSG_MATCH_ROOM, new byte[] { 1, (byte)eFightMode.MELEE });
        EngineLoop.PointerDown(UIChooseRole.instance.transform.Find("gamestar/go/bg").gameObject);
        Assert.True(Until(() => UISelectHero.instance != null && m_nRoleId != 0, 8));
        lock (m_Host.m_Battle.m_Lock)
        {
            BattleServer.Room room = Server(m_nRoleId).m_Room;
            room.m_fMonsterDue = new[] { float.MaxValue, float.MaxValue };
            if (!items)
                room.m_fNextItems = room.m_fNextRelease = room.m_fNextObjects = float.MaxValue;
        }
        Play.Frames(0.1f);
        byte[] name = Encoding.UTF8.GetBytes("Other");
        m_Conn.SendMsg((int)eGameMessage.CMSG_PLAYER_CHOOSE_ROLE, BitConverter.GetBytes(m_nRoleId).Concat(BitConverter.GetBytes(10001))
            .Concat(BitConverter.GetBytes(name.Length)).Concat(name).Concat(BitConverter.GetBytes(-1)).ToArray());
        EngineLoop.Click(UISelectHero.instance.transform.Find("go").gameObject);
        Assert.True(Until(() => (m_Mine = UIBattle.instance.m_MyRole) != null && (m_Theirs = PlayerMgr.instance.FindPlayer(m_nRoleId)) != null));
        // Apart from the own fish (they may have been born at one point), within sight.
        Info(m_Mine.transform.position + Vector3.right * (m_Mine.transform.position.x > 0 ? -15 : 15), 100, 10);
    }

    public bool Until(Func<bool> done, float seconds = 5)
    {
        return Play.Until(() => { m_Conn.Update(); return done(); }, seconds);
    }

    public void Frames(float seconds)
    {
        Until(() => false, seconds);
    }

    /// <summary>The second player's role info as NetMsg_Game.SendPlayerInfo lays it out: idle, placed at once.</summary>
    public void Info(Vector3 pos, int hp, int exp)
    {
        DataBuffer d = new DataBuffer();
        d.WriteInt32(m_nRoleId);
        d.WriteInt32(0);
        foreach (float f in new[] { 1f, pos.x, pos.y, 0, 0, 0, 0, 0 })
            d.WriteFloat(f);
        d.WriteBool(true);
        d.WriteInt32(hp);
        d.WriteInt32(exp);
        m_Conn.SendMsg((int)eGameMessage.CMSG_ROLE_INFO, d.GetBuffer(), d.GetPos());
    }

    /// <summary>What the second player got under the id.</summary>
    public IEnumerable<byte[]> Got(eGameMessage id)
    {
        return m_Got.Where(g => g.id == (int)id).Select(g => g.body);
    }

    public BattleServer.Player Server(int roleId)
    {
        lock (m_Host.m_Battle.m_Lock)
            return m_Host.m_Battle.m_Players.Find(p => p.m_nRoleId == roleId);
    }

    public void Dispose()
    {
        m_Conn.CloseSocket();
    }
}

// Jobs 14, 15, 16, 20 and 26: steering and sync, skills, bites and growth, the round's time and
// ranks, ping and FPS, each from the start with a second player in the melee room.
public class BattleTests
{
    static GameObject Ui(string path)
    {
        return UIBattle.instance.transform.Find(path).gameObject;
    }

    static void Press(string button)
    {
        EngineLoop.PointerDown(Ui("liveUI/contains/" + button));
        EngineLoop.PointerUp(Ui("liveUI/contains/" + button));
    }

    [Fact]
    public void TheJoystickTurnsTheSwimmingFishTheOtherSeesItATapStopsAndResumesAndFarFishHide()
    {
        using Melee m = new Melee();
        Charactor2D_My mine = m.m_Mine;
        Assert.True(Vector3.Angle(Vector3.right, mine.m_vCurrentDir) < 1);

        // The own fish steers by the server's echo of its input, which comes back a round trip later.
        EngineLoop.Drag(Ui("liveUI/joystick"), new Vector2(0, 100));
        Assert.True(m.Until(() => Vector3.Angle(Vector3.right, mine.m_vCurrentDir) >= 5));
        Assert.InRange(Vector3.Angle(Vector3.right, mine.m_vCurrentDir), 5, 85);
        Vector3 from = mine.transform.position;
        Assert.True(m.Until(() => mine.transform.position.y > from.y + 2));
        Assert.Equal(90, Vector3.Angle(Vector3.right, mine.m_vCurrentDir), 1);
        Func<byte[][]> seen = () => m.Got(eGameMessage.SMSG_ROLE_INFO).Where(b => Int(b, 0) == mine.m_nRoleId).ToArray();
        Assert.True(m.Until(() => seen().Length > 0 && BitConverter.ToSingle(seen().Last(), 16) > BitConverter.ToSingle(seen().First(), 16) + 2));
        Assert.Equal((0f, 1f), (BitConverter.ToSingle(seen().Last(), 20), BitConverter.ToSingle(seen().Last(), 24)));

        // A tap on the water (right of the fish on screen, away from the joystick's half).
        GameObject world = new GameObject("water");
        world.transform.SetParent(mine.transform, false);
        world.transform.localPosition = new Vector3(4, 3, 0);
        // It stops once the echo of the stop is back: a frame in which it does not move.
        EngineLoop.Click(world);
        Vector3? last = null;
        Assert.True(m.Until(() => { bool still = mine.transform.position == last; last = mine.transform.position; return still; }));
        Vector3 stopped = mine.transform.position;
        m.Frames(0.5f);
        Assert.Equal(stopped, mine.transform.position);
        EngineLoop.Click(world);
        Assert.True(m.Until(() => mine.transform.position.y > stopped.y + 1));

        Vector3 near = mine.transform.position + Vector3.right * 3;
        m.Info(near, 100, 10);
        Assert.True(m.Until(() => Vector3.Distance(m.m_Theirs.transform.position, near) < 0.01f));
        Assert.True(m.m_Theirs.m_pModelHolder.gameObject.activeSelf);
        m.Info(mine.transform.position + Vector3.right * (mine.transform.position.x > 0 ? -25 : 25), 100, 10);
        Assert.True(m.Until(() => !m.m_Theirs.m_pModelHolder.gameObject.activeSelf));
        Assert.False(m.m_Theirs.m_bVisable);

        // A finger held on the joystick that moves out of its half of the screen no longer steers.
        GameObject finger = new GameObject("finger");
        finger.transform.SetParent(Ui("liveUI/joystick").transform, false);
        finger.transform.localPosition = new Vector3(1, 1, 0);
        EngineLoop.PointerDown(finger);
        m.Frames(0.1f);
        Assert.NotEqual(Vector2.zero, JoyStick.instance.Dir);
        EngineLoop.PointerDown(world);
        m.Frames(0.1f);
        Assert.Equal(Vector2.zero, JoyStick.instance.Dir);
        EngineLoop.PointerUp(world);
    }

    [Fact]
    public void SprintWaitsForGrowthBeyondTheFirstLevelSizeAndSkillsCostWithCoolDownsAndReachTheOther()
    {
        using Melee m = new Melee();
        Charactor2D_My mine = m.m_Mine;
        mine.m_vAutoDir = Vector2.zero;
        m.Frames(0.2f);
        Press("btSkill2");
        m.Frames(0.1f);
        Assert.False(mine.IsRunning());
        Assert.Equal(100, mine.m_fMp);

        mine.AddHp(30, null, 130);
        Assert.True(m.Until(() => mine.m_fSizeScale > 1));
        Press("btSkill2");
        m.Frames(0.1f);
        Assert.True(mine.IsRunning());
        Assert.InRange(mine.m_fMp, 80, 83);
        Assert.True(m.Until(() => m.Got(eGameMessage.SMSG_PLAY_ANIMATION).Select(ProtobufHelper.DeSerialize<EatGameMsg.MsgMotionState>)
            .Any(s => s.m_nRoleId == mine.m_nRoleId && s.state == (int)Charactor2D.eMotionState.Run && s.actionName == "Sprint")));

        // A skill without a related one counts its cool-down from the game's time 0 at the earliest (8 s here).
        m.Frames(0.5f);
        Assert.True(m.Until(() => Time.time > 8));
        Press("btSkill3");
        Assert.Equal("Skill1", mine.m_CurrActionName);
        Assert.InRange(mine.m_fSp, 50, 51);
        m.Frames(0.6f);
        Press("btSkill3");
        Assert.InRange(mine.m_fSp, 52, 55);
        mine.FindSkill(1101).m_fLastUseTime -= 8;
        Press("btSkill3");
        Assert.InRange(mine.m_fSp, 2, 5);
        Text wait = Ui("liveUI/contains/btSkill3/Text").GetComponent<Text>();
        Assert.True(m.Until(() => wait.text == "10" || wait.text == "9"));
    }

    [Fact]
    public void ABiteOnATouchingFishLowersItsHpOnBothClientsAndGrowsTheBiter()
    {
        using Melee m = new Melee();
        Charactor2D_My mine = m.m_Mine;
        mine.m_vAutoDir = Vector2.zero;
        m.Frames(0.2f);
        m.Info(mine.transform.position + Vector3.right, 100, 10);
        Assert.True(m.Until(() => mine.m_AttackTargetList.Contains(m.m_Theirs)));
        Assert.Equal(100, m.Server(m.m_nRoleId).m_nHp);

        Press("btSkill1");
        Assert.True(m.Until(() => m.m_Theirs.m_nHp == 70 && mine.m_nHp == 130));
        Assert.True(m.Until(() => m.Got(eGameMessage.SMSG_PLAYER_HURT).Any()));
        byte[] hurt = m.Got(eGameMessage.SMSG_PLAYER_HURT).Single();
        Assert.Equal((m.m_nRoleId, mine.m_nRoleId, -30, -30, 70, 130), (Int(hurt, 0), Int(hurt, 5), Int(hurt, 10), Int(hurt, 14), Int(hurt, 22), Int(hurt, 26)));
        Text[] texts = UIBattle.instance.transform.Find("playerTextRoot").GetComponentsInChildren<Text>().Where(t => t.name == "Text-").ToArray();
        Assert.Equal(new[] { "-30", "30" }, texts.Select(t => t.text));
        Assert.True(m.Until(() => Mathf.Abs(mine.m_pModelHolder.localScale.x - 1.03f) < 0.001f));
        Assert.Equal(1, mine.m_nLevel);

        // The other bites back as NetMsg_Game.SendPlayerHurt lays it out (exp, then damage): all my hp.
        m.m_Conn.SendMsg((int)eGameMessage.CMSG_PLAYER_HURT, BitConverter.GetBytes(m.m_nRoleId).Concat(new byte[] { 1 })
            .Concat(BitConverter.GetBytes(mine.m_nRoleId)).Concat(new byte[] { 1 }).Concat(new[] { 130, 500, 0 }.SelectMany(BitConverter.GetBytes)).ToArray());
        Assert.True(m.Until(() => mine.m_nHp == 0 && m.m_Theirs.m_nHp == 200));
        Text tips = null;
        Assert.True(m.Until(() => (tips = GameObject.Find("UI_Dietips")?.transform.Find("tipsText").GetComponent<Text>()) != null && tips.text != "", 3));
        Assert.Contains(">Other<", tips.text);
    }

    [Fact]
    public void TheRoundCountsDownFlashesAndCountsTheLastTenWhileRanksAndTheMiniMapFollowExperience()
    {
        using Melee m = new Melee();
        Text time = Ui("Image/Text_record").GetComponent<Text>();
        Assert.True(m.Until(() => UIBattle.instance.LeftTime < BattleServer.MELEE_ROUND));
        Assert.InRange(UIBattle.instance.LeftTime, BattleServer.MELEE_ROUND - 10, BattleServer.MELEE_ROUND - 1);
        Assert.StartsWith("01:", time.text);

        m.Info(m.m_Theirs.transform.position, 400, 500);
        string me = m.m_Mine.GetName();
        Transform ranks = Ui("MeleeMode/ranking").transform;
        Assert.True(m.Until(() => ranks.Find("1").GetComponent<Text>().text == "     Other"));
        Assert.Equal("     " + me, ranks.Find("2").GetComponent<Text>().text);
        Assert.Equal("", ranks.Find("3").GetComponent<Text>().text);
        Assert.Equal("     " + me, ranks.Find("11").GetComponent<Text>().text);
        Assert.Equal("SettlementNO2", ranks.Find("11/Image").GetComponent<Image>().sprite.name);
        Image[] icons = MiniMap.instance.GetComponentsInChildren<Image>().Where(i => i.name == "FishImage(Clone)").ToArray();
        Assert.Equal("minimapNO1", Assert.Single(icons).sprite.name);
        // The battle scene's minimap camera follows the main camera at four times its size, without enemies and the dead.
        Camera mini = GameObject.Find("/MiniMapCamera").GetComponent<Camera>(), main = Camera.main;
        Assert.Equal((main.transform.position, main.orthographicSize * 4), (mini.transform.position, mini.orthographicSize));
        Assert.Equal(1 << LayerMask.NameToLayer("PlayerInMainMap"), mini.cullingMask & (1 << LayerMask.NameToLayer("PlayerInMainMap") | 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("DeadBody")));

        BattleServer.Room room = m.Server(m.m_nRoleId).m_Room;
        lock (m.m_Host.m_Battle.m_Lock)
            room.m_fTime = BattleServer.MELEE_ROUND - 26;
        Assert.True(m.Until(() => time.color == Color.red));
        Assert.True(time.transform.parent.gameObject.activeSelf);
        lock (m.m_Host.m_Battle.m_Lock)
            room.m_fTime = BattleServer.MELEE_ROUND - 9;
        Text count = Ui("CountDown").GetComponent<Text>();
        Assert.True(m.Until(() => count.gameObject.activeSelf));
        Assert.Equal(((int)UIBattle.instance.LeftTime).ToString(), count.text);
        Assert.False(time.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void ThePingAndFpsShowInTheBattleScreenAndEveryMinuteGoToAnalytics()
    {
        using Melee m = new Melee();
        Text ping = Ui("Debug_Text").GetComponent<Text>();
        Text fps = Ui("FPS").GetComponent<Text>();
        Assert.True(m.Until(() => ping.text.StartsWith("网络延迟:") && fps.text != ""));
        Assert.InRange(double.Parse(ping.text.Substring(5)), 1, 500);
        Assert.InRange(float.Parse(fps.text), 10, 200);
        m.Frames(1.2f);

        lock (DCEvent.m_Events)
            DCEvent.m_Events.Clear();
        EngineLoop.Frame(61);
        string report = (string)DCEvent.m_Events.Single(e => e.Key == "report1").Value;
        Assert.Matches(@"^AverFPS:\d+, MaxFPS:\d+, MinFPS:\d+, AverPing:0\.\d+, MaxPing:0\.\d+, MinPing:0\.\d+$", report);
        Dictionary<string, string> values = (Dictionary<string, string>)DCEvent.m_Events.Single(e => e.Key == "report2").Value;
        Assert.Equal(new[] { "AverFPS", "MaxFPS", "MinFPS", "AverPing", "MaxPing", "MinPing" }, values.Keys);
    }
}

// The rules the battle jobs rest on, on the fish of one melee room.
public class BattleRuleTests : IClassFixture<Melee>
{
    readonly Melee m;
    readonly Charactor2D_My mine;

    public BattleRuleTests(Melee melee)
    {
        m = melee;
        mine = m.m_Mine;
        // Each test starts from a level-1 fish at rest, its buffs over.
        mine.m_vAutoDir = Vector2.zero;
        Assert.True(m.Until(() => mine.GetComponents<Buff>().Length == 0 && !mine.IsAttacking() && !mine.IsRunning()));
        mine.m_nHp = 100;
        mine.LifeChanged(true);
    }

    // A step turns the fish by 90° a second over the hero's turnspeed (0.5 at level 1, 0.55 at level
    // 2), times its rotate ratio, and snaps within about 8°; the scene's edges (60 by 40) hold it.
    [Theory]
    [InlineData(100, 1f, 90f, 18f)]
    [InlineData(100, 0.5f, 90f, 9f)]
    [InlineData(220, 1f, 90f, 16.36f)]
    [InlineData(100, 1f, 5f, 5f)]
    public void TheFishTurnsAtItsTurnRateAndStaysInTheScene(int hp, float ratio, float from, float turned)
    {
        mine.m_nHp = hp;
        mine.LifeChanged(true);
        mine.transform.position = new Vector3(29.9f, 19.95f, 0);
        // The joystick held up makes the fish turn (its first frame finds the stick, the second turns it).
        EngineLoop.Drag(UIBattle.instance.transform.Find("liveUI/joystick").gameObject, new Vector2(0, 100));
        EngineLoop.Frame(0.001f);
        EngineLoop.Frame(0.001f);
        mine.m_vCurrentDir = Quaternion.Euler(0, 0, -from) * Vector3.up;
        mine.m_fRotateSpeedRatio = ratio;
        EngineLoop.Frame(0.1f);
        mine.m_fRotateSpeedRatio = 1;
        Assert.Equal(turned, from - Vector3.Angle(Vector3.up, mine.m_vCurrentDir), 1);
        m.Frames(0.3f);
        Assert.Equal(20, mine.transform.position.y);
        Assert.InRange(mine.transform.position.x, 29.9f, 30);
    }

    // A bite (skill 1003, damage 30) on a fish in the attack box: the bitten fish loses the damage times the biter's hero damage and skill ratio
    // and its own be-attacked ratio, at most its hp, then less its debuff share; the biter gains damage times
    // its damageexperience, skill ratio and attack ratio (and critical value on a critical), at most
    // the bitten hp; a dodge makes both 0.
    [Theory]
    [InlineData(1f, 1f, 1f, 0f, 0f, 0f, 100, 30, 30)]
    [InlineData(1.5f, 1f, 1f, 0f, 0f, 0f, 100, 45, 45)]
    [InlineData(1f, 2f, 1f, 0f, 0f, 0f, 100, 60, 30)]
    [InlineData(1f, 1f, 2f, 0f, 0f, 0f, 100, 30, 60)]
    [InlineData(1f, 1f, 1f, 1f, 0f, 0f, 100, 30, 90)]
    [InlineData(1f, 1f, 1f, 0f, 0.25f, 0f, 100, 22, 30)]
    [InlineData(1f, 1f, 1f, 0f, 0f, 1f, 100, 0, 0)]
    [InlineData(1f, 1f, 1f, 0f, 0f, 0f, 20, 20, 20)]
    public void ABiteCostsAndEarnsByTheDamageFormula(float skill, float beAttacked, float attack, float critical,
        float debuff, float dodge, int hp, int lost, int earned)
    {
        Charactor2D theirs = m.m_Theirs;
        m.Info(theirs.transform.position, hp, 10);
        Assert.True(m.Until(() => m.Server(m.m_nRoleId).m_nHp == hp && theirs.m_nHp == hp));
        int hurts = m.Got(eGameMessage.SMSG_PLAYER_HURT).Count();
        (mine.m_fSkillRatio, theirs.m_fBeAttackedRatio, mine.m_fAttackRatio) = (skill, beAttacked, attack);
        (mine.m_fCritialRatio, mine.m_fCritialValue) = (critical, 3f);
        (theirs.m_fDebuffRatio, theirs.m_fDodgeRatio) = (debuff, dodge);

        mine.m_AttackTargetList.Add(theirs);
        mine.UseSkill(1003);
        (mine.m_fSkillRatio, theirs.m_fBeAttackedRatio, mine.m_fAttackRatio, mine.m_fCritialRatio) = (1, 1, 1, 0);
        (theirs.m_fDebuffRatio, theirs.m_fDodgeRatio) = (0, 0);
        Assert.True(m.Until(() => m.Got(eGameMessage.SMSG_PLAYER_HURT).Count() > hurts));
        byte[] hurt = m.Got(eGameMessage.SMSG_PLAYER_HURT).Last();
        Assert.Equal((-lost, -earned, hp - lost), (Int(hurt, 10), Int(hurt, 14), Int(hurt, 22)));
    }

    // Hp picks the level row of the hero whose life band holds it (none below the first: the level
    // stays), size goes between the row's and the next row's, from the first to the last row's size;
    // a level change sets the camera size. Without changeNow the refresh waits a third of a second.
    [Theory]
    [InlineData(150, 1, 1.05f, 6f)]
    [InlineData(220, 2, 1.1133f, 6f)]
    [InlineData(400, 3, 1.225f, 7f)]
    [InlineData(2800, 10, 1.9f, 10f)]
    [InlineData(5000, 10, 1.9f, 10f)]
    [InlineData(70, 1, 1f, 6f)]
    public void TheLevelAndSizeComeFromHp(int hp, int level, float size, float camera)
    {
        Camera main = Camera.main;
        mine.m_nHp = hp;
        mine.LifeChanged();
        m.Frames(0.1f);
        Assert.Equal(1, mine.m_nLevel);
        Assert.True(m.Until(() => mine.m_nLevel == level && Mathf.Abs(mine.m_fSizeScale - size) < 0.001f));
        Assert.Equal(camera, main.orthographicSize);
        mine.LifeChanged(true);
        Assert.Equal(size, mine.m_pModelHolder.localScale.x, 3);
    }

    // A skill waits for its (and its related skill's) cool-down and needs its energy and skill
    // points; while one acts, only a skill of a higher priority takes over.
    [Fact]
    public void SkillsCheckCoolDownEnergySkillPointsAndPriority()
    {
        m.Frames(1);
        Assert.Null(mine.CheckCanUseSkill(1001));
        mine.FindSkill(1003).m_fLastUseTime = Time.time - 0.05f;
        Assert.Equal("CD冷却中", mine.CheckCanUseSkill(1001));
        mine.FindSkill(1003).m_fLastUseTime = Time.time - 0.9f;
        Assert.Null(mine.CheckCanUseSkill(1001));
        mine.m_fMp = 19;
        Assert.Equal("能量不足", mine.CheckCanUseSkill(1002));
        mine.m_fSp = 49;
        Assert.Equal("技能点不足", mine.CheckCanUseSkill(1101));
        (mine.m_fMp, mine.m_fSp) = (100, 100);

        mine.UseSkill(1003);
        Assert.Equal(Charactor2D.eMotionState.Attack, mine.m_MotionState);
        mine.UseSkill(1001);
        Assert.Equal(1003, mine.m_nCurrentSkillId);
        mine.UseSkill(1002);
        Assert.Equal((1002, Charactor2D.eMotionState.Run), (mine.m_nCurrentSkillId, mine.m_MotionState));
        mine.UseSkill(1101);
        Assert.Equal((1002, 100f), (mine.m_nCurrentSkillId, mine.m_fSp));
    }
}
