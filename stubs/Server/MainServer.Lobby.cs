// Stand-in for the game's main server, lobby part: the season leaderboard with each tier's rewards,
// rename (a name another player holds is refused), barrage lines from the recent feedback, the kept
// feedback and GM lines, and the world weight share at the end of a round.
using System;
using System.Collections.Generic;
using System.Text.Json;

public partial class MainServer
{
    public class LobbyPlayer
    {
        public long m_GUID;
        public string m_sName;
        public int m_nStars;
        public int m_nMaxWeight;
        public Conn m_Conn;
    }

    /// <summary>The players the server knows: a few from earlier seasons, then those who speak to it.</summary>
    public readonly List<LobbyPlayer> m_LobbyPlayers = new List<LobbyPlayer>
    {
        new LobbyPlayer { m_GUID = 10001, m_sName = "深海霸主", m_nStars = 24 },
        new LobbyPlayer { m_GUID = 10002, m_sName = "小丑鱼", m_nStars = 13 },
        new LobbyPlayer { m_GUID = 10003, m_sName = "蓝鲸", m_nStars = 8 },
        new LobbyPlayer { m_GUID = 10004, m_sName = "河豚", m_nStars = 3 },
    };
    public readonly List<EatGameMsg.BarrageMsg> m_Feedback = new List<EatGameMsg.BarrageMsg>
    {
        new EatGameMsg.BarrageMsg { playerGUID = 10002, strMsg = "鲨鱼太强了", quickMsg = "玩法建议" },
        new EatGameMsg.BarrageMsg { playerGUID = 10004, strMsg = "希望多出几个皮肤", quickMsg = "" },
    };
    public readonly List<string> m_GMLines = new List<string>();
    private long m_nWorldWeight;
    /// <summary>The rank data's rewards: each tier's, given from its stars on (read once).</summary>
    private readonly List<(int m_nStars, string m_sReward)> m_TierRewards = TierRewards();

    partial void InitLobby()
    {
        m_Handlers[(int)eGameMessage.CMSG_ROUND_ENTER_RANK_WORLD] = (conn, body) =>
        {
            LobbyPlayer me = LobbyPlayerOf(conn, ProtobufHelper.DeSerialize<EatGameMsg.MsgRankList>(body).playerGUID);
            List<LobbyPlayer> ranked = new List<LobbyPlayer>(m_LobbyPlayers);
            ranked.Sort((a, b) => b.m_nStars - a.m_nStars);
            EatGameMsg.MsgRankList answer = new EatGameMsg.MsgRankList { playerGUID = me.m_GUID };
            for (int i = 0; i < ranked.Count && i < 50; i++)
                answer.rankList.Add(RankData(ranked[i], i + 1));
            answer.selfRankData = RankData(me, ranked.IndexOf(me) + 1);
            conn.Send((int)eGameMessage.SMSG_ROUND_ENTER_WORLD_RANK, ProtobufHelper.Serialize(answer));
        };
        m_Handlers[(int)eGameMessage.CMSG_EDIT_NAME] = (conn, body) =>
        {
            EatGameMsg.MsgEditName ask = ProtobufHelper.DeSerialize<EatGameMsg.MsgEditName>(body);
            LobbyPlayer me = LobbyPlayerOf(conn, ask.playerGUID);
            bool taken = m_LobbyPlayers.Exists(p => p != me && p.m_sName == ask.playerName);
            if (!taken)
                me.m_sName = ask.playerName;
            Console.WriteLine("[main] rename " + me.m_GUID + " to " + ask.playerName + (taken ? ": taken" : ""));
            conn.Send((int)eGameMessage.SMSG_EDIT_NAME, ProtobufHelper.Serialize(new EatGameMsg.MsgEditName { playerGUID = me.m_GUID, playerName = ask.playerName, error = taken }));
        };
        m_Handlers[(int)eGameMessage.CMSG_BARRAGE_MSG] = (conn, body) =>
        {
            LobbyPlayerOf(conn, ProtobufHelper.DeSerialize<EatGameMsg.BarrageMsg>(body).playerGUID);
            EatGameMsg.GetRandMsg lines = new EatGameMsg.GetRandMsg();
            List<EatGameMsg.BarrageMsg> said = m_Feedback.FindAll(f => !string.IsNullOrEmpty(f.strMsg));
            lines.randMsg.AddRange(said.GetRange(Math.Max(0, said.Count - 5), Math.Min(5, said.Count)).ConvertAll(f => f.strMsg));
            conn.Send((int)MsgIDDefine.SC_RandMsg, ProtobufHelper.Serialize(lines));
        };
        m_Handlers[(int)eGameMessage.CMSG_FEEDBACK] = (conn, body) =>
        {
            EatGameMsg.BarrageMsg feedback = ProtobufHelper.DeSerialize<EatGameMsg.BarrageMsg>(body);
            LobbyPlayerOf(conn, feedback.playerGUID);
            m_Feedback.Add(feedback);
            Console.WriteLine("[main] feedback from " + feedback.playerGUID + ": [" + feedback.quickMsg + "] " + feedback.strMsg);
        };
        m_Handlers[(int)eGameMessage.CMSG_GM] = (conn, body) =>
        {
            string line = ProtobufHelper.DeSerialize<EatGameMsg.Msg_CToS_GM>(body).strGMMsg;
            m_GMLines.Add(line);
            Console.WriteLine("[main] GM: " + line);
        };
    }

    /// <summary>The known player with the GUID (a guest one is added), now speaking on conn.</summary>
    LobbyPlayer LobbyPlayerOf(Conn conn, long guid)
    {
        LobbyPlayer player = m_LobbyPlayers.Find(p => p.m_GUID == guid);
        if (player == null)
        {
            player = new LobbyPlayer { m_GUID = guid, m_sName = "游客" + guid };
            m_LobbyPlayers.Add(player);
        }
        player.m_Conn = conn;
        conn.m_Tag = player;
        return player;
    }

    EatGameMsg.RankData RankData(LobbyPlayer player, int rank)
    {
        string rewards = string.Join(",", m_TierRewards.FindAll(t => player.m_nStars >= t.m_nStars).ConvertAll(t => t.m_sReward));
        return new EatGameMsg.RankData { playerGUID = player.m_GUID, rankScore = player.m_nStars, rank = rank, playerName = player.m_sName, rewards = rewards };
    }

    /// <summary>
    /// The rewards of the tiers (rank.json) in tier order, each with the stars that reach it, as
    /// "type_value" pairs: a tier whose reward icon is a skin unlocks the next skin that is not a base one
    /// (skin.json), one whose icon is a role the next hero after the first, which everyone has (hero.json).
    /// </summary>
    static List<(int m_nStars, string m_sReward)> TierRewards()
    {
        Queue<int> skins = new Queue<int>(), heroes = new Queue<int>();
        foreach (JsonProperty skin in BattleServer.Table("skin").EnumerateObject())
        {
            if (skin.Value.GetProperty("isBaseSkin").GetInt32() == 0)
                skins.Enqueue(skin.Value.GetProperty("id").GetInt32());
        }
        foreach (JsonProperty hero in BattleServer.Table("hero").EnumerateObject())
        {
            if (!heroes.Contains(hero.Value.GetProperty("id").GetInt32()))
                heroes.Enqueue(hero.Value.GetProperty("id").GetInt32());
        }
        heroes.Dequeue();
        List<(int, string)> rewards = new List<(int, string)>();
        foreach (JsonProperty tier in BattleServer.Table("rank").EnumerateObject())
        {
            string icon = tier.Value.GetProperty("rewardIcon").GetString();
            if (icon != "")
                rewards.Add((tier.Value.GetProperty("totalStars").GetInt32(), icon.EndsWith("role") ? (int)eRankRewardType.NewRole + "_" + heroes.Dequeue() : (int)eRankRewardType.NewSkin + "_" + skins.Dequeue()));
        }
        return rewards;
    }

    /// <summary>
    /// SMSG_MASS_NUMBER for a player's weight at the end of a round (the round part asks for it): the
    /// weight's share in percent of all weights reported so far, and the player's best weight.
    /// </summary>
    public void SendMassNumber(long guid, int weight)
    {
        lock (m_Lock)
        {
            LobbyPlayer player = m_LobbyPlayers.Find(p => p.m_GUID == guid);
            if (player?.m_Conn == null)
                return;
            m_nWorldWeight += weight;
            player.m_nMaxWeight = Math.Max(player.m_nMaxWeight, weight);
            EatGameMsg.MsgWeightAddup share = new EatGameMsg.MsgWeightAddup { playerGUID = guid, weightAddup = (int)(weight * 100 / Math.Max(1, m_nWorldWeight)), maxWeight = player.m_nMaxWeight };
            player.m_Conn.Send((int)eGameMessage.SMSG_MASS_NUMBER, ProtobufHelper.Serialize(share));
        }
    }
}
