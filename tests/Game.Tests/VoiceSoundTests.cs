using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 25 and 27: voice chat between the players of a room, and the game's sounds.
public class VoiceSoundTests
{
    // The game and a raw client put in one room of the battle server stand-in through its own Accept
    // and Room; the test sends the game the match and choose-role answers of the match part.
    class Battle
    {
        /// <summary>
        /// m_Game is the game's player on the server and m_Raw is the raw client's; both sit in the
        /// same room.
        /// </summary>
        public BattleServer.Player m_Game, m_Raw;
        public Conn m_RawConn;
        // What the raw client hears on 1540: (type, bytes, role id).
        public List<(int, byte[], int)> m_Heard = new List<(int, byte[], int)>();

        /// <summary>
        /// Sends a voice message as the raw client, tagged with the raw player's role id.
        /// </summary>
        public void Say(int type, byte[] bytes)
        {
            m_RawConn.Send(1540, Voice(type, bytes, m_Raw.m_nRoleId));
        }
    }

    static Battle EnterBattle()
    {
        ServerHost host = Play.Start();
        Assert.True(Play.Until(() => UIChooseRole.instance != null && UIBattle.instance != null, 8));
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        BattleServer.Room room = new BattleServer.Room { m_nMode = (int)eFightMode.MELEE };
        // Accepts the next connection and lets the server's Accept build its Player, which is read
        // back from m_Tag. The player is then put in the shared room under the server's lock.
        Func<BattleServer.Player> join = () =>
        {
            Conn conn = new Conn(listener.AcceptTcpClient());
            host.m_Battle.Accept(conn);
            BattleServer.Player p = (BattleServer.Player)conn.m_Tag;
            lock (host.m_Battle.m_Lock)
            {
                p.m_Room = room;
                room.m_Players.Add(p);
            }
            return p;
        };
        Battle b = new Battle();
        // The game's battle connection is redirected to this listener, so the first join accepts
        // the game and the second the raw client. Swapping these steps would mix up the two
        // players.
        LuaGameMain.instance.m_BattleMsgHandler.CloseSocket();
        LuaGameMain.instance.m_BattleMsgHandler.ConnectServer("127.0.0.1", port, null);
        b.m_Game = join();
        b.m_RawConn = new Conn(new TcpClient("127.0.0.1", port));
        b.m_RawConn.Run((c, id, body) =>
        {
            // Only voice (1540): the first battle of a run also relays the game's role info here.
            if (id != 1540)
                return;
            DataBuffer d = new DataBuffer();
            d.Attach(body);
            int type = d.ReadInt32();
            lock (b.m_Heard)
                b.m_Heard.Add(type == 0 ? (type, null, d.ReadInt32()) : (type, d.ReadBytes(d.ReadInt32()), type == 2 ? d.ReadInt32() : -1));
        }, c => { });
        b.m_Raw = join();
        listener.Stop();

        // Match OK carries the game's role id and match complete carries the fight mode. After
        // them the choose-role UI closes and the battle UI shows.
        b.m_Game.m_Conn.Send((int)eGameMessage.SMSG_MATCH_ROOM_OK, BitConverter.GetBytes(b.m_Game.m_nRoleId));
        b.m_Game.m_Conn.Send((int)eGameMessage.SMSG_MATCH_ROOM_COMPLETE, BitConverter.GetBytes((int)eFightMode.MELEE));
        Assert.True(Play.Until(() => UIChooseRole.instance == null && UIBattle.instance.gameObject.activeSelf));
        b.m_Game.m_Conn.Send((int)eGameMessage.SMSG_PLAYER_CHOOSE_ROLE, ChooseRole(b.m_Game.m_nRoleId, "Me"));
        b.m_Game.m_Conn.Send((int)eGameMessage.SMSG_PLAYER_CHOOSE_ROLE, ChooseRole(b.m_Raw.m_nRoleId, "Raw"));
        // The setup is ready once the game knows the raw player and has its own role.
        Assert.True(Play.Until(() => PlayerMgr.instance.FindPlayer(b.m_Raw.m_nRoleId) != null && UIBattle.instance.m_MyRole != null));
        return b;
    }

    static byte[] ChooseRole(int roleId, string name)
    {
        byte[] n = Encoding.UTF8.GetBytes(name);
        // Layout: role id, 10001, name length, UTF-8 name, -1, with every int in BitConverter's
        // byte order.
        return BitConverter.GetBytes(roleId).Concat(BitConverter.GetBytes(10001)).Concat(BitConverter.GetBytes(n.Length)).Concat(n).Concat(BitConverter.GetBytes(-1)).ToArray();
    }

    static byte[] Voice(int type, byte[] bytes, int roleId)
    {
        IEnumerable<byte> m = BitConverter.GetBytes(type);
        if (type != 0)
            m = m.Concat(BitConverter.GetBytes(bytes.Length)).Concat(bytes);
        // Voice(0, null, r) is 0 then r, and Voice(1, b, r) is 1, b's length and b with no role
        // id. Voice(2, b, r) is laid out like type 1 with r added after the bytes.
        return m.Concat(type == 1 ? new byte[0] : BitConverter.GetBytes(roleId)).ToArray();
    }

    static void SendRoundTime(Battle b, float seconds)
    {
        // The round time goes as a float; the tests expect 60 s to switch the music to
        // bg_battle_end.
        b.m_Game.m_Conn.Send((int)eGameMessage.SMSG_ROUND_TIME, BitConverter.GetBytes(seconds));
    }

    // Notes each effect sound when it starts: they go at the end of the frame, as their clips are blank.
    class Ear : MonoBehaviour
    {
        public List<(string name, float time, float volume, float blend, Vector3 pos)> m_Heard = new List<(string, float, float, float, Vector3)>();
        /// <summary>
        /// m_Seen logs each source only once, on the frame it is first found.
        /// </summary>
        readonly HashSet<AudioSource> m_Seen = new HashSet<AudioSource>();

        void LateUpdate()
        {
            foreach (AudioSource s in SoundMgr.instance.GetComponentsInChildren<AudioSource>())
            {
                if (s.name == "EffectSound" && m_Seen.Add(s))
                    m_Heard.Add((s.clip.name, Time.time, s.volume, s.spatialBlend, s.transform.position));
            }
        }
    }

    static AudioSource Bg()
    {
        return SoundMgr.instance.transform.Find("BgSound").GetComponent<AudioSource>();
    }

    [Fact]
    public void HeldMicGoesToTheRoomWhereTheSpeakerShowsAndPlays_TheToggleMutesIt()
    {
        // With this key gone, the game treats this as a first run.
        PlayerPrefs.DeleteKey("InitVoice");
        Battle b = EnterBattle();
        // The first battle scene makes the one-second first-run record.
        Assert.True(PlayerPrefs.HasKey("InitVoice"));
        SendRoundTime(b, 60);
        AudioSource bg = Bg();
        Assert.True(Play.Until(() => bg.isPlaying && bg.clip.name == "bg_battle_end"));

        Transform bar = UIBattle.instance.transform.Find("liveUI/voice");
        GameObject mic = bar.Find("mic").gameObject;
        // Released within the half second before recording begins: nothing is recorded or sent.
        EngineLoop.PointerDown(mic);
        Play.Frames(0.1f);
        EngineLoop.PointerUp(mic);
        // 0.7 s covers the half-second start delay, so any recording from this press would already
        // have begun.
        Play.Frames(0.7f);
        Assert.Empty(b.m_Heard);
        Assert.Equal((true, 1f), (bg.isPlaying, bg.volume));
        EngineLoop.PointerDown(mic);
        Play.Frames(0.1f);
        // Once recording starts, the music stops and its volume drops to 0.1.
        Assert.Equal((false, 0.1f), (bg.isPlaying, bg.volume));
        Assert.True(Play.Until(() => b.m_Heard.Count == 1));
        // The start message carries the speaker's role id and no bytes.
        Assert.Equal((0, null, b.m_Game.m_nRoleId), b.m_Heard[0]);
        Play.Frames(1);
        Assert.True(bar.Find("mictime").gameObject.activeSelf);
        // About one second held fills the timer to roughly a fifth, which fits a five-second
        // limit.
        Assert.InRange(bar.Find("mictime/time").GetComponent<Image>().fillAmount, 0.15f, 0.3f);
        EngineLoop.PointerUp(mic);

        // The compressed second of silence goes as one last chunk, and plays for the speaker too.
        Assert.True(Play.Until(() => b.m_Heard.Count == 2));
        (int type, byte[] clip, int roleId) = b.m_Heard[1];
        Assert.Equal((2, b.m_Game.m_nRoleId), (type, roleId));
        AudioSource voice = VoiceMgr.instance.GetComponent<AudioSource>();
        AudioClip own = voice.clip;
        Assert.True(voice.isPlaying);
        Assert.InRange(own.samples, 6400, 12000);

        // In its cool-down the mic records nothing.
        EngineLoop.PointerDown(mic);
        Play.Frames(0.7f);
        EngineLoop.PointerUp(mic);
        Assert.Equal(2, b.m_Heard.Count);

        // The other player says the same clip: its name and icon show and it plays.
        Transform tip = bar.Find("mictips");
        b.Say(0, null);
        // The raw client resends the game's own clip, so the listener side gets content of a known
        // length.
        b.Say(2, clip);
        Assert.True(Play.Until(() => voice.clip != own));
        Assert.True(voice.isPlaying);
        Assert.Equal(own.samples, voice.clip.samples);
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("Raw", tip.Find("name").GetComponent<Text>().text);
        // The icon sprite for the raw player's role is named 0_s.
        Assert.Equal("0_s", tip.Find("icon").GetComponent<Image>().sprite.name);

        // Background music comes back when the tip goes.
        Assert.True(Play.Until(() => bg.isPlaying, 6));
        Assert.False(tip.gameObject.activeSelf);
        Assert.Equal(1f, bg.volume);

        // Muted on the tip's switch, the next clip shows but does not play.
        AudioClip heard = voice.clip;
        b.Say(2, clip);
        Assert.True(Play.Until(() => tip.gameObject.activeSelf));
        // Each clip that is played replaces voice.clip with a new object, so Same and NotSame show
        // whether a clip was loaded.
        Assert.NotSame(heard, voice.clip);
        heard = voice.clip;
        EngineLoop.Click(tip.Find("switch").gameObject);
        Assert.Equal("静音", tip.Find("switch/Label").GetComponent<Text>().text);
        b.Say(2, clip);
        Play.Frames(0.5f);
        // While muted, the clip still shows in the tip, but voice.clip is not replaced.
        Assert.Same(heard, voice.clip);
    }

    [Theory]
    [InlineData(50, new[] { 500 })]
    [InlineData(250, new[] { 1000, 1000, 500 })]
    [InlineData(300, new[] { 1000, 1000, 1000 })]
    public void AClipHeldToItsFiveSecondsGoesInChunksOf1000BytesTheLastClosingIt(int frequency, int[] chunks)
    {
        Battle b = EnterBattle();
        // With no compression the byte count is frequency × 5 s × 2 bytes. For example, 250 gives
        // 2500 bytes, sent as 1000, 1000 and 500.
        VoiceMgr.instance.m_RecordFrequency = frequency;
        VoiceMgr.instance.m_bUseCompress = false;
        GameObject mic = UIBattle.instance.transform.Find("liveUI/voice/mic").gameObject;

        EngineLoop.PointerDown(mic);
        // Waits for the start message plus every chunk.
        Assert.True(Play.Until(() => b.m_Heard.Count > chunks.Length, 10));
        EngineLoop.PointerUp(mic);
        Play.Frames(0.3f);

        // Skip(1) leaves out the start message. Every chunk is at most 1000 bytes, and only the
        // last is type 2, even when it is full, as with 300.
        Assert.Equal(chunks, b.m_Heard.Skip(1).Select(h => h.Item2.Length));
        Assert.Equal(Enumerable.Repeat(1, chunks.Length - 1).Append(2), b.m_Heard.Skip(1).Select(h => h.Item1));
    }

    [Fact]
    public void ChunksJoinInOrderIntoOneClip_ABadLengthIsDroppedAndTheNextClipStartsEmpty()
    {
        Battle b = EnterBattle();
        VoiceMgr.instance.m_bUseCompress = false;
        // The bytes follow a varying pattern, so any chunk joined out of order changes the
        // samples.
        byte[] pcm = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();

        b.Say(0, null);
        b.Say(1, pcm.Take(1000).ToArray());
        // This type 1 message claims 5000 bytes but carries only 10; the clip must come out
        // without it.
        b.m_RawConn.Send(1540, BitConverter.GetBytes(1).Concat(BitConverter.GetBytes(5000)).Concat(new byte[10]).ToArray());
        b.Say(1, pcm.Skip(1000).Take(1000).ToArray());
        b.Say(2, pcm.Skip(2000).ToArray());
        AudioSource voice = VoiceMgr.instance.GetComponent<AudioSource>();
        Assert.True(Play.Until(() => voice.clip != null));

        float[] samples = new float[voice.clip.samples];
        voice.clip.GetData(samples, 0);
        // The samples are the little-endian 16-bit pairs of the three good chunks in order, each
        // divided by 32767: 2500 bytes give 1250 samples.
        Assert.Equal(Enumerable.Range(0, 1250).Select(i => (short)(pcm[2 * i] | pcm[2 * i + 1] << 8) / 32767f), samples);
        AudioClip first = voice.clip;
        b.Say(2, new byte[100]);
        Assert.True(Play.Until(() => voice.clip != first));
        // 100 bytes give 50 samples, so nothing of the previous clip carries into a new one, even
        // with no start message before it.
        Assert.Equal(50, voice.clip.samples);
    }

    [Fact]
    public void BattleMusicGoesOffAndOn_SoundsPlayOnStartAfterTheirDelayAtTheEffectVolume_OffPlaysNone()
    {
        Battle b = EnterBattle();
        SendRoundTime(b, 60);
        AudioSource bg = Bg();
        Assert.True(Play.Until(() => bg.isPlaying && bg.clip.name == "bg_battle_end"));
        Assert.Equal("bg_battle_end", bg.clip.name);
        // Disable and Enable take effect at once, without waiting frames.
        SoundMgr.instance.DisableBgSound();
        Assert.False(bg.isPlaying);
        SoundMgr.instance.EnableBgSound();
        Assert.True(bg.isPlaying);

        Ear ear = new GameObject("Ear").AddComponent<Ear>();
        SoundMgr.instance.SetEffectVol(0.5f);
        // Setting SoundPath on a new SoundController makes it play when it starts.
        new GameObject("Now").AddComponent<SoundController>().SoundPath = "now";
        SoundController later = new GameObject("Later").AddComponent<SoundController>();
        later.SoundPath = "later";
        later.PlayDelayTime = 0.5f;
        Assert.True(Play.Until(() => ear.m_Heard.Count == 2));
        // The plain effect plays at the set 0.5 volume as a 2D sound, with a spatial blend of 0.
        Assert.Equal(("now", 0.5f, 0f), (ear.m_Heard[0].name, ear.m_Heard[0].volume, ear.m_Heard[0].blend));
        Assert.Equal("later", ear.m_Heard[1].name);
        // PlayDelayTime puts the second sound 0.5 s after the first, within a frame's slack.
        Assert.InRange(ear.m_Heard[1].time - ear.m_Heard[0].time, 0.5f, 0.6f);

        // Kill is requested before effects are switched off, so it still plays, fully 3D at the
        // given position.
        SoundMgr.instance.PlayEffectSoundPos("Sounds/kill", new Vector3(3, 4, 0));
        SoundMgr.instance.DisableEffectSound();
        new GameObject("Off").AddComponent<SoundController>().SoundPath = "off";
        Play.Frames(0.2f);
        // With effects disabled, the Off controller plays nothing.
        Assert.Equal(3, ear.m_Heard.Count);
        Assert.Equal(("kill", 1f, new Vector3(3, 4, 0)), (ear.m_Heard[2].name, ear.m_Heard[2].blend, ear.m_Heard[2].pos));
    }

    [Fact]
    public void ASequencePlaysEachSoundOnceItsDelayFromTheStartHasPassed_OneAFrame()
    {
        Play.Start();
        Assert.True(Play.Until(() => UIChooseRole.instance != null, 8));
        Ear ear = new GameObject("Ear").AddComponent<Ear>();

        // Entries are comma-separated, each a name and an optional delay after the bar. a plays at
        // 0.3 s, the unnamed entry at 0.4 s plays nothing, b plays at 0.8 s, and c has no delay.
        SoundMgr.instance.PlayProtoSound("a|0.3,|0.4,b|0.8,c");
        float start = Time.time;
        Assert.True(Play.Until(() => ear.m_Heard.Count == 3));

        Assert.Equal(new[] { "a", "b", "c" }, ear.m_Heard.Select(h => h.name));
        Assert.InRange(ear.m_Heard[0].time - start, 0.3f, 0.4f);
        Assert.InRange(ear.m_Heard[1].time - start, 0.8f, 0.9f);
        // c comes one frame after b rather than in the same frame, so at most one sound starts per
        // frame.
        Assert.InRange(ear.m_Heard[2].time - ear.m_Heard[1].time, 0.001f, 0.1f);
    }
}
