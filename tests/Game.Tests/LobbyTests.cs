/*
 * Drives the lobby screen end to end through a started game and its local server host, pressing
 * controls the way a player would. Each test first calls Lobby, which clears stored preferences
 * unless asked to keep them, starts recording a fixed set of notifications and waits until the
 * player card is built. Do runs typed input commands and then lets frames pass. Results are read
 * from UI texts found by path, from LocalDataMgr's stored values, from the recorded notifications
 * that Sent lists and from the server host's own player, feedback and rank lists. Tests that call
 * Lobby a second time with keepData check what a restart keeps.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 6 to 11: the lobby (UIChooseRole) and the screens it opens, pressed as the player presses them.
public class LobbyTests
{
    /// <summary>Starts the game (fresh local data unless kept) and waits for the lobby.</summary>
    static ServerHost Lobby(bool keepData = false)
    {
        // Deleting every PlayerPrefs key gives the first-run state the asserts expect, such as the
        // guest id 0 and a newly generated name; keepData skips this so a restart sees what the
        // previous start stored.
        if (!keepData)
            PlayerPrefs.DeleteAll();
        ServerHost host = Play.Start();
        Play.Frames(0.1f);
        // The watch is set again on every Lobby call, and the later notice check after a restart
        // lists only the new entry, so recording starts over here; the lobby already sends one
        // login-reward notification while it opens, which the links test expects to find.
        Noted.Watch("CMD_UITIPS_SHOW", "CMD_SHOW_UI_LOGIN_REWARD", "CMD_SHOW_UI_GAME_TIPS", "CMD_NOTICE_SHOW", "CMD_LOGIN_REWARD_OPEN", "CMD_QUIT_GAME");
        // Waiting for the id text as well as the instance makes sure the card is built before any
        // test reads its texts; the Assert fails the test if Until times out.
        Assert.True(Play.Until(() => UIChooseRole.instance != null && Find("UI_ChooseRole/rank/player/Text_id") != null));
        return host;
    }

    /// <summary>The player's typed commands, then frames for the seconds given.</summary>
    static void Do(float seconds, params string[] lines)
    {
        // All lines run before any frame passes, so a "type" followed by a press in the same call
        // acts on the text just typed.
        foreach (string line in lines)
            Commands.Run(line, 0);
        Play.Frames(seconds);
    }

    static GameObject Find(string path)
    {
        return Commands.Find(path);
    }

    static string TextAt(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    static string[] Sent(string name)
    {
        // A notification without a body becomes "", so one bodiless send reads as new[] { "" };
        // other bodies go through ToString, which is how a notice sent with 0 reads as "0".
        return Noted.All.Where(n => n.Name == name).Select(n => n.Body == null ? "" : n.Body.ToString()).ToArray();
    }

    [Fact]
    public void CardShowsTheKeptFirstNameIconAndIdAndABlockedNameIsRefused()
    {
        Lobby();
        string name = Find("UI_ChooseRole/gamestar/name/Input_Name").GetComponent<InputField>().text;
        JsonData halves = GameUtil.m_pMonster_NameCfg;
        var rows = Enumerable.Range(0, halves.Count);
        // Every left half is paired with every right half of the monster name table (n rows give
        // n*n candidates), and the generated name must be one of these pairs.
        Assert.Contains(name, rows.SelectMany(i => rows.Select(j => (string)halves[i]["liftname"] + (string)halves[j]["rightname"])));
        Assert.Equal("游客0", TextAt("UI_ChooseRole/rank/player/Text_name"));
        Assert.Matches("^Prefabs/Icon/[0-3]_b$", LocalDataMgr.instance.GetString("PlayerIcon"));
        Assert.Equal("ID:0", TextAt("UI_ChooseRole/rank/player/Text_id"));

        // The restart keeps PlayerPrefs, so finding the same name proves the first start stored
        // it.
        Lobby(keepData: true);
        Assert.Equal(name, Find("UI_ChooseRole/gamestar/name/Input_Name").GetComponent<InputField>().text);

        // A blocked name (exactly one of the list) shows the warning and no matching starts.
        Do(1, "type UI_ChooseRole/gamestar/name/Input_Name admin", "down UI_ChooseRole/gamestar/go/bg");
        // The warning text object exists only while a name is refused; the empty matching text and
        // the unchanged PlayerName show that matching did not start and nothing was saved.
        Assert.NotNull(Find("UI_ChooseRole/gamestar/name/Text"));
        Assert.Equal("", TextAt("UI_ChooseRole/gamestar/go/MatchingText"));
        Assert.Equal(name, LocalDataMgr.instance.GetString("PlayerName"));

        // The button still works: a name that only holds a blocked word goes on and is kept.
        Do(0, "type UI_ChooseRole/gamestar/name/Input_Name admin鱼", "down UI_ChooseRole/gamestar/go/bg");
        // Nothing waits after the press here, so Until waits for the matching text to appear
        // before the warning and the stored name are checked.
        Assert.True(Play.Until(() => TextAt("UI_ChooseRole/gamestar/go/MatchingText") != ""));
        Assert.Null(Find("UI_ChooseRole/gamestar/name/Text"));
        Assert.StartsWith("匹配中...", TextAt("UI_ChooseRole/gamestar/go/MatchingText"));
        Assert.Equal("admin鱼", LocalDataMgr.instance.GetString("PlayerName"));
    }

    [Fact]
    public void MeleePulsesThenCountsAndBattleRoyaleEnters()
    {
        Lobby();
        // The melee button's transform is kept so its scale can be watched while the press
        // animates it.
        Transform melee = Find("UI_ChooseRole/gamestar/go").transform;

        Do(0, "down UI_ChooseRole/gamestar/go/bg");
        // Within 0.3 s of the pointer going down the button shrinks below 0.9 of its size, and the
        // matching text is still empty at that moment.
        Assert.True(Play.Until(() => melee.localScale.x < 0.9f, 0.3f));
        Assert.Equal("", TextAt("UI_ChooseRole/gamestar/go/MatchingText"));
        // The text counts whole seconds of waiting: "1秒" first, then "2秒" within another 1.5 s,
        // and by then the button is back at scale 1 to three decimals.
        Assert.True(Play.Until(() => TextAt("UI_ChooseRole/gamestar/go/MatchingText") == "匹配中...    1秒"));
        Assert.Equal(1f, melee.localScale.x, 3);
        Assert.Null(Find("UI_ChooseRole/gamestar/go/Text"));
        Assert.True(Play.Until(() => TextAt("UI_ChooseRole/gamestar/go/MatchingText") == "匹配中...    2秒", 1.5f));

        // Battle royale reacts to a click, while melee above reacts to the pointer going down.
        Do(0, "click UI_ChooseRole/BattleRoyaleMode/go/bg");
        Assert.True(Play.Until(() => Find("UI_ChooseRole/BattleRoyaleMode/go/Text") != null && TextAt("UI_ChooseRole/BattleRoyaleMode/go/Text") == "正在进入"));
    }

    [Fact]
    public void TheInviteTipShowsWhileABattleRoyaleRoomWaitsForPlayers()
    {
        ServerHost host = Lobby();
        MsgHandler other = new MsgHandler();
        // A raw second client connects to the host's battle port; the body { 1, ESCAPE } asks for
        // a battle-royale room, which gives the lobby a room waiting for players.
        other.ConnectServer("127.0.0.1", host.m_nBattlePort, null);
        other.SendMsg((int)eGameMessage.CMSG_MATCH_ROOM, new byte[] { 1, (byte)eFightMode.ESCAPE });
        // The tip must be absent before that room exists and must appear within 6 s.
        Assert.Null(Find("UI_ChooseRole/BattleRoyaleMode/tips"));
        Assert.True(Play.Until(() => Find("UI_ChooseRole/BattleRoyaleMode/tips") != null, 6));
        // The room's round starts: the invite is withdrawn.
        lock (host.m_Battle.m_Lock)
            host.m_Battle.m_Rooms.Single().m_fTime = BattleServer.ESCAPE_WAIT;
        // Setting the single room's m_fTime to BattleServer.ESCAPE_WAIT under the battle lock just
        // above ends the room's wait, and the tip must then go within 3 s.
        Assert.True(Play.Until(() => Find("UI_ChooseRole/BattleRoyaleMode/tips") == null, 3));
        other.CloseSocket();
    }

    [Fact]
    public void RenameRefusesATakenNameThenRenamesOnceForGood()
    {
        ServerHost host = Lobby();
        // The modify button on the player card opens the rename screen, whose input and OK button
        // the next line uses.
        Do(0.1f, "click UI_ChooseRole/rank/player/modify");
        Do(0.2f, "type UI_Modifyplayername/Item/newplayername/Input_Name 小丑鱼", "click UI_Modifyplayername/Item/BG/Button_OK");
        Assert.True(Play.Until(() => Sent("CMD_UITIPS_SHOW").Length > 0));
        // Exactly one tip is recorded for the refused name, and neither the card's name nor the
        // modify button changes.
        Assert.Equal(new[] { "名字重复无法修改" }, Sent("CMD_UITIPS_SHOW"));
        Assert.Equal("游客0", TextAt("UI_ChooseRole/rank/player/Text_name"));
        Assert.NotNull(Find("UI_ChooseRole/rank/player/modify"));

        Do(0.1f, "click UI_ChooseRole/rank/player/modify");
        // The typed name has nine characters, and the card and the server both keep only the first
        // seven.
        Do(0.2f, "type UI_Modifyplayername/Item/newplayername/Input_Name 大白鲨啊啊啊啊啊啊", "click UI_Modifyplayername/Item/BG/Button_OK");
        Assert.True(Play.Until(() => Sent("CMD_UITIPS_SHOW").Length > 1));
        // Sent keeps every tip since Lobby was called, so the success tip is the second entry,
        // index 1.
        Assert.Equal("名字修改已成功", Sent("CMD_UITIPS_SHOW")[1]);
        Assert.Equal("大白鲨啊啊啊啊", TextAt("UI_ChooseRole/rank/player/Text_name"));
        // After one rename the modify button and the rename screen are gone, and the restart shows
        // the button stays gone.
        Assert.Null(Find("UI_ChooseRole/rank/player/modify"));
        Assert.Null(Find("UI_Modifyplayername"));
        // The server's lobby player with GUID 0 is the own player, and it now holds the shortened
        // name.
        Assert.Equal("大白鲨啊啊啊啊", host.m_Main.m_LobbyPlayers.Find(p => p.m_GUID == 0).m_sName);

        Lobby(keepData: true);
        Assert.Equal("大白鲨啊啊啊啊", TextAt("UI_ChooseRole/rank/player/Text_name"));
        Assert.Null(Find("UI_ChooseRole/rank/player/modify"));
    }

    [Fact]
    public void FeedbackSendsCategoriesTextAndGmLinesKeepsTheDraftAndTheBarrageToggles()
    {
        ServerHost host = Lobby();
        Do(0.2f, "click UI_ChooseRole/feedback");
        // Each checked category but the last of the list is followed by "|".
        Do(0.2f, "click UI_Feedback/options/option1", "click UI_Feedback/options/option3", "type UI_Feedback/feedback/Input_feedback 鲸鱼太慢 了", "click UI_Feedback/enter/bg");
        // Options toggled and sent earlier are cleared, so this send carries only option2 and no
        // text.
        Do(0.2f, "click UI_Feedback/options/option2", "click UI_Feedback/enter/bg");
        // A text that begins with "*" goes into the server's GM lines instead of its feedback
        // list.
        Do(0.2f, "type UI_Feedback/feedback/Input_feedback *star 12", "click UI_Feedback/enter/bg");
        // The GM line is sent last, so once it has arrived the two feedback entries are in place
        // too.
        Assert.True(Play.Until(() => host.m_Main.m_GMLines.Count > 0));
        // Skip(2) passes over two entries the server's feedback list already holds; each expected
        // string is quickMsg and strMsg joined by one space, and the typed ASCII space reaches the
        // server as U+3000.
        Assert.Equal(new[] { "游戏卡顿|玩法建议 鲸鱼太慢\u3000了", "操作不便| " }, host.m_Main.m_Feedback.Skip(2).Select(f => f.quickMsg + " " + f.strMsg));
        Assert.Equal(new[] { "*star 12" }, host.m_Main.m_GMLines);
        // Sending clears the category toggles.
        Assert.False(Find("UI_Feedback/options/option1").GetComponent<Toggle>().isOn);

        // Leaving through back with text typed keeps it as a draft when the screen opens again.
        Do(0.2f, "type UI_Feedback/feedback/Input_feedback 草稿", "click UI_Feedback/back/Background");
        // 3.5 s gives the barrage time to spawn its texts.
        Do(3.5f, "click UI_ChooseRole/feedback");
        Assert.Equal("草稿", Find("UI_Feedback/feedback/Input_feedback").GetComponent<InputField>().text);
        Transform barrage = Find("UI_Feedback/Barrage").transform;
        // Only children named BarrageText(Clone) count as shown texts; one more child that is not
        // such a clone stays under the barrage.
        string[] shown = Enumerable.Range(0, barrage.childCount).Select(i => barrage.GetChild(i)).Where(t => t.name == "BarrageText(Clone)").Select(t => t.GetComponent<Text>().text).ToArray();
        Assert.Equal(new[] { "鲨鱼太强了", "希望多出几个皮肤" }, shown);

        Do(0.2f, "click UI_Feedback/toggle_Barrage");
        // Toggling the barrage off leaves just that one child; after toggling it on and waiting
        // 3.5 s there are three again, the two texts plus that child.
        Assert.Equal(1, barrage.childCount);
        Do(3.5f, "click UI_Feedback/toggle_Barrage");
        Assert.Equal(3, barrage.childCount);
    }

    [Fact]
    public void SeasonRanksShowTheTopRowsOwnTierTheLeaderboardAndTheRulesPages()
    {
        ServerHost host = Lobby();
        Do(0.5f, "click UI_ChooseRole/Rank");
        // With no stars the own entry shows noRank and neither myRank nor the list's own row.
        Assert.NotNull(Find("UI_Rank/noRank"));
        Assert.Null(Find("UI_Rank/myRank"));
        Assert.Null(Find("UI_Rank/list/me"));
        Do(0.1f, "click UI_Rank/back/Background");

        // The server's own player (GUID 0) is set to 12 stars under the main lock, which puts it
        // third in the ranking.
        lock (host.m_Main.m_Lock)
            host.m_Main.m_LobbyPlayers.Find(p => p.m_GUID == 0).m_nStars = 12;
        Do(0.5f, "click UI_ChooseRole/Rank");
        // The list shows the top five rows and no sixth; the own name is the third row.
        Assert.Equal(new[] { "深海霸主", "小丑鱼", "游客0", "蓝鲸", "河豚" }, Enumerable.Range(1, 5).Select(i => TextAt("UI_Rank/list/List/" + i + "/name")));
        Assert.Null(Find("UI_Rank/list/List/6"));
        // The top row uses the rank4s logo, and the own 12-star tier shows rank3b, the tier name
        // and the star count.
        Assert.Equal("rank4s", Find("UI_Rank/list/List/1/logo/logoimage").GetComponent<Image>().sprite.name);
        Assert.Equal("3", TextAt("UI_Rank/list/me/Text"));
        Assert.Equal("黄金", TextAt("UI_Rank/myRank/logo/Text1"));
        Assert.Equal("12", TextAt("UI_Rank/myRank/logo/Text"));
        Assert.Equal("rank3b", Find("UI_Rank/myRank/logo/logoimage").GetComponent<Image>().sprite.name);
        Assert.Null(Find("UI_Rank/noRank"));

        Do(0.5f, "click UI_Rank/Morebutton");
        Transform rows = Find("UI_RankingList/Scroll View/Viewport/Content").transform;
        Assert.Equal(5, rows.childCount);
        // The third row has the SettlementNO3 image, and the fourth row shows its place as the
        // number text "4".
        Assert.Equal("SettlementNO3", rows.GetChild(2).Find("Text_rank/Image").GetComponent<Image>().sprite.name);
        Assert.Equal("4", rows.GetChild(3).Find("Text_rank").GetComponent<Text>().text);
        Assert.Equal("3", TextAt("UI_RankingList/RankingItemself/Text_rank"));
        // Closing the full list returns to the rank screen, whose about button opens the rules
        // pages.
        Do(0.1f, "click UI_RankingList/back", "click UI_Rank/aboutrank");

        // Lists which of the two arrows and three pages exist, in a fixed order and joined by
        // commas: the first page hides left, the last hides right, and a middle page shows both.
        Func<string> page = () => string.Join(",", new[] { "left", "tips/page1", "tips/page2", "tips/page3", "right" }.Where(p => Find("UI_Aboutrank/" + p) != null));
        Assert.Equal("tips/page1,right", page());
        Do(0, "click UI_Aboutrank/right");
        Assert.Equal("left,tips/page2,right", page());
        Do(0, "click UI_Aboutrank/right");
        Assert.Equal("left,tips/page3", page());
        Do(0, "click UI_Aboutrank/left");
        Assert.Equal("left,tips/page2,right", page());
    }

    [Theory]
    [InlineData(0, null, -1)]
    [InlineData(1, "青铜", 5)]
    [InlineData(5, "青铜", 5)]
    [InlineData(6, "白银", 5)]
    [InlineData(20, "黄金", 10)]
    [InlineData(99, "钻石", 10)]
    public void RankTierIsTheHighestWhoseStarsTheScoreReaches(int score, string tier, int riseNeed)
    {
        // GlobalRank reads its tier from the global m_pRankCfg, so the rank table is loaded from
        // the test's output folder first.
        GameUtil.m_pRankCfg = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Config/game/common/rank.json")));
        GlobalRank rank = new GlobalRank(1, score, "", "", 1);
        // Score 0 finds no tier, so m_pCfg is null and RiseNeedScore is -1; scores 1 and 5 give
        // the first tier and 6 the next, so 6 is the lowest score that reaches that tier's stars.
        Assert.Equal(tier, rank.m_pCfg == null ? null : (string)rank.m_pCfg["rankName"]);
        Assert.Equal(riseNeed, rank.RiseNeedScore);
        // HasGrade must agree with whether a tier row was found for the score.
        Assert.Equal(tier != null, GlobalRankMgr.HasGrade(score));
    }

    [Fact]
    public void LobbyLinksSendTheirNotificationsAndTheQQGroupOpensItsUrl()
    {
        Lobby();
        // The lobby sent one bodiless login-reward-open while opening.
        Assert.Equal(new[] { "" }, Sent("CMD_LOGIN_REWARD_OPEN"));
        StringWriter console = new StringWriter();
        TextWriter was = Console.Out;
        // Console output is captured so the URL the group link opens can be read; the finally
        // restores the old writer even if a command throws.
        Console.SetOut(console);
        try
        {
            // All five inputs run before any frame; Escape is the one that sends the quit
            // notification.
            Do(0.2f, "click UI_ChooseRole/AboutLoginReward/bg", "click UI_ChooseRole/AboutBattle", "click UI_ChooseRole/Notice", "down UI_ChooseRole/QQtipsText/QQ group", "key Escape");
        }
        finally
        {
            Console.SetOut(was);
        }
        Assert.Equal(new[] { "" }, Sent("CMD_SHOW_UI_LOGIN_REWARD"));
        // Clicking the login reward removes its effect object.
        Assert.Null(Find("UI_ChooseRole/AboutLoginReward/effect"));
        Assert.Equal(new[] { "" }, Sent("CMD_SHOW_UI_GAME_TIPS"));
        // The notice opened by its button is sent with 0, and the notice opened at start because
        // of the key is sent with 1.
        Assert.Equal(new[] { "0" }, Sent("CMD_NOTICE_SHOW"));
        Assert.Contains("OpenURL: http://qm.qq.com/cgi-bin/qm/qr?k=", console.ToString());
        Assert.Equal(new[] { "" }, Sent("CMD_QUIT_GAME"));

        // With the OpenNotice key the lobby opens the notice (once) instead of the login reward.
        PlayerPrefs.SetInt("OpenNotice", 1);
        // The earlier "0" entry is gone after this restart, so only the notice sent at start is
        // listed.
        Lobby(keepData: true);
        Assert.Equal(new[] { "1" }, Sent("CMD_NOTICE_SHOW"));
        Assert.Empty(Sent("CMD_LOGIN_REWARD_OPEN"));
        Assert.Null(Find("UI_ChooseRole/AboutLoginReward/effect"));
        // Opening the notice deletes the OpenNotice key, so it opens only once.
        Assert.False(PlayerPrefs.HasKey("OpenNotice"));
    }
}
