/*
 * Tests that drive the game through the stub engine's frame loop and check what it does end to
 * end, from error upload and the Lua main script to config checks and scene components. Most tests
 * start the game with Play.Start, then step frames with Play.Frames, EngineLoop.Frame or
 * Play.Until, which polls a condition and reports whether it came true. WithFile swaps one
 * resource file for the length of a call, so a test can switch on debug or replace main.lua and
 * still leave the shipped file as it was. Shared state that a test changes is put back in a
 * finally block: the log callback, an OnUpdate listener and the skill config table. Without that,
 * later tests in the same process would inherit it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 1 (console and error upload), 3 (Lua), 4 (restart), 5 (manual server pick), 28 (app update),
// 29 (local settings), 30 (config tables) and 33 (scene components), then the rules they rest on.
public class AppTests
{
    /// <summary>
    /// The lobby counts as open once UIChooseRole has an instance, so tests pass this to Play.Until
    /// to wait out start-up.
    /// </summary>
    static bool Lobby()
    {
        return UIChooseRole.instance != null;
    }

    /// <summary>
    /// Null while no update is offered, which is how the update tests tell whether the screen was
    /// shown.
    /// </summary>
    static Transform UpdateScreen()
    {
        return LuaGameMain.instance.m_UIRoot.transform.Find("UI_UpdateVersion(Clone)");
    }

    /// <summary>Runs with a resource file holding text (a settings change or a script), then puts it back.</summary>
    static void WithFile(string path, string text, Action run)
    {
        string file = Path.Combine(EngineLoop.ResourcesRoot, path);
        // A null old text means the file did not exist, so the finally block deletes it rather
        // than restoring it; an existing empty file comes back as empty text.
        string old = File.Exists(file) ? File.ReadAllText(file) : null;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
        // The restore sits in finally so that a failing assertion inside run still puts the
        // shipped file back for the tests that follow.
        try
        {
            run();
        }
        finally
        {
            if (old == null) File.Delete(file); else File.WriteAllText(file, old);
        }
    }

    /// <summary>
    /// The child is parented with worldPositionStays false, so it keeps its zero local position
    /// under the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// With debug off, an error must be posted as a record whose LogDetail holds the condition and
    /// whose log holds a GUID, and no console may be attached; with openDebug set to 1, the console
    /// keeps the line and no new record is posted.
    /// </summary>
    [Fact]
    public void ErrorsArePostedToRecordPhpAndWithDebugOnKeptByTheConsole()
    {
        ServerHost host = Play.Start();
        Assert.True(Play.Until(Lobby));
        // The battle-server ping's closed socket logs on a worker thread, which the callback does not hear.
        Play.Frames(1);
        // The records are read under the list's lock, the same lock the record lambda takes below.
        lock (host.m_Web.m_Records)
            Assert.Empty(host.m_Web.m_Records);
        Debug.LogError("lost fish");
        // Returns the first record whose LogDetail holds the condition, or null until the upload
        // arrives, so Play.Until can poll it.
        Func<Dictionary<string, string>> record = () => { lock (host.m_Web.m_Records) return host.m_Web.m_Records.Find(r => r["LogDetail"].Contains("condition : lost fish")); };
        Assert.True(Play.Until(() => record() != null));
        Assert.Contains("GUID:", record()["log"]);
        Assert.Null(LuaGameMain.instance.GetComponent<UnityGuiConsole>());

        // The debug-off start above registered its upload callback in this process; a debug-on start registers none.
        Application.RegisterLogCallback(null);
        // The debug file exists only while the game starts, but the test expects the console
        // attached then to keep catching errors logged after the file is restored.
        WithFile("Config/game/config_debug.json", "{\"openDebug\": 1}", () =>
        {
            host = Play.Start();
            Assert.True(Play.Until(Lobby));
        });
        Debug.LogError("lost fish");
        Play.Frames(0.3f);
        Assert.Contains("Error: lost fish", LuaGameMain.instance.GetComponent<UnityGuiConsole>().m_Lines);
        // record captures the host variable, not its value, so after the second start it searches
        // the new server's records; the first start's post is not seen there.
        Assert.Null(record());
    }

    /// <summary>
    /// The script counts MyLateUpdate calls and asserts calls &lt; 20, so the 20th call fails
    /// (calls 1 to 19 pass). The test expects one call per frame until then and none afterwards.
    /// </summary>
    [Fact]
    public void StartRunsLuaMainAndCallsItsMyLateUpdateEachFrameUntilItFails()
    {
        WithFile("Lua/main.lua", "calls = 0 function MyLateUpdate() calls = calls + 1 assert(calls < 20) end function Calls() return calls end", () =>
        {
            Play.Start();
            // One frame runs while the test script is still in place.
            EngineLoop.Frame(0.03f);
        });
        // CallGlobleFunc returns the Lua results as an array; the count comes back as a long,
        // hence the cast.
        Func<long> calls = () => (long)LuaGameMain.instance.m_LuaEngine.CallGlobleFunc("Calls")[0];
        long first = calls();
        // Three more frames must add exactly three calls, one per frame.
        for (int i = 0; i < 3; i++)
            EngineLoop.Frame(0.03f);
        Assert.Equal(first + 3, calls());

        Assert.True(Play.Until(() => calls() >= 20));
        // Another 0.2 s of frames must leave the count at 20, because the failed call stopped
        // further calls.
        Play.Frames(0.2f);
        Assert.Equal(20, calls());
    }

    [Fact]
    public void ReStartReloadsGameStartAndBringsTheLobbyBack()
    {
        Play.Start();
        Assert.True(Play.Until(Lobby));
        LuaGameMain first = LuaGameMain.instance;
        UIChooseRole lobby = UIChooseRole.instance;

        // Right after ReStart the connect effect must exist; then the old LuaGameMain must be
        // destroyed and a different lobby instance must appear in EatMain, with the battle channel
        // open.
        GameUtil.ReStart();

        Assert.NotNull(GameObject.Find("Effect_Connect"));
        // first == null relies on a destroyed object comparing equal to null, not on the reference
        // being cleared.
        Assert.True(Play.Until(() => first == null && UIChooseRole.instance != null && UIChooseRole.instance != lobby, 8));
        Assert.Equal("EatMain", SceneManager.GetActiveScene().name);
        Assert.True(LuaGameMain.instance.m_BattleMsgHandler.IsOpen());
    }

    [Fact]
    public void IPSelectorButtonConnectsToItsTestServerAndOpensTheLobby()
    {
        Play.Start(battleDown: true);
        Play.Frames(0.2f);
        // The buttons 001, 002 and 002 (1) are made as children before UIIPSelector is added, so
        // they already exist when the component runs.
        GameObject picker = new GameObject("UIIPSelector");
        foreach (string button in new[] { "001", "002", "002 (1)" })
            Child(picker, button);
        picker.AddComponent<UIIPSelector>();
        Play.Frames(0.1f);

        EngineLoop.Click(GameObject.Find("002 (1)"));

        // The listed battle server is down: the battle channel that opens is the picked one's.
        Assert.False(picker.activeSelf);
        Assert.Equal("127.0.0.3", GlobalData.instance.m_BattleServerData.ip);
        Assert.Equal(ServerHost.TEST_BATTLE_PORT, GlobalData.instance.m_BattleServerData.port);
        Assert.True(Play.Until(() => UIChooseRole.instance != null && LuaGameMain.instance.m_BattleMsgHandler.IsOpen()));
        Assert.Equal("EatMain", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OlderVersionDownloadsTheUpdateWithRisingProgressAndHandsItToTheInstaller()
    {
        ServerHost host = Play.Start();
        host.m_Web.m_nVersion = 2; // the shipped config_version is 1
        // Cleared so that a path left by an earlier test cannot end the wait below.
        AndroidHelper.m_InstalledApk = null;
        List<float> progress = new List<float>();

        Assert.True(Play.Until(() =>
        {
            // Samples the slider on every polled frame while the update screen exists; the wait
            // ends once the installer has been handed a path ending in /update.apk.
            if (LuaGameMain.instance != null && LuaGameMain.instance.m_UIRoot != null && UpdateScreen() != null)
                progress.Add(UpdateScreen().Find("Slider").GetComponent<Slider>().value);
            return AndroidHelper.m_InstalledApk != null && AndroidHelper.m_InstalledApk.EndsWith("/update.apk");
        }, 10));

        // A value strictly between 0 and 1 shows progress was reported during the download, and a
        // last value of 1 shows it finished. The installed bytes must equal the file the server
        // sent.
        Assert.Contains(progress, v => v > 0 && v < 1);
        Assert.Equal(1f, progress.Last());
        Assert.Equal("1.00M/1.00M", UpdateScreen().Find("progress").GetComponent<Text>().text);
        Assert.Equal(host.m_Web.m_UpdateFile, File.ReadAllBytes(AndroidHelper.m_InstalledApk));
    }

    [Fact]
    public void UpdateIsOfferedOnlyBelowTheServersVersionAndAFailedCheckSaysSo()
    {
        ServerHost host = Play.Start();
        Assert.True(Play.Until(Lobby));
        host.m_Web.m_nVersion = 5;
        // With the server at version 5, versions 6 and 5 must show no update screen and 4 must
        // show it.
        foreach (int version in new[] { 6, 5, 4 })
        {
            GlobalData.instance.m_nVersion = version;
            GameUtil.UpdateServison();
            Assert.Equal(version < 5, UpdateScreen() != null);
        }

        // With the web server stopped, the next check fails, and exactly one message box must be
        // shown, carrying the download-failed text.
        host.m_Web.Stop();
        Noted.Watch(LuaGameMain.CMD_SHOW_MSG_BOX);
        GameUtil.UpdateServison();
        Assert.Contains("下载失败，请到官网下载", (string)Noted.All.Single().Body);
    }

    [Fact]
    public void LobbyNameIsKeptBase64EncodedInPlayerPrefs()
    {
        Play.Start();
        Assert.True(Play.Until(() => Lobby() && UIChooseRole.instance.transform.Find("gamestar/name/Input_Name").GetComponent<InputField>().text != ""));
        string name = UIChooseRole.instance.transform.Find("gamestar/name/Input_Name").GetComponent<InputField>().text;

        // The lobby name is stored as Base64 of its UTF-8 bytes under PlayerName.
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(name)), PlayerPrefs.GetString("PlayerName"));
    }

    [Fact]
    public void LocalDataIsWipedWhenTheStoreVersionChangesAndRoundTripsThroughBase64()
    {
        // Setting LocalDataMgr_Ver to Base64 of 1 makes the store look outdated, so building a
        // LocalDataMgr must delete other keys such as old and record version 2.
        PlayerPrefs.SetString("LocalDataMgr_Ver", Base64.Encode("1"));
        PlayerPrefs.SetString("old", "x");
        LocalDataMgr data = new LocalDataMgr();
        Assert.False(PlayerPrefs.HasKey("old"));
        Assert.Equal("2", data.GetString("LocalDataMgr_Ver"));

        // Values are kept in PlayerPrefs as Base64 of UTF-8; mixed Chinese and ASCII text must
        // give the literal below, and a fresh LocalDataMgr must read it back unchanged.
        data.SetString("kept", "小丑鱼 fish");
        Assert.Equal("5bCP5LiR6bG8IGZpc2g=", PlayerPrefs.GetString("kept"));
        Assert.Equal("小丑鱼 fish", new LocalDataMgr().GetString("kept"));
        // A missing key gives the default passed in, or empty text when none is passed.
        Assert.Equal("none", data.GetString("missing", "none"));
        Assert.Equal("", data.GetString("missing"));
    }

    /// <summary>
    /// An empty IConfig, so the test has an instance to call GetCfg&lt;T&gt; on.
    /// </summary>
    class Table : IConfig
    {
    }

    [Fact]
    public void JsonTableLoadsIntoTypedRows()
    {
        // Row 1001 sets four fields and leaves bulletid at its default 0, row 1002 sets only id,
        // and 1003 is absent, so both lookups must return null for it.
        JsonData table = JsonMapper.ToObject("{\"1001\": {\"id\": 1001, \"skillAction\": \"Readyattack\", \"castingEffectDelay\": 0.5, \"targetRange\": 2}, \"1002\": {\"id\": 1002}}");

        Cfg.skillEffectHelper.instance.ReLoad(table);

        Cfg.skillEffect row = Cfg.skillEffectHelper.instance.GetCfg("1001");
        Assert.Equal((1001, "Readyattack", 0.5f, 2f, 0), (row.id, row.skillAction, row.castingEffectDelay, row.targetRange, row.bulletid));
        Assert.Equal(1002, Cfg.skillEffectHelper.instance.GetCfg("1002").id);
        Assert.Null(Cfg.skillEffectHelper.instance.GetCfg("1003"));
        Cfg.skillEffect mapped = (Cfg.skillEffect)new Table().GetCfg<Cfg.skillEffect>("1001", table);
        Assert.Equal((1001, "Readyattack", 0.5f), (mapped.id, mapped.skillAction, mapped.castingEffectDelay));
        Assert.Null(new Table().GetCfg<Cfg.skillEffect>("1003", table));
    }

    /// <summary>
    /// Each key must be the table name its check writes at the start of its log line, because the
    /// bad-field test compares the log against the key.
    /// </summary>
    static readonly Dictionary<string, Func<JsonData, bool>> Checks = new Dictionary<string, Func<JsonData, bool>>
    {
        ["ai"] = ConfigUtil.CheckAiConfig, ["skill"] = ConfigUtil.CheckSkillConfig, ["invaild_name"] = ConfigUtil.CheckInvalidNameConfig,
        ["item"] = ConfigUtil.CheckItemConfig, ["MonsterName"] = ConfigUtil.CheckMonsterNameConfig, ["npc"] = ConfigUtil.CheckNPCConfig,
        ["performance"] = ConfigUtil.CheckPerformanceConfig, ["rank"] = ConfigUtil.CheckRankConfig, ["skin"] = ConfigUtil.CheckSkinConfig,
        ["buff"] = ConfigUtil.CheckBuffConfig, ["Combatcontrol"] = ConfigUtil.CheckCombatcontrol, ["hero"] = ConfigUtil.CheckHeroConfig,
        ["generalCfg"] = ConfigUtil.CheckGeneralConfig,
    };

    /// <summary>A row with every field any check reads, all good.</summary>
    static JsonData GoodRow()
    {
        // The row is parsed anew on every call, so a test that overwrites a field never changes
        // the row that other tests get.
        return JsonMapper.ToObject("{\"key\": \"7\", \"id\": 7, \"Profession\": \"3|5\", \"surprisedfishiID\": 2, \"npcID\": \"4\", \"level\": 1, \"model\": \"100000\", \"life\": 100, \"damage\": 1.0, \"damageexperience\": 1.0, \"size\": 1.0, \"speed\": 0.2, \"FixedSkill\": \"1003\", \"StarNPCLevel\": 1, \"Scenewidth\": 0.0, \"Scenehight\": 40.0}");
    }

    [Fact]
    public void ConfigChecksPassGoodRowsAndTheShippedTables()
    {
        // Resets the engine and installs a LocalAsset loader, so ConfigMgr can read the shipped
        // tables without starting the game.
        EngineLoop.Reset();
        AssetMgr.InitLoader(new GameObject("Assets").AddComponent<LocalAsset>());
        Assert.All(Checks.Values, check => Assert.True(check(GoodRow())));

        foreach (string table in new[] { "skill", "item", "MonsterName", "rank", "skin", "buff", "hero", "generalCfg" })
        {
            JsonData rows = ConfigMgr.instance.LoadConfig("Config/game/common/" + table);
            // A table may be a JSON array or an object keyed by id; both are flattened to their
            // rows.
            IEnumerable<JsonData> all = rows.IsArray ? rows.Cast<JsonData>() : ((System.Collections.IDictionary)rows).Values.Cast<JsonData>();
            Assert.All(all, row => Assert.True(Checks[table](row), table));
        }
        // The invaild_name rows sit under filtername in another folder, so they are checked
        // separately.
        JsonData names = ConfigMgr.instance.LoadConfig("Config/game_common/invaild_name")["filtername"];
        Assert.All(names.Cast<JsonData>(), row => Assert.True(ConfigUtil.CheckInvalidNameConfig(row)));
    }

    /// <summary>
    /// Every table gets a bad key "-1", and all but invaild_name and generalCfg also get a bad id
    /// of -1. The rest are per-table cases: a stray bar in an id list, negative counts or sizes,
    /// empty model or skill text, and zero where a positive value is needed.
    /// </summary>
    public static IEnumerable<object[]> BadFields()
    {
        foreach (string table in Checks.Keys)
        {
            yield return new object[] { table, "key", "\"-1\"" };
            if (table != "invaild_name" && table != "generalCfg")
                yield return new object[] { table, "id", "-1" };
        }
        yield return new object[] { "npc", "Profession", "\"3|5|\"" };
        yield return new object[] { "Combatcontrol", "surprisedfishiID", "-1" };
        yield return new object[] { "Combatcontrol", "npcID", "\"|4\"" };
        foreach (string field in new[] { "level", "life" })
            yield return new object[] { "hero", field, "-1" };
        foreach (string field in new[] { "damage", "damageexperience", "size", "speed" })
            yield return new object[] { "hero", field, "-0.5" };
        yield return new object[] { "hero", "model", "\"\"" };
        yield return new object[] { "generalCfg", "FixedSkill", "\"\"" };
        yield return new object[] { "generalCfg", "StarNPCLevel", "0" };
        yield return new object[] { "generalCfg", "Scenewidth", "-0.5" };
        yield return new object[] { "generalCfg", "Scenehight", "0.0" };
    }

    [Theory]
    [MemberData(nameof(BadFields))]
    public void ConfigCheckLogsAndRefusesABadField(string table, string field, string bad)
    {
        JsonData row = GoodRow();
        // Wrapping the value in an array lets a bare number or a quoted string parse to JsonData
        // of the matching type: "\"-1\"" gives the string -1, while "-1" gives a number.
        row[field] = JsonMapper.ToObject("[" + bad + "]")[0];
        List<string> logged = new List<string>();
        // The callback is cleared in finally, so the list does not go on collecting lines logged
        // by later tests.
        Application.RegisterLogCallback((condition, stackTrace, type) => logged.Add(condition));
        try
        {
            Assert.False(Checks[table](row));
        }
        finally
        {
            Application.RegisterLogCallback(null);
        }
        // Exactly one line must be logged, starting with the table name, 表, a space, the field and
        // a colon, for example "hero表 level:".
        Assert.StartsWith(table + "表 " + field + ":", logged.Single());
    }

    [Fact]
    public void SceneComponentsDoTheirPartOnTheFrameLoop()
    {
        EngineLoop.Reset();
        AssetMgr.InitLoader(new GameObject("Assets").AddComponent<LocalAsset>());
        // A bare engine with no game start. DelayActive must hide its object and remove itself,
        // DeleteMySelf must destroy its object and SoundController must play bite, each after 0.4
        // s. The spawner must be at a positive x at 0.5 s and back to a lower x by 0.9 s.
        SoundMgr sound = new GameObject("Sound").AddComponent<SoundMgr>();
        sound.InitAudioListener(null);
        GameObject main = new GameObject("Main Camera");
        main.AddComponent<Camera>().orthographicSize = 6;
        main.transform.position = new Vector3(3, 4, -10);

        GameObject hidden = new GameObject("hidden");
        DelayActive delay = hidden.AddComponent<DelayActive>();
        delay.m_bActive = false;
        delay.m_fDelayTime = 0.4f;
        delay.StartCalc();
        DeleteMySelf deleted = new GameObject("deleted").AddComponent<DeleteMySelf>();
        deleted.time = 0.4f;
        ItemSpawner spawner = new GameObject("spawner").AddComponent<ItemSpawner>();
        spawner.fTime = 1;
        spawner.m_fSwitchTime = 0.5f;
        SoundController voice = new GameObject("voice").AddComponent<SoundController>();
        voice.SoundPath = "bite";
        voice.PlayDelayTime = 0.4f;
        List<string> played = new List<string>();
        // listen adds every EffectSound source present on each update, so the single bite expected
        // below means such a source is seen on one update only.
        Action listen = () => played.AddRange(sound.GetComponentsInChildren<AudioSource>().Where(a => a.name == "EffectSound").Select(a => a.clip.name));
        EngineLoop.OnUpdate += listen;
        try
        {
            Play.Frames(0.2f);
            // At 0.2 s nothing has fired yet.
            Assert.True(hidden.activeSelf && deleted != null && played.Count == 0);

            Assert.True(Play.Until(() => Time.timeSinceLevelLoad >= 0.5f));
            Vector3 forward = spawner.transform.position;
            Assert.True(Play.Until(() => Time.timeSinceLevelLoad >= 0.9f));
            Assert.True(forward.x > 0 && spawner.transform.position.x < forward.x);
            Assert.False(hidden.activeSelf);
            Assert.Null(hidden.GetComponent<DelayActive>());
            // Assert.True with == is used rather than Assert.Null, since a destroyed object equals
            // null without its reference being null.
            Assert.True(deleted == null);
            Assert.Equal(new[] { "bite" }, played);
        }
        finally
        {
            // Removed in finally so the listener does not run during later tests.
            EngineLoop.OnUpdate -= listen;
        }
    }

    [Fact]
    public void SkillAnimationEventDeploysTheWaitingSkillOfTheFishThreeLevelsUp()
    {
        Play.Start();
        Assert.True(Play.Until(Lobby));
        GameObject role = new GameObject("role");
        role.AddComponent<Rigidbody>();
        // The Animator and SkillAnimatCtrl sit on fish, three levels below the Charactor2D on
        // role.
        GameObject model = Child(Child(Child(role, "model"), "skin"), "fish");
        model.AddComponent<Animator>();
        SkillAnimatCtrl events = model.AddComponent<SkillAnimatCtrl>();
        Charactor2D fish = role.AddComponent<Charactor2D>();
        fish.Init(10001);
        fish.LifeChanged(true);
        List<int> finished = new List<int>();
        fish.m_OnFinishUseSkill = finished.Add;
        // Turning on IsHaveSkillEvent for skill 1001 makes UseSkill wait for the animation event
        // instead of finishing by itself.
        GameUtil.m_pSkillCfg["1001"]["IsHaveSkillEvent"] = 1;
        try
        {
            fish.UseSkill(1001);
            Play.Frames(0.1f);
            // With the event still pending, 0.1 s of frames must not finish the skill.
            Assert.Empty(finished);

            // Calling the animation event by hand must finish skill 1001 and leave a Buff on the
            // fish.
            events.DeploySkillEffect();
        }
        finally
        {
            // The shared skill table is restored so that later tests see skill 1001 without an
            // event.
            GameUtil.m_pSkillCfg["1001"]["IsHaveSkillEvent"] = 0;
        }
        Assert.Equal(new[] { 1001 }, finished);
        Assert.NotNull(fish.GetComponent<Buff>());
    }
}
