// Stand-in for the game's battle server, item part: once a player of a room is in the round, the pick-ups
// (one of each buff and skill item of the item table, made by no one) lie in the scene, a missing one back
// after a while; the first eater of an item gets it (the room sees it eaten), a later one hears it is gone;
// a buff item gives its buff (item, skill, buff) to the eater with the item's id. Every few seconds the round releases
// one kind of item (barrier, water plants, bubble) somewhere in the scene; buffs that the clients add are
// relayed, and some release items of their own (ink on the others' screens, the bubble round the fish hit
// by one, the shield round the shield item's eater) that go when the buff's time is up. The object table's
// objects move to a new point every few seconds. Items are placed away from every player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public partial class BattleServer
{
    public class GroundItem
    {
        public int m_nId;
        public int m_nTemplateId;
        /// <summary>Room time at which the server takes it away again; 0 for one that lies until eaten.</summary>
        public float m_fGone;
    }

    public partial class Room
    {
        public List<GroundItem> m_Items = new List<GroundItem>();
        public float m_fNextItems;
        public float m_fNextRelease = ITEM_RELEASE_EVERY;
        public int m_nRelease;
        public float m_fNextObjects;
    }

    /// <summary>Items of the item table that the round releases in turn: barrier, water plants, bubble.</summary>
    static readonly int[] RELEASED = { 3301, 3302, 3304 };
    const int INK_ITEM = 3303, BE_HIT_BY_BUBBLE_ITEM = 3305, SHIELD_ITEM = 3306, SHIELD_PICK_UP = 3110;
    const int INK_BUFF_TYPE = 11, BE_HIT_BY_BUBBLE_BUFF_TYPE = 23;
    const float ITEM_AWAY = 6f, ITEM_AGAIN = 10f, ITEM_RELEASE_EVERY = 10f, ITEM_RELEASE_TIME = 10f, OBJECT_EVERY = 4f;

    int m_nLastItemId;
    JsonElement m_ItemTable, m_SkillTable, m_BuffTable, m_ObjectTable;
    readonly Random m_ItemRandom = new Random();

    partial void InitItems()
    {
        m_ItemTable = Table("item");
        m_SkillTable = Table("skill");
        m_BuffTable = Table("buff");
        m_ObjectTable = Table("object");
        m_Handlers[(int)NetCmd.COEatItem] = OnEatItem;
        // Body (NetMsg_Game.SendAddBuff): target is-player byte and id, buff id, maker is-player byte and id.
        m_Handlers[(int)eGameMessage.CMSG_ADD_BUFF] = (player, body) =>
        {
            if (player.m_Room == null)
                return;
            SendRoom(player.m_Room, (int)eGameMessage.SMSG_ADD_BUFF, body, player);
            // Every client that sees a fish touch a bubble adds the buff to it; the fish's own client's word counts.
            int buffId = BitConverter.ToInt32(body, 5);
            int type = m_BuffTable.GetProperty(buffId.ToString()).GetProperty("type").GetInt32();
            int released = type == INK_BUFF_TYPE ? INK_ITEM : type == BE_HIT_BY_BUBBLE_BUFF_TYPE ? BE_HIT_BY_BUBBLE_ITEM : 0;
            if (released != 0 && body[0] > 0 && BitConverter.ToInt32(body, 1) == player.m_nRoleId)
                Release(player.m_Room, released, player.m_nRoleId, true, player.m_fX, player.m_fY, BuffTime(buffId));
        };
    }

    /// <summary>A config table of the game (Resources/Config/game/common/NAME.json), also read by the main server.</summary>
    internal static JsonElement Table(string name)
    {
        return JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Config/game/common/" + name + ".json"))).RootElement;
    }

    partial void TickItems(Room room)
    {
        List<Player> live = room.m_Players.FindAll(p => p.m_nHp > 0);
        if (live.Count == 0)
            return;
        foreach (GroundItem item in room.m_Items.FindAll(i => i.m_fGone > 0 && room.m_fTime >= i.m_fGone))
        {
            room.m_Items.Remove(item);
            SendRoom(room, (int)NetCmd.SIDestroyItem, BitConverter.GetBytes(item.m_nId));
        }
        if (room.m_fTime >= room.m_fNextItems)
        {
            room.m_fNextItems = room.m_fTime + ITEM_AGAIN;
            foreach (JsonProperty row in m_ItemTable.EnumerateObject())
            {
                int template = row.Value.GetProperty("id").GetInt32();
                if (row.Value.GetProperty("type").GetInt32() != (int)eItemType.Released && !room.m_Items.Exists(i => i.m_nTemplateId == template))
                {
                    (float x, float y) = AwayFrom(room, live);
                    Release(room, template, 0, false, x, y, 0);
                }
            }
        }
        if (room.m_fTime >= room.m_fNextRelease)
        {
            room.m_fNextRelease = room.m_fTime + ITEM_RELEASE_EVERY;
            (float x, float y) = AwayFrom(room, live);
            Release(room, RELEASED[room.m_nRelease++ % RELEASED.Length], live[m_ItemRandom.Next(live.Count)].m_nRoleId, true, x, y, ITEM_RELEASE_TIME);
        }
        if (room.m_fTime >= room.m_fNextObjects)
        {
            room.m_fNextObjects = room.m_fTime + OBJECT_EVERY;
            // Body (NetMsg_Game.OnMsgRandomObjectPoint): count, then each object's id, template id, x, y.
            List<JsonProperty> objects = new List<JsonProperty>(m_ObjectTable.EnumerateObject());
            SendRoom(room, (int)eGameMessage.SMSG_RANDOM_OBJECT_POINT, Message(w =>
            {
                w.Write(objects.Count);
                for (int i = 0; i < objects.Count; i++)
                {
                    (float x, float y) = AwayFrom(room, live);
                    w.Write(i + 1);
                    w.Write(objects[i].Value.GetProperty("id").GetInt32());
                    w.Write(x);
                    w.Write(y);
                }
            }));
        }
    }

    /// <summary>
    /// Puts one item in the room (body, ItemMgr.OnMsgCreateItems: count, then x, y, the item id, the
    /// template id, the maker and its is-player byte).
    /// </summary>
    void Release(Room room, int template, int makerId, bool makerIsPlayer, float x, float y, float seconds)
    {
        GroundItem item = new GroundItem { m_nId = ++m_nLastItemId, m_nTemplateId = template, m_fGone = seconds > 0 ? room.m_fTime + seconds : 0 };
        room.m_Items.Add(item);
        Console.WriteLine("[battle] item " + item.m_nId + " (" + template + ") at " + x.ToString("0.00") + "," + y.ToString("0.00") + " by role " + makerId);
        SendRoom(room, (int)NetCmd.SICreateItems, Message(w =>
        {
            w.Write((byte)1);
            w.Write(x);
            w.Write(y);
            w.Write(item.m_nId);
            w.Write(template);
            w.Write(makerId);
            w.Write((byte)(makerIsPlayer ? 1 : 0));
        }));
    }

    /// <summary>A point of the room's scene (GameUtil.SetSceneParams: melee 60 x 40, escape 100 x 100) away from every player.</summary>
    (float, float) AwayFrom(Room room, List<Player> players)
    {
        float w = room.m_nMode == (int)eFightMode.MELEE ? 28 : 48, h = room.m_nMode == (int)eFightMode.MELEE ? 18 : 48;
        float x = 0, y = 0;
        for (int i = 0; i < 50; i++)
        {
            x = (float)(m_ItemRandom.NextDouble() * 2 - 1) * w;
            y = (float)(m_ItemRandom.NextDouble() * 2 - 1) * h;
            if (players.TrueForAll(p => Math.Sqrt((p.m_fX - x) * (p.m_fX - x) + (p.m_fY - y) * (p.m_fY - y)) >= ITEM_AWAY))
                break;
        }
        return (x, y);
    }

    float BuffTime(int buffId)
    {
        return (float)m_BuffTable.GetProperty(buffId.ToString()).GetProperty("time").GetDouble();
    }

    /// <summary>
    /// Body (ItemMgr.SendEatItem): role id, item id, a byte handed back as sent (ItemMgr.OnMsgEatItem reads it
    /// as the role's is-player flag).
    /// </summary>
    void OnEatItem(Player player, byte[] body)
    {
        Room room = player.m_Room;
        if (room == null)
            return;
        int roleId = BitConverter.ToInt32(body, 0);
        int itemId = BitConverter.ToInt32(body, 4);
        GroundItem item = room.m_Items.Find(i => i.m_nId == itemId);
        JsonElement row = item == null ? default : m_ItemTable.GetProperty(item.m_nTemplateId.ToString());
        int type = item == null ? 0 : row.GetProperty("type").GetInt32();
        if (item == null || type == (int)eItemType.Released)
        {
            player.m_Conn.Send((int)NetCmd.SIDestroyItem, BitConverter.GetBytes(itemId));
            return;
        }
        room.m_Items.Remove(item);
        Console.WriteLine("[battle] item " + itemId + " (" + item.m_nTemplateId + ") eaten by role " + roleId);
        SendRoom(room, (int)NetCmd.SIEatItem, body);
        if (type != (int)eItemType.AddBuff)
            return;
        // The item's buff (NetMsg_Game.OnMsgAddBuff) on the eater, made by the eater, with the item id after it.
        int buffId = m_SkillTable.GetProperty(row.GetProperty("skillID").GetInt32().ToString()).GetProperty("buffId").GetInt32();
        SendRoom(room, (int)eGameMessage.SMSG_ADD_BUFF, Message(w =>
        {
            w.Write(body[8]);
            w.Write(roleId);
            w.Write(buffId);
            w.Write(body[8]);
            w.Write(roleId);
            w.Write(itemId);
        }));
        if (item.m_nTemplateId != SHIELD_PICK_UP)
            return;
        Player eater = body[8] > 0 ? room.m_Players.Find(p => p.m_nRoleId == roleId) : null;
        Release(room, SHIELD_ITEM, roleId, body[8] > 0, eater?.m_fX ?? 0, eater?.m_fY ?? 0, BuffTime(buffId));
    }
}
