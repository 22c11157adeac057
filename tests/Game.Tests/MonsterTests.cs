/*
 * Tests how the client handles the battle server's monsters in a melee match. The first test plays
 * a full match against the host's own monsters, keeping the server's record of the own fish in
 * step with the client through Place. The other tests use ToMeleeScene, which fakes a
 * room-complete message so the scene loads with no room on the server. In those tests Send writes
 * each monster message straight to the single connected player with a BinaryWriter, and Enter and
 * Attack build the field layout of each message. Dispose restores the rank that ToLobby replaced.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 19: the server's monsters come into view, roam, chase and bite, lose hp and leave; the surprise
// fish gets its edge arrow, minimap icon and announcement.
public class MonsterTests : IDisposable
{
    /// <summary>
    /// The rank ToLobby replaced, restored by Dispose after each test.
    /// </summary>
    GlobalRank m_SavedRank;

    public void Dispose()
    {
        if (m_SavedRank != null)
            GlobalRankMgr.m_MyRank = m_SavedRank;
    }

    ServerHost ToLobby()
    {
        ServerHost host = Play.Start();
        Assert.True(Play.Until(() => UIChooseRole.instance != null));
        Play.Frames(0.1f);
        m_SavedRank = GlobalRankMgr.m_MyRank;
        GlobalRankMgr.m_MyRank = new GlobalRank(1, 0, "me", "", 0);
        return host;
    }

    /// <summary>The server's side of the own fish; the battle part's role-info relay keeps where it is and its hp.</summary>
    static BattleServer.Player Server(ServerHost host)
    {
        // Finds the server's player whose role id is the own one; it is null if that player is
        // missing.
        return host.m_Battle.m_Players.Find(p => p.m_nRoleId == UIBattle.instance.m_nRoleId);
    }

    static void Place(ServerHost host, Charactor2D_My mine, float x, float y)
    {
        // The z coordinate is kept, so only the position on the plane changes.
        mine.transform.position = new Vector3(x, y, mine.transform.position.z);
        lock (host.m_Battle.m_Lock)
        {
            // The same position and the client's hp are written to the server's record under the
            // battle lock, so the server's monsters act on where the own fish really is.
            BattleServer.Player me = Server(host);
            me.m_fX = x;
            me.m_fY = y;
            me.m_nHp = mine.m_nHp;
        }
    }

    [Fact]
    public void AMonsterComesNearRoamsChasesAndBitesTheOwnFishAndLeavesWhenBittenEnoughAndASurpriseFishIsPointedAt()
    {
        ServerHost host = ToLobby();
        EngineLoop.PointerDown(UIChooseRole.instance.transform.Find("gamestar/go/bg").gameObject);
        Assert.True(Play.Until(() => UISelectHero.instance != null, 8));
        Play.Frames(0.1f);
        // Recording starts after hero select opens and before go, so the announcement made during
        // battle is captured.
        Noted.Watch("CMD_UITIPS_SHOW");
        EngineLoop.Click(UISelectHero.instance.transform.Find("go").gameObject);
        Assert.True(Play.Until(() => UIBattle.instance.m_MyRole != null));
        Charactor2D_My mine = UIBattle.instance.m_MyRole;
        Vector3 born = mine.transform.position;
        mine.m_vAutoDir = Vector2.zero;
        // Placing the own fish where it already is copies its position and hp to the server before
        // the monsters arrive.
        Place(host, mine, mine.transform.position.x, mine.transform.position.y);

        // The server sends two monsters into view; the one with typeId 1 is the one tested.
        Assert.True(Play.Until(() => GameObject.FindObjectsOfType<MonsterAI>().Length == 2));
        Play.Frames(0.2f);
        MonsterAI monster = GameObject.FindObjectsOfType<MonsterAI>().Single(m => m.typeId == 1);
        Assert.Equal("NPC_" + monster.m_nId, monster.name);
        Assert.Equal(15001, monster.m_pOwner.m_nTemplateId);
        // The monster's fish is built from template 15001 and starts with 100 hp.
        Assert.Equal(100, monster.m_pOwner.m_nHp);
        BattleServer.Monster served;
        lock (host.m_Battle.m_Lock)
            served = Server(host).m_Room.m_Monsters.Single(m => m.m_nId == monster.m_nId);
        // Its home lies within 8.5 units of the own fish's spawn point.
        Assert.True(Vector3.Distance(new Vector3(served.m_fHomeX, served.m_fHomeY), born) < 8.5f);
        Text[] names = UIBattle.instance.transform.Find("playerTextRoot").GetComponentsInChildren<Text>();
        Assert.Contains(names, t => t.text == "食人鱼");

        // The surprise fish, out of sight, is pointed at from the screen's edge and shown on the minimap.
        SurprisedFishTips tip = UIBattle.instance.transform.Find("SurprisedFishTipsRoot").GetComponentInChildren<SurprisedFishTips>();
        // The surprise fish is out of sight, so its edge tip is active and its minimap icon is
        // minimapNO4.
        Assert.True(tip.transform.Find("bg").gameObject.activeSelf);
        Assert.Equal("minimapNO4", MiniMap.instance.transform.Find("surpriseFish").GetComponent<Image>().sprite.name);
        Assert.Contains(Noted.All, n => (string)n.Body == "惊喜鱼出现了,有很厉害的道具掉落哦~");

        // Located: away from the own fish it swims to where the server sends it.
        Place(host, mine, monster.transform.position.x + (monster.transform.position.x > 0 ? -15 : 15), monster.transform.position.y);
        Vector3 from = monster.transform.position;
        Assert.True(Play.Until(() => Vector3.Distance(monster.transform.position, from) > 1));
        // The client's target must equal the point the server sent, read under the battle lock.
        Assert.True(Play.Until(() => { lock (host.m_Battle.m_Lock) return monster.TargetPos == new Vector3(served.m_fToX, served.m_fToY); }));

        // The own fish swims near, ahead of it: the monster chases it and bites.
        Vector3 ahead = monster.transform.position + monster.m_pOwner.m_vCurrentDir * 2;
        Place(host, mine, ahead.x, ahead.y);
        int hp = mine.m_nHp;
        // Within 2 s the monster's destination is the own fish, within 5 s it attacks it, and
        // within 8 s the own fish has lost hp.
        Assert.True(Play.Until(() => Vector3.Distance(monster.m_pOwner.m_vDstPos, mine.transform.position) < 0.01f, 2));
        Assert.True(Play.Until(() => monster.m_pOwner.IsAttacking() && monster.m_pOwner.m_AttackTargetList.Contains(mine), 5));
        Assert.True(Play.Until(() => mine.m_nHp < hp, 8));

        // Bitten back (the hurts the own fish's bites send): its hp falls with each and it swims off, and it leaves
        // when none is left.
        NetMsg_Game.SendPlayerHurt(-1, mine, monster.m_pOwner, 60, 60, false, 0);
        Assert.True(Play.Until(() => monster.m_pOwner.m_nHp == 40));
        Assert.True(Play.Until(() => Vector3.Distance(monster.TargetPos, mine.transform.position) > 6));
        Play.Frames(0.3f);
        // After 0.3 s more its hp is still 40.
        Assert.Equal(40, monster.m_pOwner.m_nHp);
        // The id is kept before the second hurt because the destroyed monster then compares equal
        // to null.
        int id = monster.m_nId;
        // A hurt of 50 is more than the 40 hp left, so the monster is removed on the client and
        // from the server's room.
        NetMsg_Game.SendPlayerHurt(-1, mine, monster.m_pOwner, 50, 50, false, 0);
        Assert.True(Play.Until(() => monster == null));
        Assert.True(GameUtil.FindCharactor(id, false) == null);
        // The null check is there because labels may have been destroyed along with the monster.
        Assert.DoesNotContain(names, t => t != null && t.text == "食人鱼");
        lock (host.m_Battle.m_Lock)
            Assert.DoesNotContain(Server(host).m_Room.m_Monsters, m => m.m_nId == id);
    }

    /// <summary>The battle screen and scene of a melee match found (hero select open), with no room on the server.</summary>
    ServerHost ToMeleeScene()
    {
        ServerHost host = ToLobby();
        // The body holds only the mode, as an int.
        Send(host, eGameMessage.SMSG_MATCH_ROOM_COMPLETE, w => w.Write((int)eFightMode.MELEE));
        Assert.True(Play.Until(() => UISelectHero.instance != null && MiniMap.instance != null));
        return host;
    }

    /// <summary>A monster message from the battle server to the game, laid out as NetMsg_Game reads it.</summary>
    static void Send(ServerHost host, eGameMessage id, Action<BinaryWriter> write)
    {
        MemoryStream body = new MemoryStream();
        write(new BinaryWriter(body));
        lock (host.m_Battle.m_Lock)
            host.m_Battle.m_Players.Single().m_Conn.Send((int)id, body.ToArray());
    }

    /// <summary>A monster coming into view at (x, 0), told to stay there.</summary>
    static MonsterAI Enter(ServerHost host, int id, int key, int prefab, int type, float x = 0)
    {
        // Layout: id, key, x, y (0), an int 0, prefab, type as a byte, then the name length 4 and
        // the four UTF-8 bytes of "Fish".
        Send(host, eGameMessage.SMSG_MONSTER_ENTER_VIEW, w =>
        {
            w.Write(id); w.Write(key); w.Write(x); w.Write(0f); w.Write(0); w.Write(prefab); w.Write((byte)type);
            w.Write(4); w.Write(Encoding.UTF8.GetBytes("Fish"));
        });
        // A location at the same point makes the monster stay where it entered.
        Send(host, eGameMessage.SMSG_MONSTER_LOCATION, w => { w.Write(id); w.Write(x); w.Write(0f); });
        MonsterAI monster = null;
        // Polls until a charactor with this id exists and has a MonsterAI.
        Assert.True(Play.Until(() => (monster = GameUtil.FindCharactor(id, false)?.GetComponent<MonsterAI>()) != null));
        Play.Frames(0.1f);
        return monster;
    }

    static void Attack(ServerHost host, int id, int target)
    {
        // Layout: id, a zero byte, target id, then two more zero bytes.
        Send(host, eGameMessage.SMSG_MONSTER_ATTACK, w => { w.Write(id); w.Write((byte)0); w.Write(target); w.Write((byte)0); w.Write((byte)0); });
    }

    [Fact]
    public void AMonsterIsMadeFromItsHeroRowOrTheGivenModelOnceAndAnEcstasyFishAloneGetsItsOwnIconsWithoutAnnouncement()
    {
        ServerHost host = ToMeleeScene();
        Noted.Watch("CMD_UITIPS_SHOW");

        // A monster entered with type 4 gets the fishtipsh2 tip image and the minimapNO5 icon, and
        // no announcement is recorded.
        MonsterAI ecstasy = Enter(host, 9, 15001, -1, 4);
        Assert.Equal("fishtipsh2", UIBattle.instance.GetComponentInChildren<SurprisedFishTips>(true).transform.Find("Image").GetComponent<Image>().overrideSprite.name);
        Assert.Equal("minimapNO5", MiniMap.instance.transform.Find("surpriseFish").GetComponent<Image>().sprite.name);
        Assert.Empty(Noted.All);

        // Prefab -1 takes the model from the 15003 hero row (105000), while prefab 100000 is used
        // as given.
        MonsterAI fromTable = Enter(host, 7, 15003, -1, 1);
        MonsterAI given = Enter(host, 8, 15003, 100000, 1);
        // Entering id 7 again with another key makes no second monster: there are still only
        // three, and the first one keeps template 15003 and 350 hp.
        Enter(host, 7, 10001, -1, 1);

        Assert.Equal("NPC_7", fromTable.name);
        Assert.Equal(new[] { "NPC_7", "NPC_8", "NPC_9" }, GameObject.FindObjectsOfType<MonsterAI>().Select(m => m.name).OrderBy(n => n));
        Assert.Equal(15003, fromTable.m_pOwner.m_nTemplateId);
        Assert.Equal(350, fromTable.m_pOwner.m_nHp);
        Assert.Equal(7, fromTable.m_pOwner.m_nRoleId);
        Assert.True(fromTable.m_pOwner.IsNpc());
        Assert.Equal("105000", fromTable.m_pOwner.m_pModel.name);
        Assert.Equal("100000", given.m_pOwner.m_pModel.name);
        // The sphere collider carries a ColliderNotify, and the body has mass 1000 like the other
        // players' fish.
        Assert.NotNull(fromTable.GetComponentInChildren<SphereCollider>().GetComponent<ColliderNotify>());
        Assert.Equal(1000, fromTable.GetComponent<Rigidbody>().mass);
    }

    [Fact]
    public void AMonsterChasesItsTargetUntilLocatedOrTheTargetIsProtectedAndOnlyAnOrdinaryOneBitesOnContact()
    {
        ServerHost host = ToMeleeScene();
        // Three monsters at x = 0, 5 and -5; the middle one is made unable to move so it is a
        // fixed target.
        MonsterAI biter = Enter(host, 1, 15001, -1, 1, 0);
        MonsterAI target = Enter(host, 2, 15001, -1, 3, 5);
        MonsterAI surprise = Enter(host, 3, 15001, -1, 3, -5);
        target.m_pOwner.m_bCanMove = false;

        // An attack on id 99, which does not exist, leaves the biter away from the target.
        Attack(host, 1, 99);
        // The type-3 monster reaches its target but does not bite on contact.
        Attack(host, 3, 2);
        Play.Frames(0.2f);
        Assert.True(Vector3.Distance(biter.transform.position, target.transform.position) > 4);
        Assert.True(Play.Until(() => Vector3.Distance(surprise.transform.position, target.transform.position) < 1));
        Play.Frames(1);
        Assert.False(surprise.m_pOwner.IsAttacking());

        // A location message moves the surprise monster's target to (5, -10), which ends its
        // chase.
        Send(host, eGameMessage.SMSG_MONSTER_LOCATION, w => { w.Write(3); w.Write(5f); w.Write(-10f); });
        Play.Frames(1.5f);
        Attack(host, 1, 2);
        // The ordinary monster bites its target within 3 s.
        Assert.True(Play.Until(() => biter.m_pOwner.IsAttacking(), 3));
        Assert.Contains(target.m_pOwner, biter.m_pOwner.m_AttackTargetList);
        Assert.Equal(new Vector3(5, -10), surprise.TargetPos);

        // Once the target is protected and moved to (10, 10), the biter's destination does not
        // follow it.
        target.m_pOwner.m_bIsProtected = true;
        target.transform.position = new Vector3(10, 10);
        Play.Frames(1);
        Assert.True(Vector3.Distance(biter.m_pOwner.m_vDstPos, target.transform.position) > 5);
    }

    [Fact]
    public void ALeavingMonsterStaysWhileHeldByABiteAndASurpriseFishGoesASecondLater()
    {
        ServerHost host = ToMeleeScene();
        MonsterAI plain = Enter(host, 1, 15001, -1, 1, 0);
        MonsterAI surprise = Enter(host, 2, 15001, -1, 3, 6);
        Charactor2D biter = Enter(host, 3, 15001, -1, 3, 12).m_pOwner;
        // Buff 501 from the third monster is put on both monsters that will leave.
        plain.m_pOwner.AddBuff(501, biter);
        surprise.m_pOwner.AddBuff(501, biter);

        Send(host, eGameMessage.SMSG_MONSTER_LEAVE_VIEW, w => w.Write(1));
        Send(host, eGameMessage.SMSG_MONSTER_LEAVE_VIEW, w => w.Write(2));
        Play.Frames(0.5f);
        // Half a second after both leave messages, both monsters are still present.
        Assert.True(plain != null && surprise != null);

        // The ordinary one goes within 1.5 s, while the surprise one is still there and goes
        // within another 1.5 s.
        Assert.True(Play.Until(() => plain == null, 1.5f));
        Assert.True(surprise != null);
        Assert.True(Play.Until(() => surprise == null, 1.5f));
        Play.Frames(0.1f);
        // Afterwards neither id can be found as a charactor.
        Assert.True(GameUtil.FindCharactor(1, false) == null && GameUtil.FindCharactor(2, false) == null);
    }
}
