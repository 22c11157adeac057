/*
 * Applies an item's stat change to the buff's maker, not its owner. It looks up the item named by
 * param1, and only for an AddBuff item it writes param2 (and param4 for critical) into the maker
 * field chosen by param3, then starts a timer of length time. When the timer ends, every field but
 * MP goes back to the value captured just before the change, while MP is added to again on each
 * tick. Update ends the buff as soon as the owner is protected, and ending also removes the item
 * m_nItemId from ItemMgr.
 */
using UnityEngine;
using LitJson;

public class Buff_16 : Buff
{
    /// <summary>
    /// Value of the chosen maker field as read just before SetModulus overwrites it; the timer's
    /// end callback writes it back.
    /// </summary>
    private float m_fOriModelus;
    private float m_fOriCritialValue;
    /// <summary>
    /// Item removed from ItemMgr when this buff ends; it is public and is not assigned in this
    /// class.
    /// </summary>
    public int m_nItemId;
    
    public override void Start()
    {
        base.Start();

        // Item config keys are strings, so the JSON number param1 is cast to int and joined to ""
        // to form the key, e.g. 3110.0 becomes "3110".
        JsonData itemInfo = GameUtil.m_pItemCfg["" + (int)(double)m_pBuffCfg["param1"]];
        eItemType itemType = (eItemType)((int)itemInfo["type"]);
        if (itemType == eItemType.AddBuff)
        {
            eModulusType type = (eModulusType)((int)(double)m_pBuffCfg["param3"]);
            float modelus = (float)(double)m_pBuffCfg["param2"];
            // The configured time is truncated to a whole number before it is handed to the timer
            // as uint.
            int time = (int)(double)m_pBuffCfg["time"];

            // Both originals are saved before SetModulus overwrites them, so the end callback can
            // put them back (all but MP).
            m_fOriModelus = GetOriModulus(type);
            // The critical value is saved whatever the type, but the end callback only lets
            // SetModulus use it for CritialRatio.
            m_fOriCritialValue = m_pMaker.m_fCritialValue;

            // param4 only matters for CritialRatio, where it becomes m_fCritialValue; every other
            // case ignores the second value.
            SetModulus(type, modelus, (float)(double)m_pBuffCfg["param4"]);
            
            TimerManager.GetTimer(gameObject).StartTimer((uint)time,
                (uint t) => {
                    // For MP, each tick adds param2 again on top of the amount added at start, so
                    // the maker's MP keeps growing while the timer runs.
                    if (type == eModulusType.MP)
                    {
                        SetModulus(type, modelus);

                    }
                },
                () => {
                    // MP is a gain, not a setting: it is not given back.
                    if (type != eModulusType.MP)
                    {
                        SetModulus(type, m_fOriModelus, m_fOriCritialValue);
                    }
                }
                );
        }
    }

    /// <summary>
    /// Writes into the maker the field picked by type; every case assigns except MP, which adds,
    /// and unknown types change nothing.
    /// </summary>
    private void SetModulus(eModulusType type, float modelus, float modelus2 = 1.0f)
    {
        switch (type)
        {
            case eModulusType.AttackRatio:
                {
                    m_pMaker.m_fAttackRatio = modelus;
                    break;
                }
            case eModulusType.BeAttackedRatio:
                {
                    m_pMaker.m_fBeAttackedRatio = modelus;
                    break;
                }
            case eModulusType.DodgeRatio:
                {
                    m_pMaker.m_fDodgeRatio = modelus;
                    break;
                }
            case eModulusType.CritialRatio:
                {
                    m_pMaker.m_fCritialRatio = modelus;
                    m_pMaker.m_fCritialValue = modelus2;
                    break;
                }
            case eModulusType.Speed:
                {
                    m_pMaker.m_fBuffMoveSpeed = modelus;
                    break;
                }
            case eModulusType.MP:
                {
                    m_pMaker.m_fMp += modelus;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Returns the maker's current value for type, or 0 for an unknown type; the critical value is
    /// not read here, so Start saves it separately.
    /// </summary>
    private float GetOriModulus(eModulusType type)
    {
        float resModelus = 0;
        switch (type)
        {
            case eModulusType.AttackRatio:
                {
                    resModelus = m_pMaker.m_fAttackRatio;
                    break;
                }
            case eModulusType.BeAttackedRatio:
                {
                    resModelus = m_pMaker.m_fBeAttackedRatio;
                    break;
                }
            case eModulusType.DodgeRatio:
                {
                    resModelus = m_pMaker.m_fDodgeRatio;
                    break;
                }
            case eModulusType.CritialRatio:
                {
                    resModelus = m_pMaker.m_fCritialRatio;
                    break;
                }
            case eModulusType.Speed:
                {
                    resModelus = m_pMaker.m_fBuffMoveSpeed;
                    break;
                }
            case eModulusType.MP:
                {
                    resModelus = m_pMaker.m_fMp;
                    break;
                }
            default:
                {
                    break;
                }
        }

        return resModelus;
    }

    /// <summary>
    /// Checked every frame, so a buff on an owner that becomes protected ends on that same frame.
    /// </summary>
    private void Update()
    {
        if (m_Owner.m_bIsProtected)
        {
            DestroyMyself();
        }
    }

    /// <summary>
    /// The base teardown runs first, then the item tied to this buff is removed.
    /// </summary>
    public override void DestroyMyself()
    {
        base.DestroyMyself();

        MySingleton<ItemMgr>.instance.RemoveItem(m_nItemId);
    }
    
    /// <summary>
    /// True only when param1 equals 3110; Buff_6 reads this to cancel attacks on such targets.
    /// </summary>
    public bool IsShieldItem
    {
        get
        {
            return (int)(double)m_pBuffCfg["param1"] == 3110;
        }
    }
}
