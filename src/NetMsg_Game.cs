/*
 * Converts game network messages to and from in-game state for a Unity multiplayer match. Static
 * handlers are registered by message id on two connections. BattleInit wires the battle
 * connection, which carries players, buffs, monsters, matchmaking, rounds, the safe area and
 * spectating. Init wires the main-server connection, which carries global rank, renaming and
 * weight totals. Most incoming handlers attach a DataBuffer and read fields in a fixed order, or
 * deserialize a protobuf type, then push the values into singletons such as UIBattle, BattleMain,
 * PlayerMgr and MonsterAIMgr. Senders build payloads the same ways and route them through SendMsg
 * for battle or SendMsgToMainServer for the main server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using LitJson;
using System;


public class NetMsg_Game
{
	
	static EatGameMsg.MsgRoleInfo OldRoleInfo = new EatGameMsg.MsgRoleInfo();
	/// <summary>
	/// Time.time of the last accepted SendPlayerInfo call. It starts at 0, so the first send goes
	/// out once Time.time has reached 1/30 of a second.
	/// </summary>
	static float m_fLastSendPlayerInfoTime = 0;

    /// <summary>
    /// Registers every battle-connection handler, casting each eGameMessage id to int; it must run
    /// before the battle handler dispatches, or those messages have no receiver.
    /// SMSG_MATCH_ROOM_COMPLETE is registered here and again by OnMatchRoom, because
    /// OnMatchRoomComplete removes its own registration after use.
    /// </summary>
    public static void BattleInit()
    {
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_PLAYER_LEAVE, OnMsgPlayerLeave);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_ROLE_INFO, OnMsgPlayerInfo);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_PLAYER_CHOOSE_ROLE, OnMsgChooseRole);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_PLAYER_HURT, OnMsgPlayerHurt);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_ADD_BUFF, OnMsgAddBuff);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_DEL_BUFF, OnMsgDelBuff);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_PLAY_ANIMATION, OnMsgMotionState);

        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_MONSTER_ENTER_VIEW, OnMsgMonsterEnterView);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_MONSTER_LEAVE_VIEW, OnMsgMonsterLeaveView);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_MONSTER_LOCATION, OnMsgMonsterLocation);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_MONSTER_ATTACK, OnMsgMonsterAttack);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_MONSTER_HP, OnMsgMonsterHp);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_MATCH_ROOM_OK, OnMatchRoom);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_MATCH_ROOM_COMPLETE, OnMatchRoomComplete);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_ROUND_TIME, OnMsgRoundTime);



        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_ROUND_ENTER_RANK, OnMsgRoundResult);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_ROUND_ENTER_SELF_RANK, OnMsgRank);


        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_RANDOM_OBJECT_POINT, OnMsgRandomObjectPoint);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_CHANGE_MAP_SCALE, OnChangeMapScale);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_CHANGE_MAP_TIPS, OnChangeMapTips);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_REST_PLAYER_INFO, OnMsgRestPlayerInfo);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_START_GAME, OnMsgStartGame);

        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_CHANGE_SIGHT, OnMsgChangeSight);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_GAME_OVER, OnMsgGameOver);
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_INVITE, OnMsgInvite);


    }

    /// <summary>
    /// Registers handlers on the main-server handler (m_MsgHandler) rather than the battle one.
    /// Replies to SendGlobalRank and SendChangeName, and the weight totals, arrive through these.
    /// </summary>
    public static void Init()
    {
        LuaGameMain.instance.m_MsgHandler.RegEvent((int)eGameMessage.SMSG_ROUND_ENTER_WORLD_RANK, OnMsgGlobalRank);
        LuaGameMain.instance.m_MsgHandler.RegEvent((int)eGameMessage.SMSG_GAME_OVER_WORLD_RANK, OnMsgGameOverGlobalRank);
        LuaGameMain.instance.m_MsgHandler.RegEvent((int)eGameMessage.SMSG_EDIT_NAME, OnMsgChangeName);
        LuaGameMain.instance.m_MsgHandler.RegEvent((int)eGameMessage.SMSG_MASS_NUMBER, OnMsgWorldNumber);
    }

    /// <summary>
    /// The payload is a single int8 passed to the role-selection screen as the escape tip type.
    /// When that screen has no instance, the value is read and dropped.
    /// </summary>
    static void OnMsgInvite(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);
        int type = dataBuffer.ReadInt8();
        if (UIChooseRole.instance)
        {
            UIChooseRole.instance.SetEscapeTip(type);
        }
    }

    /// <summary>
    /// Acts only while the local state is WATCH_GAME, returning the spectator to the main hall; in
    /// any other state the message has no effect here.
    /// </summary>
    static void OnMsgGameOver(int nMsgId, byte[] MsgData)
    {
        if (UIBattle.instance.m_eBattleState == eBattleState.WATCH_GAME)
        {
            GameUtil.ReturnToMainHall();
        }

    }

    /// <summary>
    /// Sends no body. SendMsg forwards a null buffer straight to the battle handler with length 0.
    /// OnMsgChangeSight also calls this to ask again when it cannot find the named character.
    /// </summary>
    public static void SendChangeSight()
    {
        SendMsg((int)eGameMessage.CMSG_CHANGE_SIGHT, null);
    }

    /// <summary>
    /// Payload is an int32 id and an int8 type. If no local character matches, the handler logs,
    /// immediately requests another switch and returns without entering watch mode, so each unknown
    /// id triggers a fresh request. On success it sets the camera target, enters WATCH_GAME,
    /// records the watch target, shows the watch UI and destroys any UIGameover panel under the UI
    /// root.
    /// </summary>
    static void OnMsgChangeSight(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);
        int id = dataBuffer.ReadInt32();
        int type = dataBuffer.ReadInt8();
        Charactor2D charactor = GameUtil.FindCharactor(id, type);

        // Looked up before the character check. When a character is found, a MyFollowTarget must
        // exist in the scene, since its target is set without a check.
        MyFollowTarget follow = GameObject.FindObjectOfType<MyFollowTarget>();
        if (charactor)
        {
            follow.target = charactor.transform;
        }
        else
        {
            Debug.LogFormat("<color=red>找不到指定玩家，无法切换 id:{0}</color>", id);
            SendChangeSight();
            return;
        }
        UIBattle.instance.m_eBattleState = eBattleState.WATCH_GAME;
        BattleMain.instance.WatchTarget = charactor.transform;
        UIBattle.instance.ShowWatchUI();
        // The end-of-game panel is found by name under the UI root, so the watch UI is not left
        // behind it.
        Transform trans = LuaGameMain.instance.m_UIRoot.transform.Find("UIGameover");
        if (trans)
        {
            GameObject.Destroy(trans.gameObject);
        }

    }

    /// <summary>
    /// No payload is read; the start is announced to UIBattle first and then to BattleMain.
    /// </summary>
    static void OnMsgStartGame(int nMsgId, byte[] MsgData)
    {
        UIBattle.instance.OnStartGame();
        BattleMain.instance.OnStartGame();
    }


    /// <summary>
    /// Reads four floats and then an int32 in wire order. Radius and area go to RefreshSafeArea
    /// packed as a Vector2, with x = radius and y = area.
    /// </summary>
    static void OnChangeMapScale(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);
        float radius = dataBuffer.ReadFloat();
        float area = dataBuffer.ReadFloat();
        float scale = dataBuffer.ReadFloat();
        float scaleSpeed = dataBuffer.ReadFloat();
        int state = dataBuffer.ReadInt32();
        BattleMain.instance.RefreshSafeArea(new Vector2(radius, area), scale, scaleSpeed);
    }
    /// <summary>
    /// Layout is a float of seconds left followed by an int32 level, both passed straight to the
    /// map warning.
    /// </summary>
    static void OnChangeMapTips(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);
        float timeLeft = dataBuffer.ReadFloat();
        int level = dataBuffer.ReadInt32();
        UIBattle.instance.ShowMapTips(timeLeft, level);
    }
    /// <summary>
    /// Three int32 counts in order: current players, current AI, players left. The left count is
    /// also stored in a static field on UIGameover so that class can read it later without this
    /// message.
    /// </summary>
    static void OnMsgRestPlayerInfo(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);
        int curPlayerCount = dataBuffer.ReadInt32();
        int curAICount = dataBuffer.ReadInt32();
        int leftPlayerCount = dataBuffer.ReadInt32();
        UIBattle.instance.RefreshPlayerInfo(curPlayerCount, curAICount, leftPlayerCount);
        UIGameover.m_nLeftPlayerCount = leftPlayerCount;
    }


    /// <summary>
    /// Layout is an int32 count, then count records of int32 type, int32 package id and two floats
    /// for x and y. A count of zero or less updates nothing. For example, a count of 2 yields two
    /// UpdateObjectPos calls in wire order.
    /// </summary>
    static void OnMsgRandomObjectPoint(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);
        int count = dataBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int type = dataBuffer.ReadInt32();
            int packageId = dataBuffer.ReadInt32();
            float x = dataBuffer.ReadFloat();
            float y = dataBuffer.ReadFloat();
            ItemMgr.instance.UpdateObjectPos(type, packageId, new Vector2(x, y));
        }
    }

    /// <summary>
    /// Main-server protobuf message. Its maxWeight and weightAddup are cached in static UIGameover
    /// fields for later display.
    /// </summary>
    static void OnMsgWorldNumber(int nMsgId, byte[] MsgData)
    {

        EatGameMsg.MsgWeightAddup msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgWeightAddup>(MsgData);
        UIGameover.m_nMaxWeight = msg.maxWeight;
        UIGameover.WorldNumber = msg.weightAddup;
    }

    /// <summary>
    /// Asks the main server for the world ranking, filling in only this player's GUID. The reply is
    /// handled by OnMsgGlobalRank.
    /// </summary>
    public static void SendGlobalRank()
    {
        Debug.Log("<color=lime>请求全局排行</color>         " + GlobalData.instance.m_nGUID);
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.MsgRankList>(new EatGameMsg.MsgRankList() { playerGUID = GlobalData.instance.m_nGUID });
        SendMsgToMainServer((int)eGameMessage.CMSG_ROUND_ENTER_RANK_WORLD, Buffer);
    }

    /// <summary>
    /// Handles the player's own rank after a game. It builds a GlobalRank and stores whether
    /// CheckRise reports a rise for the star gain. The rise panel is shown only when HasGrade
    /// accepts the score.
    /// </summary>
    static void OnMsgGameOverGlobalRank(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.RankData rankData = ProtobufHelper.DeSerialize<EatGameMsg.RankData>(MsgData);
        GlobalRank rank = new GlobalRank(rankData.rank, rankData.rankScore, rankData.playerName, rankData.rewards, rankData.playerGUID);
        GlobalRankMgr.IsRise = GlobalRankMgr.CheckRise(rank, rankData.addStarAmount);
        if (GlobalRankMgr.HasGrade(rankData.rankScore))
        {
            UIRiseRank.Show(rank, rankData.addStarAmount);
        }

    }


    /// <summary>
    /// Clears and rebuilds GlobalRankMgr.m_RankList on each reply, so a later reply fully replaces
    /// an earlier one rather than merging with it.
    /// </summary>
    static void OnMsgGlobalRank(int nMsgId, byte[] MsgData)
    {
        Debug.Log("<color=lime>收到全局排行</color>");
        EatGameMsg.MsgRankList rankMsg = ProtobufHelper.DeSerialize<EatGameMsg.MsgRankList>(MsgData);
        GlobalRankMgr.m_RankList.Clear();
        for (int i = 0; i < rankMsg.rankList.Count; i++)
        {
            EatGameMsg.RankData rankData = rankMsg.rankList[i];
            GlobalRank rank = new GlobalRank(rankData.rank, rankData.rankScore, rankData.playerName, rankData.rewards, rankData.playerGUID);
            GlobalRankMgr.m_RankList.Add(rank);
        }

        // Sorts in ascending rank order by subtraction. For example, ranks 3 and 1 give 3 - 1 = 2,
        // so rank 1 sorts first.
        GlobalRankMgr.m_RankList.Sort(
            delegate (GlobalRank a, GlobalRank b)
            {
                return a.m_nRank - b.m_nRank;
            }
            );

        // The player's own entry arrives separately from the list. It is stored as m_MyRank before
        // UIGrade refreshes, so SetRank sees both the list and the player's entry.
        EatGameMsg.RankData selfRankData = rankMsg.selfRankData;
        GlobalRankMgr.m_MyRank = new GlobalRank(selfRankData.rank, selfRankData.rankScore, selfRankData.playerName, selfRankData.rewards, selfRankData.playerGUID);
        UIGrade.instance.SetRank();
    }


    /// <summary>
    /// The outcome comes back through OnMsgChangeName, which hands the server's error code and the
    /// resulting name to UIChangeName.
    /// </summary>
    public static void SendChangeName(string name)
    {
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.MsgEditName>(new EatGameMsg.MsgEditName() { playerGUID = GlobalData.instance.m_nGUID, playerName = name });
        SendMsgToMainServer((int)eGameMessage.CMSG_EDIT_NAME, Buffer);
    }

    static void OnMsgChangeName(int nMsgId, byte[] MsgData)
    {

        EatGameMsg.MsgEditName msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgEditName>(MsgData);
        UIChangeName.instance.OnMsg(msg.error, msg.playerName);
    }

    /// <summary>
    /// Sends only the GUID; the text fields of BarrageMsg are left unset.
    /// </summary>
    public static void SendBarrage()
    {
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.BarrageMsg>(new EatGameMsg.BarrageMsg() { playerGUID = GlobalData.instance.m_nGUID });
        SendMsgToMainServer((int)eGameMessage.CMSG_BARRAGE_MSG, Buffer);
    }

    /// <summary>
    /// Feedback reuses the BarrageMsg type under the CMSG_FEEDBACK command id. The free text is
    /// passed through GameUtil.ToSBC before serialization, while the quick-pick text is sent as
    /// given.
    /// </summary>
    public static void SendFeedback(string contentText, string quickText)
    {
        contentText = GameUtil.ToSBC(contentText);

        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.BarrageMsg>(new EatGameMsg.BarrageMsg()
        {
            strMsg = contentText,
            playerGUID = GlobalData.instance.m_nGUID,
            quickMsg = quickText
        });
        SendMsgToMainServer((int)eGameMessage.CMSG_FEEDBACK, Buffer);
    }

    /// <summary>
    /// Wraps the command text in Msg_CToS_GM and sends it over the main-server connection, not the
    /// battle one.
    /// </summary>
    public static void SendGM(string content)
    {
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.Msg_CToS_GM>(new EatGameMsg.Msg_CToS_GM()
        {
            strGMMsg = content,
        });
        SendMsgToMainServer((int)eGameMessage.CMSG_GM, Buffer);
    }

    /// <summary>
    /// Layout is an int8 count, then count entries of int8 camp, int32 id and int32 exp, then the
    /// local player's rank as an int32. Entries arrive in rank order: the i-th entry becomes
    /// dictionary key i + 1.
    /// </summary>
    static void OnMsgRank(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);
        int count = dataBuffer.ReadInt8();
        Dictionary<int, Charactor2D> dict = new Dictionary<int, Charactor2D>();
        for (int i = 0; i < count; i++)
        {
            // A positive camp byte maps to 1 and any other value to -1; this is the int form of
            // the type that FindCharactor takes here.
            int camp = dataBuffer.ReadInt8() > 0 ? 1 : -1;
            int id;
            id = id = dataBuffer.ReadInt32();
            int exp = dataBuffer.ReadInt32();
            Charactor2D player = GameUtil.FindCharactor(id, camp);
            if (!player)
            {
                Debug.LogWarning("未找到ID   on msg rank:   roleId:" + id);
            }
            else
            {
                player.m_nExp = exp;
            }
            // Characters that were not found are still added, with a null value. This keeps the
            // rank keys contiguous from 1, so the UI gets a slot for every entry.
            dict.Add(i + 1, player);
        }

        int myRank = dataBuffer.ReadInt32();
        // The same dictionary and rank feed both the battle rank list and the minimap.
        UIBattle.instance.RefreshRankList(dict, myRank);
        MiniMap.instance.Refresh(dict, myRank);

    }

    /// <summary>
    /// Builds the end-of-round table from an int8 count of entries, each an int32 role id, int32
    /// kills, int32 exp and int8 type, numbered 1..count in wire order. Unknown roles get the name
    /// "--" and profession 1101 so the table keeps a row for them. Score, star amount and passward
    /// follow only in ESCAPE mode. In other modes they stay 0 and UIDietips is hidden.
    /// </summary>
    static void OnMsgRoundResult(int nMsgId, byte[] MsgData)
    {
        Debug.Log("<color=lime>游戏结束排行</color>");
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);
        int count = dataBuffer.ReadInt8();
        List<tagRankData> list = new List<tagRankData>();
        for (int i = 0; i < count; i++)
        {
            int roleId = dataBuffer.ReadInt32();
            int killNum = dataBuffer.ReadInt32();
            int exp = dataBuffer.ReadInt32();
            bool type = dataBuffer.ReadInt8() > 0;
            Charactor2D player = GameUtil.FindCharactor(roleId, type);

            tagRankData data = new tagRankData();
            list.Add(data);
            data.nRank = i + 1;
            data.exp = exp;
            data.nKillNum = killNum;
            if (player == null)
            {
                data.name = "--";
                data.isMainRole = false;
                data.profession = 1101;
            }
            else
            {
                data.isMainRole = player is Charactor2D_My;
                data.name = player.GetName();
                data.profession = player.m_nProfession;
                // Reads the "name" key from the role's JSON config; the cast requires that value
                // to be a string.
                data.roleName = (string)player.m_pRoleCfg["name"];
            }

        }
        // Disables the local role's component before the end-of-game effect is shown.
        UIBattle.instance.m_MyRole.enabled = false;

        int score = 0;
        int starAmount = 0;
        int passward = 0;
        // These trailing int32 fields are read only in ESCAPE mode, so the client's FightMode
        // decides whether they are consumed.
        if (BattleMain.instance.FightMode == eFightMode.ESCAPE)
        {
            score = dataBuffer.ReadInt32();
            starAmount = dataBuffer.ReadInt32();
            passward = dataBuffer.ReadInt32();
        }
        else
        {
            UIDietips.Hide();
        }
        UIBattle.instance.ShowGameEndEffect(list, score, starAmount, passward);
    }

    /// <summary>
    /// Sends no body; SendMsg forwards the null buffer with length 0.
    /// </summary>
    public static void SendLeaveRoom()
    {
        SendMsg((int)eGameMessage.CMSG_LEAVE_ROOM, null);
    }

    /// <summary>
    /// The payload is one float of remaining time, stored on UIBattle. In MELEE mode any value
    /// under 61 calls PlayBgSound with BG_SOUND2, so every time message in the last minute makes
    /// that call again.
    /// </summary>
    static void OnMsgRoundTime(int msgId, byte[] msgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(msgData);
        float fTime = dataBuffer.ReadFloat();
        UIBattle.instance.LeftTime = fTime;
        if(fTime < 61 && BattleMain.instance.FightMode == eFightMode.MELEE)
        {
            //对抗模式时间快结束播放音乐
            SoundMgr.instance.PlayBgSound(UILoading.BG_SOUND2);
        }

    }

    /// <summary>
    /// Writes a bool (true to match, false to cancel) and the mode as one byte into a 10-byte
    /// buffer. It then copies only the first GetPos() bytes, so the payload carries no unused tail
    /// of the allocation.
    /// </summary>
    public static void SendMatch(bool matchOrCancel, eFightMode mode)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.AllocBuffer(10);
        dataBuffer.WriteBool(matchOrCancel);
        dataBuffer.WriteInt8((byte)mode);
        byte[] data = new byte[dataBuffer.GetPos()];
        Buffer.BlockCopy(dataBuffer.GetBuffer(), 0, data, 0, dataBuffer.GetPos());
        SendMsg((int)eGameMessage.CMSG_MATCH_ROOM, data);
    }

    /// <summary>
    /// Stores the server-assigned role id in UIBattle.m_nRoleId. OnMsgChooseRole compares against
    /// it to decide which loaded model becomes the local player. The completion handler is then
    /// registered again for this match.
    /// </summary>
    static void OnMatchRoom(int nMsgId, byte[] msgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(msgData);
        int roldId = dataBuffer.ReadInt32();
        UIBattle.instance.m_nRoleId = roldId;
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)eGameMessage.SMSG_MATCH_ROOM_COMPLETE, OnMatchRoomComplete);

    }
    /// <summary>
    /// Reads an int32 scene type and applies it, in order, to scene parameters, the battle scene
    /// and the UI fight mode. The role-selection screen is told only after the handler has
    /// unregistered itself.
    /// </summary>
    static void OnMatchRoomComplete(int nMsgId, byte[] msgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(msgData);
        int type = dataBuffer.ReadInt32();
        GameUtil.SetSceneParams(type);
        BattleMain.instance.RefreshScene(type);
        UIBattle.instance.SetFightMode(type);
        // The handler removes its own registration after the match result, so a repeated
        // completion message is ignored until the next match's OK registers it again.
        LuaGameMain.instance.m_BattleMsgHandler.RemoveEvent((int)eGameMessage.SMSG_MATCH_ROOM_COMPLETE);
        UIChooseRole.instance.OnMatchRoomComplete();
    }

    /// <summary>
    /// Layout is monster id, int8 state, the other party's int32 id, then int8 flags for whether
    /// that party is a player and whether it is the attacker. A positive byte means true.
    /// </summary>
    static void OnMsgMonsterAttack(int nMsgId, byte[] msgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(msgData);

        int monsterId = dataBuffer.ReadInt32();
        int state = dataBuffer.ReadInt8();
        int myId = dataBuffer.ReadInt32();
        bool myIsPlayer = dataBuffer.ReadInt8() > 0;
        bool myIsAttacker = dataBuffer.ReadInt8() > 0;
        MonsterAIMgr.instance.StartAttack(monsterId, myId, state, myIsPlayer, myIsAttacker);

    }

    /// <summary>
    /// Layout is int32 monster id, int32 hp and an int8 flag where any positive value means the
    /// update concerns the local player.
    /// </summary>
    static void OnMsgMonsterHp(int nMsgId, byte[] msgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(msgData);

        int monsterId = dataBuffer.ReadInt32();
        int hp = dataBuffer.ReadInt32();
        bool isMyself = dataBuffer.ReadInt8() > 0;
        MonsterAIMgr.instance.RefreshMonsterHp(monsterId, hp, isMyself);
    }

    /// <summary>
    /// Layout is monster id, hp, x, y and skill id, then isMyself as an int32, type as an int8, and
    /// finally a length-prefixed UTF-8 string. All of it is passed to CreateMonster, with the
    /// position as a Vector3 whose z is 0.
    /// </summary>
    static void OnMsgMonsterEnterView(int nMsgId, byte[] msgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(msgData);

        int MonsterID = dataBuffer.ReadInt32();
        int HP = dataBuffer.ReadInt32();
        float Pos_x = dataBuffer.ReadFloat();
        float Pos_y = dataBuffer.ReadFloat();
        int skillId = dataBuffer.ReadInt32();
        int isMyself = dataBuffer.ReadInt32();
        int type = dataBuffer.ReadInt8();
        // The string's byte count comes as an int32 before the bytes, and ReadUTF8String consumes
        // exactly that many.
        int len = dataBuffer.ReadInt32();
        string itemNumList = dataBuffer.ReadUTF8String(len);

        MonsterAIMgr.instance.CreateMonster(MonsterID, new Vector3(Pos_x, Pos_y), HP, isMyself, type, itemNumList, skillId);
    }
    /// <summary>
    /// A monster leaving view is handled through MonsterDead with just its int32 id.
    /// </summary>
    public static void OnMsgMonsterLeaveView(int nMsgId, byte[] msgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(msgData);

        int MonsterID = dataBuffer.ReadInt32();

        MonsterAIMgr.instance.MonsterDead(MonsterID);
    }

    /// <summary>
    /// Layout is an int32 id and two floats; the position reaches OnMonsterMove with z = 0.
    /// </summary>
    public static void OnMsgMonsterLocation(int nMsgId, byte[] msgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(msgData);

        int monsterId = dataBuffer.ReadInt32();
        float x = dataBuffer.ReadFloat();
        float y = dataBuffer.ReadFloat();
        MonsterAIMgr.instance.OnMonsterMove(monsterId, new Vector3(x, y));
    }

    /// <summary>
    /// Serializes the motion as protobuf and broadcasts it through SendToAllPlayerButMe, which
    /// wraps it with its command id. OnMsgMotionState parses the same MsgMotionState type when it
    /// arrives.
    /// </summary>
    public static void SendMotionState(int nRoleId, Charactor2D.eMotionState eState, string ActionName, float ActionTime, float ActionSpeed)
    {

        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.MsgMotionState>(new EatGameMsg.MsgMotionState()
        {
            m_nRoleId = nRoleId,
            state = (int)eState,
            actionName = ActionName,
            fActionTime = ActionTime,
            fActionSpeed = ActionSpeed,
        });
        SendToAllPlayerButMe((int)eGameMessage.CMSG_PLAY_ANIMATION, Buffer);
    }

    /// <summary>
    /// Messages for role ids with no local character are ignored. The state int is cast back to
    /// Charactor2D.eMotionState.
    /// </summary>
    public static void OnMsgMotionState(int nMsgId, byte[] msgData)
    {
        EatGameMsg.MsgMotionState msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgMotionState>(msgData);
        Charactor2D charactor = GameUtil.FindCharactor(msg.m_nRoleId);
        if (charactor == null)
        {
            return;
        }
        charactor.ChangeMotionState((Charactor2D.eMotionState)msg.state, msg.actionName, msg.fActionTime, msg.fActionSpeed);
    }

    /// <summary>
    /// Identifies the role by id plus a player flag (true when not IsNpc), because FindCharactor
    /// looks ids up per kind. It uses SendToAllPlayer rather than the but-me variant, so the sender
    /// is not excluded.
    /// </summary>
    public static void SendDelBuff(Charactor2D pRole, int nBuffId)
    {
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.MsgDelBuff>(new EatGameMsg.MsgDelBuff()
        {
            nRoleID = pRole.m_nRoleId,
            bRoleIsPlayer = !pRole.IsNpc(),
            nBuffId = nBuffId
        });
        SendToAllPlayer((int)eGameMessage.CMSG_DEL_BUFF, Buffer);
    }

    static void OnMsgDelBuff(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgDelBuff msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgDelBuff>(MsgData);
        Charactor2D charactor = GameUtil.FindCharactor(msg.nRoleID, msg.bRoleIsPlayer);
        if (charactor == null)
        {
            return;
        }
        // The loop stops after the first buff whose template id matches, so other buffs with the
        // same template stay attached.
        Buff[] pBuffs = charactor.GetComponents<Buff>();
        foreach (Buff one in pBuffs)
        {
            if (one.m_nTemplateId == msg.nBuffId)
            {
                one.DestroyMyself();
                break;
            }
        }
    }

    /// <summary>
    /// Raw layout is int8 target flag, int32 target id, int32 buff id, int8 maker flag and int32
    /// maker id, in the order OnMsgAddBuff reads them. At one byte per int8 and four per int32,
    /// that is 14 bytes of the 20 allocated, and only those 14 are copied out.
    /// </summary>
    public static void SendAddBuff(Charactor2D pMaker, Charactor2D pRole, int nBuffId)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.AllocBuffer(20);

        // 1 marks a player and 0 an NPC; OnMsgAddBuff turns any positive byte back into true.
        dataBuffer.WriteInt8((byte)(pRole.IsNpc() ? 0 : 1));
        dataBuffer.WriteInt32(pRole.m_nRoleId);

        dataBuffer.WriteInt32(nBuffId);

        dataBuffer.WriteInt8((byte)(pMaker.IsNpc() ? 0 : 1));
        dataBuffer.WriteInt32(pMaker.m_nRoleId);

        byte[] data = new byte[dataBuffer.GetPos()];
        Buffer.BlockCopy(dataBuffer.GetBuffer(), 0, data, 0, dataBuffer.GetPos());
        SendMsg((int)eGameMessage.CMSG_ADD_BUFF, data);
    }

    /// <summary>
    /// Both the target and the maker must be found locally. If either is missing, the handler
    /// returns before AddBuff and any trailing bytes stay unread.
    /// </summary>
    static void OnMsgAddBuff(int nMsgId, byte[] MsgData)
    {

        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);

        int nRoleID_type = dataBuffer.ReadInt8();
        int nRoleID = dataBuffer.ReadInt32();

        int nBuffId = dataBuffer.ReadInt32();

        int nMakerIs_type = dataBuffer.ReadInt8();
        int nMakerId = dataBuffer.ReadInt32();

        Charactor2D charactor = GameUtil.FindCharactor(nRoleID, nRoleID_type > 0);
        if (charactor == null)
        {
            return;
        }

        Charactor2D maker = GameUtil.FindCharactor(nMakerId, nMakerIs_type > 0);
        if (maker == null)
        {
            return;
        }

        Buff buff = charactor.AddBuff(nBuffId, maker);
        // A trailing int32 item id is read only when AddBuff returns a Buff_16, and it is stored
        // on that buff.
        if (buff is Buff_16)
        {

            int itemId = dataBuffer.ReadInt32();
            (buff as Buff_16).m_nItemId = itemId;
        }

    }


    /// <summary>
    /// Throttled: a call less than 1/30 s (about 33 ms) after the last accepted one returns without
    /// sending, even with bMoveNow set. The timestamp is static and shared by every role passed in.
    /// For example, after a send at 2.000 s, a call at 2.020 s is skipped and one at 2.040 s goes
    /// out.
    /// </summary>
    public static void SendPlayerInfo(Charactor2D pRole, bool bMoveNow = false)
    {
        if (Time.time - m_fLastSendPlayerInfoTime < (1.0f / 30.0f))
        {
            return;
        }
        m_fLastSendPlayerInfoTime = Time.time;

        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.AllocBuffer(100);


        // Field order is id, motion state, buff move speed, x, y, input x and y, rotation x, y and
        // z, the move-now bool, hp and exp. OnMsgPlayerInfo reads the same order up to hp.
        dataBuffer.WriteInt32(pRole.m_nRoleId);
        dataBuffer.WriteInt32((int)pRole.m_MotionState);
        dataBuffer.WriteFloat(pRole.m_fBuffMoveSpeed);

        dataBuffer.WriteFloat(pRole.transform.position.x);
        dataBuffer.WriteFloat(pRole.transform.position.y);

        Vector2 vInput = Vector2.zero;
        // The local role's input is computed fresh by CalcInput; other roles send their stored
        // input from GetInput.
        if (pRole is Charactor2D_My)
        {
            vInput = (pRole as Charactor2D_My).CalcInput();
        }
        else
        {
            vInput = pRole.GetInput();
        }

        dataBuffer.WriteFloat(vInput.x);
        dataBuffer.WriteFloat(vInput.y);

        dataBuffer.WriteFloat(pRole.m_pModelHolder.eulerAngles.x);
        dataBuffer.WriteFloat(pRole.m_pModelHolder.eulerAngles.y);
        dataBuffer.WriteFloat(pRole.m_pModelHolder.eulerAngles.z);
        dataBuffer.WriteBool(bMoveNow);

        dataBuffer.WriteInt32(pRole.m_nHp);

        dataBuffer.WriteInt32(pRole.m_nExp);

        byte[] data = new byte[dataBuffer.GetPos()];
        Buffer.BlockCopy(dataBuffer.GetBuffer(), 0, data, 0, dataBuffer.GetPos());
        SendMsg((int)eGameMessage.CMSG_ROLE_INFO, data);
    }

    /// <summary>
    /// Applies another client's role snapshot to its local copy, covering speed, rotation, input,
    /// position, hp and motion state. MsgRoleInfo serves here only as a holder for the decoded
    /// fields. Unknown role ids are dropped.
    /// </summary>
    static void OnMsgPlayerInfo(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgRoleInfo msg = new EatGameMsg.MsgRoleInfo();
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);

        msg.nRoleID = dataBuffer.ReadInt32();
        msg.MotionState = dataBuffer.ReadInt32();
        msg.fExtraMoveX = dataBuffer.ReadFloat();
        msg.Pos_x = dataBuffer.ReadFloat();
        msg.Pos_y = dataBuffer.ReadFloat();
        msg.vInput_x = dataBuffer.ReadFloat();
        msg.vInput_y = dataBuffer.ReadFloat();
        msg.Rotate_x = dataBuffer.ReadFloat();
        msg.Rotate_y = dataBuffer.ReadFloat();
        msg.Rotate_z = dataBuffer.ReadFloat();
        msg.bMoveNow = dataBuffer.ReadBool();
        msg.HP = dataBuffer.ReadInt32();

        Charactor2D pRole = GameUtil.FindCharactor(msg.nRoleID);
        if (pRole == null)
        {
            return;
        }

        // For the local role only the input is taken from the message. m_vLastNoneZeroInput is
        // updated only when the new input is non-zero, so a zero input keeps the previous
        // direction there.
        if (UIBattle.instance.m_MyRole == pRole)
        {
            pRole.m_vInput.x = msg.vInput_x;
            pRole.m_vInput.y = msg.vInput_y;
            if (pRole.m_vInput.x != 0 || pRole.m_vInput.y != 0)
            {
                pRole.m_vLastNoneZeroInput = pRole.m_vInput;
            }
            return;   //我自己的同步信息屏蔽掉
        }



        pRole.m_fBuffMoveSpeed = msg.fExtraMoveX;

        Vector3 v3Rotate = new Vector3(msg.Rotate_x, msg.Rotate_y, msg.Rotate_z);
        pRole.m_TargetRotation = Quaternion.Euler(v3Rotate);

        Vector2 vAutoDir = new Vector2(msg.vInput_x, msg.vInput_y);
        pRole.m_vInput = vAutoDir;

        Vector3 targetPos = new Vector3(msg.Pos_x, msg.Pos_y, pRole.transform.position.z);
        float disance = Vector3.Distance(targetPos, pRole.transform.position);
        // The catch-up speed grows with the square of the position error. A distance of 0.5 gives
        // 1.25 and 0.7 gives 1.49. Anything from about 0.775 upward is capped at 1.6.
        pRole.m_fSyncMoveSpeed = 1f + disance * disance;
        if (pRole.m_fSyncMoveSpeed >= 1.6f)
        {
            pRole.m_fSyncMoveSpeed = 1.6f;
        }

        // Running tweens are killed without completing before the new Move, so no earlier tween
        // keeps moving the role toward an older target.
        foreach (var one in pRole.m_TweenerList)
        {
            one.Kill(false);
        }
        pRole.m_TweenerList.Clear();


        pRole.Move(targetPos);

        //距离过远直接同步
        if (msg.bMoveNow || disance >= 10.0f)
        {
            pRole.transform.position = targetPos;
        }


        // A reborn is detected when hp goes from 0 or below to positive while the role is not
        // hurt. LifeChanged(false) runs first, and SetReborn follows only in that case.
        if (pRole.m_nHp != msg.HP)
        {
            bool bReborn = false;
            if (pRole.m_nHp <= 0 && msg.HP > 0 && !pRole.IsHurt())
            {
                bReborn = true;
            }
            pRole.m_nHp = msg.HP;
            pRole.m_nExp = pRole.m_nHp;  //经验数值与hp同步

            pRole.LifeChanged(false);
            if (bReborn)
            {
                pRole.SetReborn();
            }
        }
        // The motion state is changed only when it differs, so repeated snapshots do not restart
        // the current state.
        if ((int)pRole.m_MotionState != msg.MotionState)
        {
            pRole.ChangeMotionState((Charactor2D.eMotionState)msg.MotionState);
        }
    }

    /// <summary>
    /// Removes the role from PlayerMgr. The local role's GameObject is kept, while any other role's
    /// GameObject is destroyed.
    /// </summary>
    static void OnMsgPlayerLeave(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgPlayerId msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgPlayerId>(MsgData);
        Charactor2D pRole = PlayerMgr.instance.FindPlayer((int)msg.RoleID);
        if (pRole == null)
        {
            return;
        }

        PlayerMgr.instance.RemovePlayer(pRole);

        if (pRole is Charactor2D_My)
        {
            return;
        }

        GameObject.Destroy(pRole.gameObject);
    }

    /// <summary>
    /// Takes ids from the two characters, with the player flag true for anything that is not IsNpc,
    /// and forwards them to the id-based overload.
    /// </summary>
    public static void SendPlayerHurt(int nBulletId, Charactor2D attacker, Charactor2D defener, int nDemageAttacker, int nDemageDefener, bool bBoost, int nEnemySkillId)
    {
        SendPlayerHurt(nBulletId, attacker.m_nRoleId, !attacker.IsNpc(),
            defener.m_nRoleId, !defener.IsNpc(), nDemageAttacker, nDemageDefener, bBoost, nEnemySkillId);

    }

    /// <summary>
    /// The sent payload is a raw DataBuffer: attacker id, attacker flag byte, defender id, defender
    /// flag byte, attacker damage, defender damage and the enemy skill id, each id or amount an
    /// int32.
    /// </summary>
    public static void SendPlayerHurt(int nBulletId, int nAttackerId, bool attackerIsPlayer,
        int nBeAttackerId, bool isPlayer,
        int nDemageAttacker, int nDemageDefener, bool bBoost, int nEnemySkillId)
    {
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.MsgPlayerHurt>(new EatGameMsg.MsgPlayerHurt()
        {
            nBulletId = nBulletId,
            nAttackerId = nAttackerId,
            nBeAttackerId = nBeAttackerId,
            nHP = nDemageDefener
        });
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.AllocBuffer(30);

        dataBuffer.WriteInt32(nAttackerId);
        dataBuffer.WriteInt8((byte)(attackerIsPlayer ? 1 : 0));

        dataBuffer.WriteInt32(nBeAttackerId);
        dataBuffer.WriteInt8((byte)(isPlayer ? 1 : 0));

        dataBuffer.WriteInt32(nDemageAttacker);
        dataBuffer.WriteInt32(nDemageDefener);
        dataBuffer.WriteInt32(nEnemySkillId);

        byte[] data = new byte[dataBuffer.GetPos()];
        // Fully qualified because the local variable named Buffer hides System.Buffer inside this
        // method.
        System.Buffer.BlockCopy(dataBuffer.GetBuffer(), 0, data, 0, dataBuffer.GetPos());
        SendMsg((int)eGameMessage.CMSG_PLAYER_HURT, data);
    }

    /// <summary>
    /// Reads defender id and flag, attacker id and flag, defender damage, attacker damage, enemy
    /// skill id, defender hp, attacker hp, then an int8 where exactly 1 sets left. Each side is
    /// updated only if found locally, and the other side may still be null when passed into AddHp.
    /// </summary>
    static void OnMsgPlayerHurt(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);

        int nBeAttackerId = dataBuffer.ReadInt32();
        bool isPlayer = dataBuffer.ReadInt8() > 0;

        int nAttackerId = dataBuffer.ReadInt32();
        bool attackerIsPlayer = dataBuffer.ReadInt8() > 0;

        int nDemageDefener = dataBuffer.ReadInt32();
        int nDemageAttacker = dataBuffer.ReadInt32();

        int nEnemySkillId = dataBuffer.ReadInt32();

        int nBeAttackerHp = dataBuffer.ReadInt32();
        int nAttackerHp = dataBuffer.ReadInt32();

        bool left = (dataBuffer.ReadInt8()==1);

        Charactor2D attacker = GameUtil.FindCharactor(nAttackerId, attackerIsPlayer);
        Charactor2D defener = GameUtil.FindCharactor(nBeAttackerId, isPlayer);

        if (defener)
        {
            // The defender's amount is passed as received and the attacker's is negated. Each call
            // also carries the hp the message gave for that side.
            defener.AddHp(nDemageDefener, attacker, nBeAttackerHp);
        }
        if (attacker)
        {
            attacker.AddHp(-nDemageAttacker, defener, nAttackerHp);
            if (nEnemySkillId > 0)
            {
                attacker.UseSkill(nEnemySkillId);
            }
            // A non-player attacker is reported to MonsterAIMgr by id, together with the defender.
            if (!attackerIsPlayer)
            {
                MonsterAIMgr.instance.OnMonsterHurt(nAttackerId, defener);
            }
            // The effect appears only for the local role as attacker, when the flag byte was 1 and
            // the attacker damage is positive.
            if (left && UIBattle.instance.m_MyRole == attacker && nDemageAttacker > 0)
            {
                UIBattle.instance.ShowPollutiHurtEffect();
            }

        }
    }

    public static void SendLogin()
    {
        EatGameMsg.MsgPlayerId msg = new EatGameMsg.MsgPlayerId();
        byte[] buffer = ProtobufHelper.Serialize<EatGameMsg.MsgPlayerId>(msg);
    }

    /// <summary>
    /// Odd role ids go to the Left camp and the rest to Right. For example, 7 gives Left and 8
    /// gives Right; a negative odd id yields -1 from %, so it lands in Right.
    /// </summary>
    static void OnMsgLoginRes(int nMsgId, byte[] MsgData)
    {
        EatGameMsg.MsgPlayerId msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgPlayerId>(MsgData);
        int roleid = (int)msg.RoleID;
        UIBattle.instance.m_nRoleId = roleid;
        if (roleid % 2 == 1)
            UIBattle.instance.m_eCamp = eCamp.Left;
        else
            UIBattle.instance.m_eCamp = eCamp.Right;
    }

    /// <summary>
    /// Wraps the inner command id and payload in MsgSendToAllPlayer and sends it as
    /// CMSG_SEND_TO_ALL_PLAYER_BUT_ME.
    /// </summary>
    static void SendToAllPlayerButMe(int nMsgId, byte[] MsgData)
    {
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.MsgSendToAllPlayer>(new EatGameMsg.MsgSendToAllPlayer()
        {
            nCommand = nMsgId,
            extraMsg = MsgData
        });
        SendMsg((int)eGameMessage.CMSG_SEND_TO_ALL_PLAYER_BUT_ME, Buffer);
    }

    /// <summary>
    /// Same wrapping as SendToAllPlayerButMe, but under CMSG_SEND_TO_ALL_PLAYER, so the sender is
    /// not excluded.
    /// </summary>
    public static void SendToAllPlayer(int nMsgId, byte[] MsgData)
    {
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.MsgSendToAllPlayer>(new EatGameMsg.MsgSendToAllPlayer()
        {
            nCommand = nMsgId,
            extraMsg = MsgData
        });
        SendMsg((int)eGameMessage.CMSG_SEND_TO_ALL_PLAYER, Buffer);
    }

    /// <summary>
    /// Carries the game instance id and the current Time.time. It calls the battle handler
    /// directly, so unlike SendMsg there is no open-connection check.
    /// </summary>
    public static void SendPingMsg(int nGameInstanceId)
    {
        byte[] Buffer = ProtobufHelper.Serialize<EatGameMsg.MsgPing>(new EatGameMsg.MsgPing()
        {
            nId = nGameInstanceId,
            fTime = Time.time
        });

        LuaGameMain.instance.m_BattleMsgHandler.SendMsg((int)eGameMessage.CMSG_PING, Buffer, Buffer.Length);
    }

    /// <summary>
    /// The name is sent as an int32 UTF-8 byte count followed by those bytes, matching
    /// ReadUTF8String(len) in OnMsgChooseRole. The count is in bytes, not characters: two
    /// characters of three bytes each write a count of 6.
    /// </summary>
    public static void SendChooseRole(int nRoleId, int nTemplateId, string Name, int skinId)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.AllocBuffer(100);
        dataBuffer.WriteInt32(nRoleId);
        dataBuffer.WriteInt32(nTemplateId);

        //Name
        byte[] nameData = Encoding.UTF8.GetBytes(Name);
        dataBuffer.WriteInt32(nameData.Length);
        dataBuffer.WriteBytes(nameData, nameData.Length);
        dataBuffer.WriteInt32(skinId);
        byte[] data = new byte[dataBuffer.GetPos()];
        Buffer.BlockCopy(dataBuffer.GetBuffer(), 0, data, 0, dataBuffer.GetPos());
        SendMsg((int)eGameMessage.CMSG_PLAYER_CHOOSE_ROLE, data);
    }

    /// <summary>
    /// Creates or replaces the character for a role when the server reports its choice. The model
    /// is loaded asynchronously, and all setup happens in the load callback.
    /// </summary>
    static void OnMsgChooseRole(int nMsgId, byte[] MsgData)
    {
        DataBuffer dataBuffer = new DataBuffer();
        dataBuffer.Attach(MsgData);

        int nRoleId = dataBuffer.ReadInt32();
        Debug.LogFormat("<color=lime><size=15>选择角色 roleID:{0}</size></color>", nRoleId);
        int nTemplateId = dataBuffer.ReadInt32();

        int nNameLen = dataBuffer.ReadInt32();
        string strName = dataBuffer.ReadUTF8String(nNameLen);
        int nSkinId = dataBuffer.ReadInt32();

        Charactor2D charator = PlayerMgr.instance.FindPlayer(nRoleId);
        // The same role reporting the same template is a duplicate and is ignored. A new template
        // for a known role loads a fresh model in place of the old one.
        if (charator != null)
        {
            if (charator.m_nTemplateId == nTemplateId)
            {
                return;
            }
            PlayerMgr.instance.RemovePlayer(charator);
            GameObject.Destroy(charator.gameObject);
        }

        JsonData pHeroData = GameUtil.m_pHeroCfg[nTemplateId.ToString()];

        bool bIsMainRole = false;

        // A skin id of -1 selects the hero config's default model; any other value must be a key
        // in the skin config.
        string _model = nSkinId == -1 ? (string)pHeroData["model"] : (string)GameUtil.m_pSkinCfg[nSkinId.ToString()]["prefabs"];
        string assetPath = "Prefabs/Role/" + _model;
        AssetMgr.instance.LoadInstanceAsync(assetPath, (loadedPath, loadedObject) =>
        {
            GameObject role = (GameObject)loadedObject;
            Charactor2D pRole;
            // The role whose id matches the one stored by OnMatchRoom becomes the local player. It
            // gets Charactor2D_My and the camera follow, the hero picker is destroyed, monsters
            // are cleared, attacking starts disabled and FPS recording is attached.
            if (UIBattle.instance.m_nRoleId == nRoleId)
            {
                pRole = role.AddComponent<Charactor2D_My>();
                UIBattle.instance.m_MyRole = pRole as Charactor2D_My;
                BattleMain.instance.m_MyRole = pRole as Charactor2D_My;
                GameObject.FindObjectOfType<MyFollowTarget>().target = pRole.transform;
                bIsMainRole = true;
                GameObject.Destroy(UISelectHero.instance.gameObject);
                LuaGameMain.instance.StartCoroutine(CaclFrame());

                MonsterAIMgr.instance.Clear();
                pRole.m_bCanAttack = false;
                Debug.Log("<color=red>create 主角    roleId:</color>" + nRoleId);
                UIBattle.instance.gameObject.AddComponent<FPSAndPingRecord>();
            }
            else
            {
                pRole = role.AddComponent<Charactor2D>();
                // Remote roles get a rigidbody mass of 1000 and a zero auto direction.
                pRole.GetComponent<Rigidbody>().mass = 1000;
                pRole.m_vAutoDir = Vector2.zero;
                Debug.Log("<color=yellow>create Role     roleID:</color>" + nRoleId);
            }

            // The "model" child is moved to the Enemy layer for both local and remote roles.
            GameUtil.SetLayer(pRole.transform.Find("model").gameObject, LayerMask.NameToLayer("Enemy"));

            // The role is added to PlayerMgr inside the callback, so FindPlayer cannot see it
            // until loading has completed.
            PlayerMgr.instance.AddPlayer(pRole);
            pRole.m_nRoleId = nRoleId;

            // Placement comes from GetBornPos, copied into a new Vector3. Name, template Init and
            // the life refresh follow, and the name is hidden last.
            Vector3 pos = pRole.GetBornPos();
            pRole.transform.position = new Vector3(pos.x, pos.y, pos.z);

            pRole.SetName(strName);
            pRole.Init(nTemplateId);
            pRole.LifeChanged(true);
            pRole.SetNameVisiable(false);
            if (bIsMainRole)
            {
                UIBattle.instance.OnChooseRole();
            }
            SoundMgr.instance.PlayBgSound(UILoading.BG_SOUND1);
        });
    }

    static IEnumerator CaclFrame()
    {
        yield return new WaitForSeconds(3);
    }

    /// <summary>
    /// A null body goes to the battle handler immediately with length 0. A non-null body is dropped
    /// without any log when the handler is missing or not open.
    /// </summary>
    public static void SendMsg(int nMsgId, byte[] pBuffer)
    {
        if (pBuffer == null)
        {
            LuaGameMain.instance.m_BattleMsgHandler.SendMsg(nMsgId, null, 0);
            return;
        }

        bool bNeedDisConnect = LuaGameMain.instance.m_BattleMsgHandler == null || !LuaGameMain.instance.m_BattleMsgHandler.IsOpen();
        if (bNeedDisConnect)
        {
            return;
        }

        int nRetCode = LuaGameMain.instance.m_BattleMsgHandler.SendMsg(nMsgId, pBuffer, pBuffer.Length);
    }

    /// <summary>
    /// Follows the same pattern for the main-server handler, except that a missing or closed
    /// connection logs an error before the body is dropped.
    /// </summary>
    static void SendMsgToMainServer(int nMsgId, byte[] pBuffer)
    {
        if (pBuffer == null)
        {
            LuaGameMain.instance.m_MsgHandler.SendMsg(nMsgId, null, 0);
            return;
        }
        bool bNeedDisConnect = LuaGameMain.instance.m_MsgHandler == null || !LuaGameMain.instance.m_MsgHandler.IsOpen();
        if (bNeedDisConnect)
        {
            Debug.LogError("主服务器已断开连接");
            return;
        }
        LuaGameMain.instance.m_MsgHandler.SendMsg(nMsgId, pBuffer, pBuffer.Length);
    }
}
