using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Jobs 17 and 18: buffs and items, each from the start with a second player in the melee room.
public class BuffItemTests
{
    class ItemRoom : Melee
    {
        public ItemRoom() : base(true) { }
    }

    /// <summary>The melee room with the own fish held still; the second player keeps what it gets under the ids.</summary>
    static Melee Still(params int[] ids)
    {
        Melee m = new ItemRoom();
        foreach (int id in ids)
            m.m_Conn.RegEvent(id, (i, body) => m.m_Got.Add((i, body)));
        m.m_Mine.m_vAutoDir = Vector2.zero;
        return m;
    }

    /// <summary>The fish's buff of that class (some classes are not public).</summary>
    static Buff Has(Charactor2D fish, string name)
    {
        return fish.GetComponents<Buff>().FirstOrDefault(b => b.GetType().Name == name);
    }

    static Item Lying(Melee m, int template)
    {
        Item item = null;
        Assert.True(m.Until(() => (item = ItemMgr.instance.GetItemsByTemplateId(template).FirstOrDefault()) != null, 12));
        return item;
    }

    /// <summary>Keeps the item on the fish until it is gone.</summary>
    static void SwimOver(Melee m, Charactor2D fish, Item item)
    {
        int id = item.m_nId;
        Assert.True(m.Until(() => { if (item) item.transform.position = fish.transform.position; return ItemMgr.instance.GetItem(id) == null; }));
    }

    static BattleServer.Room Room(Melee m)
    {
        return m.Server(m.m_nRoleId).m_Room;
    }

    static void Release(Melee m, int kind)
    {
        lock (m.m_Host.m_Battle.m_Lock)
        {
            Room(m).m_nRelease = kind;
            Room(m).m_fNextRelease = 0;
        }
    }

    static void AddBuff(Melee m, Charactor2D target, int buffId)
    {
        m.m_Conn.SendMsg((int)eGameMessage.CMSG_ADD_BUFF, new byte[] { 1 }.Concat(BitConverter.GetBytes(target.m_nRoleId)).Concat(BitConverter.GetBytes(buffId))
            .Concat(new byte[] { 1 }).Concat(BitConverter.GetBytes(m.m_nRoleId)).ToArray());
    }

    [Fact]
    public void AFishSwimmingOverAnItemEatsItOnBothClientsABuffItemTimesItsBuffAndASkillItemCastsItsSkill()
    {
        using Melee m = Still((int)NetCmd.SIEatItem, (int)eGameMessage.SMSG_ADD_BUFF);
        Charactor2D_My mine = m.m_Mine;

        Item speed = Lying(m, 3101);
        int id = speed.m_nId;
        SwimOver(m, mine, speed);
        Assert.True(m.Until(() => m.Got((eGameMessage)NetCmd.SIEatItem).Any(b => Int(b, 0) == mine.m_nRoleId && Int(b, 4) == id)));
        Assert.True(m.Until(() => mine.GetComponent<Buff_16>() != null));
        Assert.Equal(id, mine.GetComponent<Buff_16>().m_nItemId);
        Assert.Equal(0.15f, mine.m_fBuffMoveSpeed, 3);
        Transform tip = UIBattle.instance.transform.Find("liveUI/Item/tips");
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("加速", tip.Find("Text").GetComponent<Text>().text);
        Assert.Contains(tip.Find("time").GetComponent<Text>().text, new[] { "10", "9" });
        Assert.Contains(m.Got(eGameMessage.SMSG_ADD_BUFF), b => Int(b, 1) == mine.m_nRoleId && Int(b, 5) == 1601 && Int(b, 14) == id);
        Assert.True(m.Until(() => mine.m_fBuffMoveSpeed == 1 && !tip.gameObject.activeSelf, 12));
        Assert.Null(mine.GetComponent<Buff_16>());

        Item inflate = Lying(m, 3202);
        SwimOver(m, mine, inflate);
        GameObject icon = UIBattle.instance.transform.Find("liveUI/Item/Item").gameObject;
        Assert.True(m.Until(() => icon.activeSelf));
        EngineLoop.Click(icon);
        Assert.True(m.Until(() => mine.GetComponent<Buff_9>() != null && !icon.activeSelf));
        Assert.Null(mine.FindSkill(2202));
    }

    [Fact]
    public void ReleasedItemsActInkCoversTheOthersWaterPlantsHideNamesABubbleWrapsAndSilencesABarrierLands()
    {
        using Melee m = Still((int)NetCmd.SICreateItems, (int)eGameMessage.SMSG_ADD_BUFF);
        Charactor2D_My mine = m.m_Mine;

        // Ink: the skill item's skill lays an ink cloud that slows the fish it touches; the others' screens are covered.
        SwimOver(m, mine, Lying(m, 3201));
        EngineLoop.Click(UIBattle.instance.transform.Find("liveUI/Item/Item").gameObject);
        Assert.True(m.Until(() => m.Got((eGameMessage)NetCmd.SICreateItems).Any(b => Int(b, 13) == 3303 && Int(b, 17) == mine.m_nRoleId)));
        Item ink = Lying(m, 3303);
        m.Frames(0.5f);
        Assert.False(ink.gameObject.activeSelf);
        CuttlefishInk cloud = null;
        Assert.True(m.Until(() => (cloud = GameObject.FindObjectOfType<CuttlefishInk>()) != null));
        m.Info(cloud.transform.position, 100, 10);
        Assert.True(m.Until(() => Has(m.m_Theirs, "Buff_3") != null));
        Assert.True(m.Until(() => m.Got(eGameMessage.SMSG_ADD_BUFF).Any(b => Int(b, 1) == m.m_nRoleId && Int(b, 5) == 301)));

        // Water plants hide the name of a fish inside them from one outside.
        Release(m, 1);
        Item plants = Lying(m, 3302);
        mine.transform.position = plants.transform.position - Vector3.right * 4;
        m.Info(plants.transform.position, 100, 10);
        Assert.True(m.Until(() => !m.m_Theirs.m_bNameVisable));
        m.Info(plants.transform.position + Vector3.right * 8, 100, 10);
        Assert.True(m.Until(() => m.m_Theirs.m_bNameVisable));

        // A bubble, once it stops flashing, silences the fish it touches and wraps it until the buff's time is up.
        Release(m, 2);
        Item bubble = Lying(m, 3304);
        m.Frames(2.1f);
        Assert.True(m.Until(() => { bubble.transform.position = mine.transform.position; return Has(mine, "Buff_23") != null; }));
        Assert.True(m.Until(() => !mine.m_bCanUseSkill));
        Item wrap = Lying(m, 3305);
        Assert.True(m.Until(() => wrap.transform.parent == mine.transform));
        Assert.True(m.Until(() => m.Got(eGameMessage.SMSG_ADD_BUFF).Any(b => Int(b, 1) == mine.m_nRoleId && Int(b, 5) == 2301)));
        Assert.True(m.Until(() => mine.m_bCanUseSkill && ItemMgr.instance.GetItemsByTemplateId(3305).Count == 0, 5));

        // A barrier lands where it is released.
        Release(m, 0);
        Item barrier = Lying(m, 3301);
        byte[] made = m.Got((eGameMessage)NetCmd.SICreateItems).Last(b => Int(b, 13) == 3301);
        Assert.Equal(new Vector2(BitConverter.ToSingle(made, 1), BitConverter.ToSingle(made, 5)), (Vector2)barrier.transform.position);
    }

    [Fact]
    public void BuffsGoToTheOtherClientAndComeFromItsAddAndDeleteBuffMessages()
    {
        using Melee m = Still((int)eGameMessage.SMSG_ADD_BUFF);
        Charactor2D_My mine = m.m_Mine;
        m.Frames(0.2f);

        // The bite holds the bitten fish on both clients, until its time is up.
        m.Info(mine.transform.position + Vector3.right, 100, 10);
        Assert.True(m.Until(() => mine.m_AttackTargetList.Contains(m.m_Theirs)));
        EngineLoop.PointerDown(UIBattle.instance.transform.Find("liveUI/contains/btSkill1").gameObject);
        EngineLoop.PointerUp(UIBattle.instance.transform.Find("liveUI/contains/btSkill1").gameObject);
        Assert.True(m.Until(() => Has(m.m_Theirs, "Buff_5") != null));
        Assert.True(m.Until(() => m.Got(eGameMessage.SMSG_ADD_BUFF).Any(b => Int(b, 1) == m.m_nRoleId && Int(b, 5) == 501)));
        Assert.True(m.Until(() => Has(m.m_Theirs, "Buff_5") == null, 3));

        // The other's buff on the own fish, ended by its delete-buff envelope.
        AddBuff(m, mine, 801);
        Assert.True(m.Until(() => mine.GetComponent<Buff_8>() != null && !mine.m_bCanMove));
        m.m_Conn.SendMsg((int)eGameMessage.CMSG_SEND_TO_ALL_PLAYER, ProtobufHelper.Serialize(new EatGameMsg.MsgSendToAllPlayer
        {
            nCommand = (int)eGameMessage.CMSG_DEL_BUFF,
            extraMsg = ProtobufHelper.Serialize(new EatGameMsg.MsgDelBuff { nRoleID = mine.m_nRoleId, bRoleIsPlayer = true, nBuffId = 801 })
        }));
        Assert.True(m.Until(() => mine.GetComponent<Buff_8>() == null && mine.m_bCanMove));

        // The other's sprint runs on its own client only: here it ends at once and leaves the fish's speed alone.
        AddBuff(m, m.m_Theirs, 201);
        m.Frames(0.3f);
        Assert.Null(Has(m.m_Theirs, "Buff_2"));
        Assert.Equal(1, m.m_Theirs.m_fBuffMoveSpeed);
    }

    [Fact]
    public void BuffRulesClassByTypeOpposedBuffsEndedAndRestoredAndAnItemEatenOnce()
    {
        using Melee m = Still((int)NetCmd.SIEatItem, (int)NetCmd.SIDestroyItem);
        Charactor2D_My mine = m.m_Mine;

        // The protecting buff ends the slowing and pulling ones it is opposed to, which give back what they took.
        mine.AddBuff(301, mine);
        mine.AddBuff(801, m.m_Theirs);
        m.Frames(0.1f);
        Assert.Equal((0.5f, false), (mine.m_fBuffMoveSpeed, mine.m_bCanMove));
        mine.AddBuff(101, mine);
        m.Frames(0.1f);
        Assert.Null(Has(mine, "Buff_3"));
        Assert.Null(mine.GetComponent<Buff_8>());
        Assert.Equal((1f, true, true), (mine.m_fBuffMoveSpeed, mine.m_bCanMove, mine.m_bUnbeatable));
        Assert.True(m.Until(() => !mine.m_bUnbeatable, 4));

        // A hurt fish's sprint ends at once and leaves its speed and trail alone.
        mine.ChangeMotionState(Charactor2D.eMotionState.Hurt);
        mine.AddBuff(201, mine);
        m.Frames(0.1f);
        Assert.Null(Has(mine, "Buff_2"));
        Assert.Equal(1f, mine.m_fBuffMoveSpeed);
        Assert.False(GameUtil.FindChild(mine.transform, "Effect_Sprinttrail").gameObject.activeSelf);

        // The poison takes its share (param2, 0.05) of the owner's hp each tick.
        m.Info(m.m_Theirs.transform.position, 100, 10);
        Assert.True(m.Until(() => m.m_Theirs.m_nHp == 100));
        int hurts = m.Got(eGameMessage.SMSG_PLAYER_HURT).Count();
        m.m_Theirs.AddBuff(1201, mine);
        Assert.True(m.Until(() => m.Got(eGameMessage.SMSG_PLAYER_HURT).Count() > hurts));
        Assert.Equal(-5, Int(m.Got(eGameMessage.SMSG_PLAYER_HURT).ElementAt(hurts), 10));

        // Buff_7's and Buff_13's fan takes a collider whose centre is outside the half angle when the edge's ray reaches it.
        GameObject edge = new GameObject("edge");
        edge.transform.position = new Vector3(500, 501.2f, 0);
        SphereCollider ball = edge.AddComponent<SphereCollider>();
        ball.radius = 0.5f;
        Assert.True(GameUtil.CheckColliderInFan(ball, new Vector3(499, 500, 0), 3, Vector3.right, 90));

        // The first eater of an item has it; a later one hears that it is gone.
        Item box = Lying(m, 3204);
        byte[] eat = BitConverter.GetBytes(m.m_nRoleId).Concat(BitConverter.GetBytes(box.m_nId)).Concat(new byte[] { 1 }).ToArray();
        m.m_Conn.SendMsg((int)NetCmd.COEatItem, eat);
        m.m_Conn.SendMsg((int)NetCmd.COEatItem, eat);
        Assert.True(m.Until(() => m.Got((eGameMessage)NetCmd.SIDestroyItem).Any() && ItemMgr.instance.GetItem(Int(eat, 4)) == null));
        Assert.Single(m.Got((eGameMessage)NetCmd.SIEatItem), b => Int(b, 4) == Int(eat, 4));
        Assert.Equal(Int(eat, 4), Int(m.Got((eGameMessage)NetCmd.SIDestroyItem).Single(), 0));

        // Each row of the buff table gives the class of its type.
        foreach (string key in GameUtil.m_pBuffCfg.Keys)
        {
            int type = (int)GameUtil.m_pBuffCfg[key]["type"];
            Assert.Equal(type == 1 ? "Buff_Nothing" : "Buff_" + type, m.m_Theirs.AddBuff(int.Parse(key), mine).GetType().Name);
        }
    }
}
