/*
 * Defines item categories and the base pickup component. An item reads its config row by template
 * id, ignores touches for its first 0.7 s, and deactivates itself when it is more than 20 units
 * from the local role. When an attack box touches it, it asks for the item to be eaten and blocks
 * repeat requests. ItemMgr then calls OnEatItemSucceed, which plays UI feedback for the local
 * role, flies the item to the eater and removes it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using LitJson;

/// <summary>
/// 道具类型
/// </summary>
public enum eItemType
{
    AddBuff = 0,
    Eatable = 1,       //可使用道具
    Released = 2,       //被释放技能
}

/// <summary>
/// 道具属性
/// </summary>
public class Item : MonoBehaviour
{
    public int m_nTemplateId = -1;

    /// <summary>
    /// 配置表
    /// </summary>
    public JsonData m_pItemCfg { get; private set; }

    /// <summary>
    /// 道具类型
    /// </summary>
    public eItemType type { get; protected set; }

    public int m_nId;
    public int m_nMakerId;
    public bool m_bMakerIsPlayer;
    protected bool m_bInited;
    protected bool m_bIsTriggering;

    protected virtual void Start()
    {
        // m_bInited stays false for 0.7 s, so OnTriggerStay ignores touches during that time.
        // Visibility is rechecked every 0.2 s, starting immediately.
        Invoke("Init", 0.7f);
        InvokeRepeating("CheckVisable", 0, 0.2f);

        try
        {
            // An unknown template id makes this lookup throw. Start then exits early, and type
            // keeps its default value, AddBuff.
            m_pItemCfg = GameUtil.m_pItemCfg[m_nTemplateId.ToString()];
        }
        catch (System.Exception)
        {
             return;
        }
        type = (eItemType)(int)m_pItemCfg["type"];
    }


    /// <summary>
    /// 初始化
    /// </summary>
    void Init()
    {
        m_bInited = true;
    }

    /// <summary>
    /// 检测是否可见
    /// </summary>
    protected virtual void CheckVisable()
    {
        if (MySingleton<UIBattle>.instance == null) return;
        if (MySingleton<UIBattle>.instance.m_MyRole == null) return;
        float dis = Vector3.Distance(MySingleton<UIBattle>.instance.m_MyRole.transform.position, transform.position);
        // For example, at a distance of 25 the item is hidden, and at 15 it is shown.
        if (dis > 20)
            gameObject.SetActive(false);
        else
            gameObject.SetActive(true);
    }

    /// <summary>
    /// 定点投放道具
    /// </summary>
    public virtual void SetPos(Vector3 pos, Vector3 startPos)
    {
        // A zero startPos means the item is placed instantly. Otherwise it starts at startPos and
        // tweens to pos over a random 1 to 3 seconds.
        if (startPos == Vector3.zero)
        {
            transform.position = pos;
        }
        else
        {
            transform.position = startPos;
            transform.DOMove(pos, Random.Range(1f, 3f));
        }
    }

    /// <summary>
    /// Raises the trigger stay event.
    /// </summary>
    /// <param name="other">Other.</param>
    protected virtual void OnTriggerStay(Collider other)
    {
        // m_bIsTriggering is set once an eat request is sent, so staying in the trigger does not
        // resend it. The flag is cleared by exit or by the eat result.
        if (!m_bInited || m_bIsTriggering) return;
        if (type == eItemType.Released) return;

        //吃到的对象标记
        if (other.name != "AttackBox" || other.attachedRigidbody == null)
            return;
        // Only a collider named AttackBox with an attached rigidbody gets here. The Charactor2D on
        // that body is the eater.
        Charactor2D pRole = other.attachedRigidbody.GetComponent<Charactor2D>();
        if (pRole == null || pRole == this) return;

        ItemMgr.SendEatItem(m_nId, pRole.m_nRoleId, pRole.IsNpc());
        m_bIsTriggering = true;
    }

    public void OnEatItemSucceed(Charactor2D pRole)
    {
        // If no eater is found, the item is removed at once with no effect.
        if (!pRole)
        {
            MySingleton<ItemMgr>.instance.RemoveItem(m_nId);
            m_bIsTriggering = false;
            return;
        }

        var type = (eItemType)(int)m_pItemCfg["type"];
        // AddBuff shows the skill tip and Eatable adds a skill icon, each only when the eater is
        // the local role. Other types get no UI.
        switch (type)
        {
            case eItemType.AddBuff://装备绷带卷
                {

                    if (pRole.m_nRoleId == MySingleton<UIBattle>.instance.m_MyRole.m_nRoleId)
                    {
                        MySingleton<UIBattle>.instance.SetItemSkillTip(m_nTemplateId);

                        StartCoroutine(EatSucceedEffect(pRole.GetNamePos(), MySingleton<UIBattle>.instance.ItemSkillTipPos));
                    }
                }
                break;
            case eItemType.Eatable://装备瓶子
                {
                    if (pRole.m_nRoleId == MySingleton<UIBattle>.instance.m_MyRole.m_nRoleId)
                    {

                        MySingleton<UIBattle>.instance.AddItemSkillIcon(m_nTemplateId);
                        StartCoroutine(EatSucceedEffect(pRole.GetNamePos(), MySingleton<UIBattle>.instance.ItemSkillIconPos));
                    }
                }
                break;

        }

        // For any eater, the item flies to the role over 0.4 s, and is then removed and its
        // trigger lock cleared.
        transform.DOMove(pRole.transform.position, 0.4f).OnComplete(() =>
        {
            MySingleton<ItemMgr>.instance.RemoveItem(m_nId);
            m_bIsTriggering = false;
        });
    }

    /// <summary>
    /// Raises the trigger exit event.
    /// </summary>
    /// <param name="other">Other.</param>
    protected virtual void OnTriggerExit(Collider other)
    {
        // Leaving any collider clears the lock, which allows a new eat request on the next
        // contact.
        m_bIsTriggering = false;
    }

    /// <summary>
    /// Gets the name of the item.
    /// </summary>
    /// <returns>The item name.</returns>
    public string GetItemName()
    {
        return (string)m_pItemCfg["name"];
    }

    /// <summary>
    /// Empty hook. ItemMgr.UseItem calls it for use messages, and subclasses may override it.
    /// </summary>
    public virtual void UseSucceed(int makerId, int state, bool makerIsPlayer)
    {

    }

    System.Collections.IEnumerator EatSucceedEffect(Vector3 startPos, Vector3 endPos)
    {
        GameObject ui = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Item");
        ui.transform.SetParent(MySingleton<LuaGameMain>.instance.m_UIRoot.transform, false);
        Transform icon = ui.transform.Find("light/icon");
        icon.GetComponent<UnityEngine.UI.Image>().sprite = GameUtil.GetSprite((string)m_pItemCfg["icon"]);

        // The effect starts one unit below the eater's name position, waits 0.3 s, then flies to
        // the UI target over 0.5 s and destroys itself.
        startPos.y--;
        Debug.Log(startPos);
        ui.transform.position = startPos;
        yield return new WaitForSeconds(0.3f);
        ui.transform.DOMove(endPos, 0.5f).OnComplete(() =>
        {
            Destroy(ui);
        });
    }

    public void UpdatePos(Vector2 pos)
    {
        // Reads the object table rather than the item table, matching objects created by
        // ItemMgr.CreateObject.
        JsonData cfg = GameUtil.m_pObjectCfg[m_nTemplateId.ToString()];
        float moveSpeed = (float)(double)cfg["moveSpeed"];
        Vector2 oldPos = new Vector2(transform.position.x, transform.position.y);
        // Duration is distance times moveSpeed, so moveSpeed acts as seconds per unit. For
        // example, a distance of 5 with moveSpeed 0.2 takes 1 s.
        transform.DOMove(pos, (oldPos - pos).magnitude * moveSpeed);
    }
}
