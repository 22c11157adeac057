using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 1 and 2: the start reaches the lobby through the battle server picked by ping.
public class StartTests
{
    static InputField Lobby()
    {
        return UIChooseRole.instance.transform.Find("gamestar/name/Input_Name").GetComponent<InputField>();
    }

    [Fact]
    public void StartPicksTheBattleServerByPingAndShowsTheLobbyCard()
    {
        // A first run: no name kept from earlier ones.
        PlayerPrefs.DeleteAll();
        ServerHost host = Play.Start();

        // The lobby counts as shown once the name field under UIChooseRole has been filled in.
        Assert.True(Play.Until(() => UIChooseRole.instance != null && Lobby().text != ""));

        Assert.Equal(host.m_nBattlePort, GlobalData.instance.m_BattleServerData.port);
        Assert.True(LuaGameMain.instance.m_BattleMsgHandler.IsOpen());
        string name = Lobby().text;
        // The generated name must begin with the liftname entry of one row of the monster name
        // table.
        Assert.Contains(Enumerable.Range(0, GameUtil.m_pMonster_NameCfg.Count), i => name.StartsWith((string)GameUtil.m_pMonster_NameCfg[i]["liftname"]));
        Assert.StartsWith("ID:", UIChooseRole.instance.transform.Find("rank/player/Text_id").GetComponent<Text>().text);
    }

    [Fact]
    public void NoPingReplyInTwoSecondsSendsTheCannotConnectMessageBox()
    {
        Play.Start(battleDown: true);
        Play.Frames(0.2f);
        Noted.Watch(LuaGameMain.CMD_SHOW_MSG_BOX);

        // Counting the 0.2 s before watching, the box comes between about 1.7 s and 3.7 s after
        // start, which brackets the two-second ping wait.
        Assert.False(Play.Until(() => Noted.All.Count > 0, 1.5f));
        Assert.True(Play.Until(() => Noted.All.Count > 0, 2));

        Assert.Contains("无法连接到战斗服务器", (string)Noted.All[0].Body);
        Assert.True(UIChooseRole.instance == null);
    }
}
