/*
 * Tests the path from a found match to hero select and into battle, using a started game and its
 * server host. ToLobby waits for the lobby and swaps GlobalRankMgr.m_MyRank for a rank without
 * rewards, storing the old one, and Dispose, which xUnit runs after each test, puts the old rank
 * back and deletes the AddRankRewardTime key. Other is a raw battle client that fills a melee room
 * alongside the local player. Its handlers run only when its connection is updated, so every wait
 * that needs its messages goes through Until with that Other. Match presses the mode button and
 * waits for hero select, and ChooseWithGo presses go and returns the own fish once it exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 12 and 13: a match found opens hero select; choosing a hero brings the own and the other players' fish.
public class MatchTests : IDisposable
{
    // Each test starts with a rank without rewards and leaves the rank as it found it.
    GlobalRank m_SavedRank;

    /// <summary>
    /// xUnit makes a new instance for every test and calls Dispose after it, so each test starts
    /// from the rank it replaced.
    /// </summary>
    public void Dispose()
    {
        // The old rank is restored only when ToLobby ran and stored one.
        if (m_SavedRank != null)
            GlobalRankMgr.m_MyRank = m_SavedRank;
        PlayerPrefs.DeleteKey("AddRankRewardTime");
    }

    /// <summary>A second player in a melee room: a raw battle client, keeping the role ids of the choices relayed to it.</summary>
    class Other : IDisposable
    {
        public readonly MsgHandler m_Conn = new MsgHandler();
        /// <summary>
        /// The role id the server gives this client, read from the first four bytes of
        /// SMSG_MATCH_ROOM_OK.
        /// </summary>
        public int m_nRoleId;
        /// <summary>
        /// Role ids from every relayed choice in the order they arrive, duplicates included, so a
        /// test can count how often a choice went out.
        /// </summary>
        public readonly List<int> m_Chosen = new List<int>();

        /// <summary>
        /// Connects and requests a melee room with the body { 1, MELEE }, then waits up to 8 s,
        /// updating this connection, until the room-complete message sets inRoom.
        /// </summary>
        public Other(ServerHost host)
        {
            bool inRoom = false;
            m_Conn.ConnectServer("127.0.0.1", host.m_nBattlePort, null);
            m_Conn.RegEvent((int)eGameMessage.SMSG_MATCH_ROOM_OK, (id, body) => m_nRoleId = BitConverter.ToInt32(body, 0));
            m_Conn.RegEvent((int)eGameMessage.SMSG_MATCH_ROOM_COMPLETE, (id, body) => inRoom = true);
            m_Conn.RegEvent((int)eGameMessage.SMSG_PLAYER_CHOOSE_ROLE, (id, body) => m_Chosen.Add(BitConverter.ToInt32(body, 0)));
            m_Conn.SendMsg((int)eGameMessage.CMSG_MATCH_ROOM, new byte[] { 1, (byte)eFightMode.MELEE });
            Assert.True(Until(() => inRoom, this, 8));
        }

        /// <summary>The choice as NetMsg_Game.SendChooseRole lays it out: role, template, name length and bytes, skin.</summary>
        public void Choose(int template, string name)
        {
            // The length field counts UTF-8 bytes, not characters: "Other" is 5 bytes, so its body
            // is 4 + 4 + 4 + 5 + 4 = 21 bytes, ending with -1 in the skin field.
            byte[] n = Encoding.UTF8.GetBytes(name);
            byte[] body = BitConverter.GetBytes(m_nRoleId).Concat(BitConverter.GetBytes(template)).Concat(BitConverter.GetBytes(n.Length))
                .Concat(n).Concat(BitConverter.GetBytes(-1)).ToArray();
            m_Conn.SendMsg((int)eGameMessage.CMSG_PLAYER_CHOOSE_ROLE, body);
        }

        /// <summary>
        /// Closing the socket when the test's using block ends drops this client from the room.
        /// </summary>
        public void Dispose() { m_Conn.CloseSocket(); }
    }

    static bool Until(Func<bool> done, Other other, float seconds = 5)
    {
        // Each poll updates the Other's connection before checking, because its handlers run only
        // then; with no Other it only checks.
        return Play.Until(() => { other?.m_Conn.Update(); return done(); }, seconds);
    }

    ServerHost ToLobby()
    {
        ServerHost host = Play.Start();
        Assert.True(Play.Until(() => UIChooseRole.instance != null));
        Play.Frames(0.1f);
        // The rank is swapped after the lobby has opened, and hero select reads it only once a
        // match is pressed.
        m_SavedRank = GlobalRankMgr.m_MyRank;
        GlobalRankMgr.m_MyRank = new GlobalRank(1, 0, "me", "", 0);
        return host;
    }

    /// <summary>Presses melee (on pointer down) or battle royale (on click) in the lobby and waits for hero select.</summary>
    static Transform Match(eFightMode mode, Other other = null)
    {
        Transform lobby = UIChooseRole.instance.transform;
        if (mode == eFightMode.MELEE)
            EngineLoop.PointerDown(lobby.Find("gamestar/go/bg").gameObject);
        else
            EngineLoop.Click(lobby.Find("BattleRoyaleMode/go/bg").gameObject);
        // Waits up to 8 s for hero select, updating the Other meanwhile so the room can fill.
        Assert.True(Until(() => UISelectHero.instance != null, other, 8));
        Play.Frames(0.1f);
        return UISelectHero.instance.transform;
    }

    static IEnumerable<Vector3> BornPoints()
    {
        // The spawn positions of the melee scene; this works only while /Scene_MELEE is loaded.
        Transform born = GameObject.Find("/Scene_MELEE/BornPoint").transform;
        return Enumerable.Range(0, born.childCount).Select(i => born.GetChild(i).position);
    }

    static Charactor2D_My ChooseWithGo(Other other = null)
    {
        EngineLoop.Click(UISelectHero.instance.transform.Find("go").gameObject);
        // m_MyRole is set once the own fish has been made, which is how the press of go is known
        // to have worked.
        Assert.True(Until(() => UIBattle.instance.m_MyRole != null, other));
        return UIBattle.instance.m_MyRole;
    }

    [Fact]
    public void MatchFoundOpensHeroSelectWithSkinsAndCountdownAndBackLeavesForASecondMatch()
    {
        ServerHost host = ToLobby();
        // Hero select's "back": the lobby again, and the room left.
        void Back()
        {
            EngineLoop.Click(UISelectHero.instance.transform.Find("back").gameObject);
            // Back counts as done only when the lobby is open again, hero select is gone and the
            // server has no room left.
            Assert.True(Play.Until(() => UIChooseRole.instance != null && UISelectHero.instance == null && host.m_Battle.m_Rooms.Count == 0));
            Play.Frames(0.1f);
        }
        Transform ui = Match(eFightMode.MELEE);

        Assert.True(UIChooseRole.instance == null);
        // A melee match sets the scene width to 60 and a battle-royale match to 100, and each
        // loads only its own scene and battle panel.
        Assert.Equal(60f, GameUtil.m_fSceneWidth);
        Assert.True(GameObject.Find("/Scene_MELEE") != null && GameObject.Find("/Scene_ESCAPE") == null);
        Assert.True(UIBattle.instance.transform.Find("MeleeMode").gameObject.activeSelf);
        // With a rank that has no rewards, hero select offers only hero 10001 with the single skin
        // 1001, both selected.
        Toggle hero = Assert.Single(ui.Find("Role").GetComponentsInChildren<Toggle>());
        Assert.True(hero.isOn);
        Assert.Equal("10001", hero.transform.Find("id").GetComponent<Text>().text);
        UISkinItem skin = Assert.Single(ui.Find("Skin").GetComponentsInChildren<UISkinItem>());
        Assert.Equal(1001, skin.skinId);
        Assert.True(skin.GetComponent<Toggle>().isOn);
        Assert.Equal("经典", ui.Find("roleBody/Text").GetComponent<Text>().text);
        Text countDown = ui.Find("CountDown/Text").GetComponent<Text>();
        // The countdown text is a whole number, and it must fall within 2 s.
        int first = int.Parse(countDown.text);
        Assert.True(Play.Until(() => int.Parse(countDown.text) < first, 2));

        Back();
        Match(eFightMode.ESCAPE);

        Assert.Equal(100f, GameUtil.m_fSceneWidth);
        Assert.True(GameObject.Find("/Scene_ESCAPE") != null && GameObject.Find("/Scene_MELEE") == null);
        Assert.True(UIBattle.instance.transform.Find("EscapeMode").gameObject.activeSelf);

        // Back again and a second battle-royale match: one set of mock fish waits (the round's start destroys one).
        Back();
        Match(eFightMode.ESCAPE);
        // After two battle-royale matches only one MockPlayerMgr exists, and a melee match
        // afterwards has none.
        Assert.Single(GameObject.FindObjectsOfType<MockPlayerMgr>());

        // Back and a melee match: no mock fish in it.
        Back();
        Match(eFightMode.MELEE);
        Assert.Empty(GameObject.FindObjectsOfType<MockPlayerMgr>());
    }

    [Fact]
    public void ChoosingAHeroBringsTheOwnFishUnderTheCameraAndTheOtherPlayersFishWithNames()
    {
        ServerHost host = ToLobby();
        using Other other = new Other(host);
        // The other player chooses before the local match is pressed, and its fish must still
        // appear once hero select opens.
        other.Choose(15001, "Other");
        Match(eFightMode.MELEE, other);

        Charactor2D theirs = null;
        // Assigning inside the condition keeps the fish that was found for the checks below.
        Assert.True(Until(() => (theirs = PlayerMgr.instance.FindPlayer(other.m_nRoleId)) != null, other));
        Charactor2D_My mine = ChooseWithGo(other);
        // The own fish starts within 1 unit of a born point, and the other fish within 0.01.
        Assert.Contains(BornPoints(), p => Vector3.Distance(p, mine.transform.position) < 1);
        Assert.Contains(BornPoints(), p => Vector3.Distance(p, theirs.transform.position) < 0.01f);
        Play.Frames(0.2f);

        Assert.IsType<Charactor2D>(theirs);
        Assert.Equal(15001, theirs.m_nTemplateId);
        Assert.Equal(1, theirs.m_nLevel);
        // The other fish (template 15001) has model scale 0.9, while the own 10001 has 1.0.
        Assert.Equal(0.9f, theirs.m_pModelHolder.localScale.x, 3);
        Assert.Equal(10001, mine.m_nTemplateId);
        Assert.Equal(1.0f, mine.m_pModelHolder.localScale.x, 3);
        Assert.True(UISelectHero.instance == null);
        MyFollowTarget camera = GameObject.FindObjectOfType<MyFollowTarget>();
        // The camera follows the own fish and sits over it in x and y to three decimals.
        Assert.Same(mine.transform, camera.target);
        Assert.Equal(mine.transform.position.x, camera.transform.position.x, 3);
        Assert.Equal(mine.transform.position.y, camera.transform.position.y, 3);
        string myName = PureSingleton<LocalDataMgr>.instance.GetString("PlayerName");
        // Passing true includes inactive labels, so the own label also has to be checked for being
        // active.
        Text[] names = UIBattle.instance.transform.Find("playerTextRoot").GetComponentsInChildren<Text>(true);
        Assert.Contains(names, t => t.text.StartsWith(myName) && t.gameObject.activeSelf);
        Assert.Contains(names, t => t.text.StartsWith("Other"));
        // The own choice must be relayed to the other client as well.
        Assert.True(Until(() => other.m_Chosen.Contains(mine.m_nRoleId), other));
    }

    // A rank reward "2_<skin>" shows that skin and "1_<hero>" that hero; a skin rewarded today
    // ("AddRankRewardTime" holds "<skin>_1_<date>") stays locked until the next day.
    [Theory]
    [InlineData("", false, false)]
    [InlineData("2_1002,1_15", true, false)]
    [InlineData("2_1002,1_15", true, true)]
    public void RankRewardsUnlockHeroesAndSkinsAndASkinRewardedTodayShowsLocked(string rewards, bool shown, bool today)
    {
        ToLobby();
        GlobalRankMgr.m_MyRank = new GlobalRank(1, 0, "me", rewards, 0);
        // A value like "1002_1_" plus today's date in yyyy-MM-dd marks skin 1002 as rewarded
        // today; an empty string marks nothing.
        PureSingleton<LocalDataMgr>.instance.SetString("AddRankRewardTime", today ? "1002_1_" + DateTime.Today.ToString("yyyy-MM-dd") : "");
        Transform ui = Match(eFightMode.MELEE);

        // The reward "1_15" makes hero15 visible, and "2_1002" makes skin 1002 visible.
        Assert.Equal(shown, ui.Find("Role/hero15").gameObject.activeSelf);
        // Passing true includes inactive items, so skin 1002 is found even when hidden.
        UISkinItem skin = ui.Find("Skin").GetComponentsInChildren<UISkinItem>(true).Single(s => s.skinId == 1002);
        Assert.Equal(shown, skin.gameObject.activeSelf);
        // The lock shows only for the skin rewarded today, and that skin's toggle is neither on
        // nor enabled; without today's mark a shown skin is on and enabled.
        Assert.Equal(today, skin.transform.Find("Lock").gameObject.activeSelf);
        Assert.Equal(shown && !today, skin.GetComponent<Toggle>().isOn);
        Assert.Equal(shown && !today, skin.GetComponent<Toggle>().enabled);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheChoiceGoesOutOnceWhetherGoIsPressedTwiceOrAfterTheCountdownChoseOrTheCountdownEndsAfterGo(bool countdownFirst)
    {
        ServerHost host = ToLobby();
        using Other other = new Other(host);
        Transform ui = Match(eFightMode.MELEE, other);

        // With countdownFirst, 10.5 s of frames lets the countdown run out before go is pressed;
        // otherwise go is pressed twice. Either way 10.5 s more pass after the last press.
        if (countdownFirst)
            EngineLoop.Frame(10.5f);
        else
            EngineLoop.Click(ui.Find("go").gameObject);
        EngineLoop.Click(ui.Find("go").gameObject);
        // The countdown ends after go.
        EngineLoop.Frame(10.5f);
        Assert.True(Until(() => UIBattle.instance.m_MyRole != null, other));
        // The condition is never true, so this only updates the Other for 0.5 s to let any late
        // duplicate choice arrive; the result is not used.
        Until(() => false, other, 0.5f);

        // Exactly one choice, carrying the own role id, reached the other client.
        Assert.Equal(new[] { UIBattle.instance.m_nRoleId }, other.m_Chosen);
    }

    [Fact]
    public void AChoiceRelayedAgainIsIgnoredAndOnlyTheOwnRoleIdMakesTheSteeredFish()
    {
        ServerHost host = ToLobby();
        Match(eFightMode.MELEE);
        // The own fish exists before the other client joins, and the other client then sends the
        // same choice twice.
        Charactor2D_My mine = ChooseWithGo();
        using Other other = new Other(host);
        other.Choose(15001, "Other");
        other.Choose(15001, "Other");

        Assert.True(Until(() => PlayerMgr.instance.FindPlayer(other.m_nRoleId) != null, other));
        // Another 0.5 s of updates lets the repeated choice arrive before counting.
        Until(() => false, other, 0.5f);

        Charactor2D theirs = PlayerMgr.instance.FindPlayer(other.m_nRoleId);
        // The repeated choice makes no extra player: two in all, and only one steered fish of type
        // Charactor2D_My.
        Assert.Equal(2, PlayerMgr.instance.GetAllPlayer().Count);
        Assert.Single(GameObject.FindObjectsOfType<Charactor2D_My>());
        Assert.IsType<Charactor2D>(theirs);
        // The other player's fish has mass 1000 and a zero auto direction, and the camera stays on
        // the own fish.
        Assert.Equal(1000, theirs.GetComponent<Rigidbody>().mass);
        Assert.Equal(Vector2.zero, theirs.m_vAutoDir);
        Assert.Same(mine.transform, GameObject.FindObjectOfType<MyFollowTarget>().target);
        Assert.Contains(mine.m_nRoleId, other.m_Chosen);

        // A choice of another hero replaces the fish.
        other.Choose(10001, "Other");
        // A choice with another template swaps the fish; afterwards there are still two players,
        // and only one object carries that role id.
        Assert.True(Until(() => PlayerMgr.instance.FindPlayer(other.m_nRoleId)?.m_nTemplateId == 10001, other));
        Play.Frames(0.1f);
        Assert.Equal(2, PlayerMgr.instance.GetAllPlayer().Count);
        Assert.Single(GameObject.FindObjectsOfType<Charactor2D>(), c => c.m_nRoleId == other.m_nRoleId);
    }
}
