/*
 * Keeps the client's registry of network items and scene objects, each keyed by id. Static
 * handlers registered in OnEnable decode incoming messages and call into the singleton to create,
 * eat, use or remove items. SendEatItem and SendUseItem encode the matching outgoing messages.
 * CreateItem picks the component class from the config type, fills in the fields, positions the
 * item and records it. RemoveItem destroys the item's game object and drops the entry. Objects
 * live in a separate dictionary and are created on demand when a position update names an unknown
 * id.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ItemMgr : MySingleton<ItemMgr>
{
    public Dictionary<int, Item> m_ItemDict;
    GameObject m_ItemMgrObj = null;

    public Dictionary<int, Item> m_ObjDict;

    /// <summary>
    /// Maps the config param2 of a Released item to the component class added for it. For example,
    /// param2 4 gives BubbleItem.
    /// </summary>
    public Dictionary<int, System.Type> m_ReleaseItemDict;

    public ItemMgr()
    {
        m_ItemDict = new Dictionary<int, Item>();

        //道具技能ID
        m_ReleaseItemDict = new Dictionary<int, System.Type>() { 
			{ 1, typeof(BarrierItem) },
			{ 2, typeof(WaterPlantsItem) },
			{ 3, typeof(InkItem) },
			{ 4, typeof(BubbleItem) },
			{ 5, typeof(BeHitByBubbleItem) },
			{ 6, typeof(ShieldItem) }
		};

        m_ObjDict = new Dictionary<int, Item>();
        // Maps object config type to component class. Only type 1 is mapped, so any other type
        // throws when CreateObject looks it up.
        m_ObjClass = new Dictionary<int, System.Type>()
        {
            {1, typeof(WaterPlantsItem)}
        };
    }


    public GameObject ItemMgrObj
    {
        get
        {
            // Lazily resolves the parent for item objects. It reuses a scene object named itemMgr
            // or creates one, then caches it.
            if (m_ItemMgrObj != null)
                return m_ItemMgrObj;
            GameObject itemMgr = GameObject.Find("itemMgr");
            if (itemMgr == null)
            {
                itemMgr = new GameObject();
                itemMgr.name = "itemMgr";
            }
            m_ItemMgrObj = itemMgr;
            return itemMgr;
        }
    }
    void OnEnable()
    {
        // Handlers are keyed by command id, and OnDisable removes the same four.
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RegEvent((int)NetCmd.SICreateItems, OnMsgCreateItems);
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RegEvent((int)NetCmd.SIEatItem, OnMsgEatItem);
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RegEvent((int)NetCmd.SIDestroyItem, OnMsgDestoryItem);
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RegEvent((int)NetCmd.SIUseItem, OnMsgUseItem);
    }

    /// <summary>
    /// 随机生成一批道具
    /// </summary>
    /// <param name="msgId"></param>
    /// <param name="msgData"></param>
    static void OnMsgCreateItems(int msgId, byte[] msgData)
    {
        DataBuffer dataBuf = new DataBuffer();
        dataBuf.Attach(msgData);
        // Layout: an int8 count, then for each item two floats for x and y, then int32 id, int32
        // template id, int32 maker id, and an int8 flag where 1 means the maker is a player.
        int itemCount = dataBuf.ReadInt8();
        for (int i = 0; i < itemCount; i++)
        {
            float posX = dataBuf.ReadFloat();
            float posY = dataBuf.ReadFloat();

            int id = dataBuf.ReadInt32();
            int type = dataBuf.ReadInt32();
            int nMakerId = dataBuf.ReadInt32();
            bool isPlayer = dataBuf.ReadInt8() == 1;
            Vector2 pos = new Vector2(posX, posY);

            // Each item goes through CreateItem, so a duplicate id or an unknown template skips
            // only that item.
            MySingleton<ItemMgr>.instance.CreateItem(id, type, pos, nMakerId, isPlayer);
        }
    }

    /// <summary>
    /// 吃道具
    /// </summary>
    /// <param name="msgId"></param>
    /// <param name="msgData"></param>
    static void OnMsgEatItem(int msgId, byte[] msgData)
    {
        DataBuffer dataBuf = new DataBuffer();
        dataBuf.Attach(msgData);
        // The field order matches what SendEatItem writes: role id, item id, then a one-byte flag.
        int roleId = dataBuf.ReadInt32();
        int itemId = dataBuf.ReadInt32();
        bool isNpc = dataBuf.ReadInt8() == 1;

        Item item = MySingleton<ItemMgr>.instance.GetItem(itemId);
        //瞬移技能在本客户端生成，吃的时候会无法找到道具


        if (item != null)
        {
            var role = GameUtil.FindCharactor(roleId, isNpc);
            // Only the locally controlled role plays the eat effect on its character.
            if (role is Charactor2D_My)
            {
                (role as Charactor2D_My).ShowEatItemEffect();
            }

            item.OnEatItemSucceed(role);
        }
    }

    /// <summary>
    /// 道具使用（底下有火箭）
    /// </summary>
    /// <param name="nMsgId"></param>
    /// <param name="msgData"></param>
    static void OnMsgUseItem(int nMsgId, byte[] msgData)
    {
        DataBuffer dataBuf = new DataBuffer();
        dataBuf.Attach(msgData);
        // The layout matches SendUseItem: int32 item id, int32 maker id, int32 state, then a byte
        // where any nonzero value means the maker is a player.
        int id = dataBuf.ReadInt32();
        int makerId = dataBuf.ReadInt32();
        int state = dataBuf.ReadInt32();
        bool makerIsPlayer = dataBuf.ReadInt8() > 0 ? true : false;
        MySingleton<ItemMgr>.instance.UseItem(id, makerId, state, makerIsPlayer);
    }

    /// <summary>
    /// 删除道具
    /// </summary>
    /// <param name="msgId"></param>
    /// <param name="msgData"></param>
    public static void OnMsgDestoryItem(int msgId, byte[] msgData)
    {
        DataBuffer dataBuf = new DataBuffer();
        dataBuf.Attach(msgData);
        int itemId = dataBuf.ReadInt32();
        // Removing an unknown id does nothing.
        MySingleton<ItemMgr>.instance.RemoveItem(itemId);

    }

    void OnDisable()
    {
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RemoveEvent((int)NetCmd.SICreateItems);
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RemoveEvent((int)NetCmd.SIEatItem);
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RemoveEvent((int)NetCmd.SIDestroyItem);
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RemoveEvent((int)NetCmd.SIUseItem);
    }

    public static void SendEatItem(int id, int roleId, bool isNpc)
    {
        DataBuffer data = new DataBuffer();
        // Only the bytes actually written, as counted by GetPos, are copied into the message.
        data.AllocBuffer(4 * 2 + 1 + 1);
        data.WriteInt32(roleId);
        data.WriteInt32(id);
        // The flag byte is 0 for an NPC and 1 otherwise.
        data.WriteInt8((byte)(isNpc ? 0 : 1));
        byte[] message = new byte[data.GetPos()];
        System.Buffer.BlockCopy(data.GetBuffer(), 0, message, 0, data.GetPos());
        NetMsg_Game.SendMsg((int)NetCmd.COEatItem, message);
    }


    public static void SendUseItem(int id, int makerId, int state, int makerIsPlayer)
    {
        DataBuffer data = new DataBuffer();
        data.AllocBuffer(15);
        data.WriteInt32(id);
        data.WriteInt32(makerId);
        data.WriteInt32(state);
        data.WriteInt8((byte)makerIsPlayer);
        byte[] message = new byte[data.GetPos()];
        System.Buffer.BlockCopy(data.GetBuffer(), 0, message, 0, data.GetPos());
        // Sent under the same SIUseItem id that OnMsgUseItem is registered for.
        NetMsg_Game.SendToAllPlayer((int)NetCmd.SIUseItem, message);
    }


    public Item CreateItem(int id, int nTemplateId, Vector2 pos, int makerId, bool isPlayer)
    {
        // A duplicate id shows a message box and returns null without touching the existing item.
        if (m_ItemDict.ContainsKey(id))
        {
            GameUtil.ShowMsgBox("ItemMgr itemID 重复  id:" + id);
            return null;
        }

        JsonData cfg = null;
        try
        {
            // An unknown template id makes the indexer throw. The error is logged and null is
            // returned before any object is loaded.
            cfg = GameUtil.m_pItemCfg[nTemplateId.ToString()];
        }
        catch (System.Exception)
        {
            Debug.LogError("道具错误" + nTemplateId);
            return null;
        }
        GameObject obj = AssetMgr.instance.LoadInstance((string)cfg["prefab"]);
        obj.transform.SetParent(ItemMgrObj.transform, false);
        // The sprite is replaced only when the config icon is non-empty. Otherwise the prefab's
        // own sprite stays.
        if (!((string)cfg["icon"]).Equals(string.Empty))
        {
            obj.GetComponent<SpriteRenderer>().sprite = GameUtil.GetSprite((string)cfg["icon"]);
        }
        var role = GameUtil.FindCharactor(makerId, isPlayer);
        Item item = null;
        Vector3 startPos = Vector3.zero;
        eItemType type = (eItemType)(int)cfg["type"];
        switch (type)
        {
            case eItemType.Released:
                // param2 is stored as a JSON double and converted to int to key m_ReleaseItemDict.
                item = (Item)obj.AddComponent(m_ReleaseItemDict[(int)(double)cfg["param2"]]);
                break;
            default:
                // Other types are plain Items that fly in from the maker's position when the maker
                // is found. Otherwise startPos stays zero and the item appears at pos at once.
                item = obj.AddComponent<Item>();
                if (role)
                {
                    startPos = role.transform.position;
                }
                break;
        }
        // These fields are set right after AddComponent, before the item's Start runs and reads
        // m_nTemplateId.
        item.m_nId = id;
        item.m_nTemplateId = nTemplateId;
        item.m_nMakerId = makerId;
        item.m_bMakerIsPlayer = isPlayer;
        // pos is a Vector2, so the item lands at z = 0.
        item.SetPos(pos, startPos);
        m_ItemDict.Add(id, item);

        return item;
    }

    public Item GetItem(int id)
    {
        if (m_ItemDict.ContainsKey(id))
        {
            return m_ItemDict[id];
        }

        return null;
    }

    /// <summary>
    /// 根据模板ID获取道具
    /// </summary>
    /// <param name="templateId"></param>
    /// <returns></returns>
    public List<Item> GetItemsByTemplateId(int templateId)
    {
        List<Item> items = new List<Item>();
        // A linear scan over all live items. It returns an empty list when none match.
        foreach (KeyValuePair<int, Item> iter in m_ItemDict)
        {
            if (iter.Value.m_nTemplateId == templateId)
            {
                items.Add(iter.Value);
            }
        }
        return items;
    }

    public void RemoveItem(int id)
    {
        if (m_ItemDict.ContainsKey(id))
        {
            // Destroys the game object while the stored reference is still alive, then drops the
            // entry either way.
            if (m_ItemDict[id] != null)
            {
                GameObject.Destroy(m_ItemDict[id].gameObject);
            }
            m_ItemDict.Remove(id);
        }
    }

    /// <summary>
    /// 道具使用（底下有火箭）
    /// </summary>
    /// <param name="id"></param>
    /// <param name="makerId"></param>
    /// <param name="state"></param>
    /// <param name="makerIsPlayer"></param>
    public void UseItem(int id, int makerId, int state, bool makerIsPlayer)
    {
        // The id is checked in both the item and object dictionaries, so a use reaches either
        // kind. An unknown id does nothing.
        if (m_ItemDict.ContainsKey(id))
        {
            Item item = m_ItemDict[id];
            item.UseSucceed(makerId, state, makerIsPlayer);
        }

        if (m_ObjDict.ContainsKey(id))
        {
            Item item = m_ObjDict[id];
            item.UseSucceed(makerId, state, makerIsPlayer);
        }
    }

    public Dictionary<int, System.Type> m_ObjClass = null;
    /// <summary>
    /// 新建物件
    /// </summary>
    /// <param name="id">物件id</param>
    /// <param name="templateId">模板id</param>
    /// <param name="pos">位置</param>
    public void CreateObject(int id, int templateId, Vector2 pos)
    {
        JsonData cfg = null;
        try
        {
            cfg = GameUtil.m_pObjectCfg[templateId.ToString()];
        }
        catch (System.Exception)
        {
            Debug.LogError("物体表错误" + templateId);
            return;
        }
        GameObject obj = AssetMgr.instance.LoadInstance((string)cfg["prefab"]);
        //新建组件
        Item item = (Item)obj.AddComponent(m_ObjClass[(int)cfg["type"]]);

        item.m_nId = id;
        item.m_nTemplateId = templateId;
        // Objects are placed directly with no fly-in, and are not parented under ItemMgrObj.
        item.SetPos(pos, Vector3.zero);
        m_ObjDict.Add(id, item);
    }

    /// <summary>
    /// 移动物件位置
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pos"></param>
    public void UpdateObjectPos(int id, int templateId, Vector2 pos)
    {
        if (!m_ObjDict.ContainsKey(id))
        {
            // An unknown id creates the object first. It is then tweened toward pos, where
            // CreateObject already placed it.
            CreateObject(id, templateId, pos);
        }

        m_ObjDict[id].UpdatePos(pos);
    }

}
