/*
 * Holds a battle object's hp, mp and camp, and keeps a screen-space name label for it. Init
 * creates the label under UIBattle's playerTextRoot and finds the body collider named bodybox01.
 * LateUpdate then moves the label above that collider every frame. AddHp shows a floating number
 * and calls OnHit, OnHurt and OnKill. It then stores the absolute hp passed in; it does not add
 * the change. Init must run before AddHp, because AddHp parents its popup under m_pTextRoot, which
 * Init sets.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LifeObj : MonoBehaviour
{
    public eCamp m_eCamp = eCamp.None;
    public int m_nRoleId = -1;
    public int m_nHp;
    public int m_nMaxHp;

    public float m_fMp;
    public float m_fMaxMp;

    private Image m_pBlood;

    /// <summary>
    /// When false, LateUpdate stops moving the name label and the self tag.
    /// </summary>
    public bool m_bVisable = true;
    public bool m_bNameVisable = true;
    protected Text m_pName;
    /// <summary>
    /// AddHp sets this to 5 on every hp write it applies.
    /// </summary>
    protected float m_fRemainShowHpTime;
    /// <summary>
    /// SetFullHp sets this, and GetReliveTime returns the seconds elapsed since then.
    /// </summary>
    public float m_fLastReliveTime;

    public bool m_bUnbeatable;

    public void SetNameColor(Color color) {
        if (m_pName == null) return;
        m_pName.color = color;
    }
    public void SetNameVisiable(bool bValue) {
        if (m_pName == null) return;
        if (m_pName.gameObject.activeSelf == bValue) return;
        m_pName.gameObject.SetActive(bValue);
    }
    public void DestoryName() {
        if (m_pName != null) Destroy(m_pName.gameObject);
    }
    public void SetName(string name) {
        m_sName = name;
        UpdateText();
    }
    public virtual void SetLevel(int lv) {
        m_nLevel = lv;
        UpdateText();
    }

    public string GetName() {
        return m_sName;
    }

    public Vector3 GetNamePos() {
        if (m_pName == null) return Vector3.zero;
        return m_pName.transform.position;
    }
    public GameObject m_pMySelfTag;
    private string m_sName;
    private Transform m_pTextRoot;
    private GameObject pUIFloatFloodText;


    /// <summary>
    /// Rebuilds the label from m_sName. A second line " LV n" is added only when UIBattle shows
    /// role info and the level is positive, e.g. level 3 gives "name\n LV 3".
    /// </summary>
    void UpdateText() {
        if (m_pName) {
            m_pName.text = m_sName;
            if (MySingleton<UIBattle>.instance.m_bShowRoleInfo) {
                m_pName.text += (m_nLevel > 0 ? "\n LV " + m_nLevel : string.Empty);
            }
        }
    }

    public virtual void Init() {
        // Without a UIBattle, nothing is set up and m_pTextRoot stays null.
        if (!MySingleton<UIBattle>.instance)
            return;

        m_pTextRoot = MySingleton<UIBattle>.instance.transform.Find("playerTextRoot");

        if (m_pName == null) {
            m_pName = AssetMgr.instance.LoadInstance("Prefabs/UI/PlayerName").GetComponent<Text>();
            m_pName.transform.SetParent(m_pTextRoot, false);
            m_pName.text = string.Empty;
            // The local player's own character gets cyan text with a dark blue outline. Every
            // other object gets green text with a half-transparent black outline, where alpha
            // 128/255 is about 0.5.
            if (this is Charactor2D_My) {
                m_pName.color = new Color32(0, 234, 255, 255);
                m_pName.GetComponent<Outline>().effectColor = new Color32(6, 0, 174, 255);
            } else {
                m_pName.color = Color.green;
                m_pName.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 128/255.0f);
            }
        }
        // The search runs until a collider is found and takes the first child CapsuleCollider
        // named bodybox01. If there is none, LateUpdate never places the name.
        if (!m_pMainBodyCollider) {
            CapsuleCollider[] capsuleColliders = transform.GetComponentsInChildren<CapsuleCollider>();
            foreach (CapsuleCollider item in capsuleColliders) {
                if (item.name == "bodybox01") {
                    m_pMainBodyCollider = item;
                    break;
                }
            }
        }
    }
    public int m_nLevel;

    protected void OnDestroy() {
        if (m_pBlood) {
            Destroy(m_pBlood.transform.parent.gameObject);
        }
        if (m_pName) {
            // The label lives under the UI root, not under this object, so it must be removed here
            // explicitly.
            DestroyImmediate(m_pName.gameObject);
        }
        if (pUIFloatFloodText) {
            DestroyImmediate(pUIFloatFloodText);
        }
        StopAllCoroutines();
    }
    public float GetReliveTime() {
        return Time.time - m_fLastReliveTime;
    }

    public virtual void SetFullHp() {
        this.m_nHp = this.m_nMaxHp;
        m_fLastReliveTime = Time.time;
    }
    public virtual void OnHit() { }
    public virtual void OnHurt(Charactor2D pAttacker) { }
    public virtual void OnKill() { }
    public virtual void AddMp(float fMp) {
        // A zero change returns early, and the result is clamped to [0, m_fMaxMp]. For example, mp
        // 8 with max 10 plus 5 gives 10, and minus 20 gives 0.
        if (fMp == 0) return;
        m_fMp += fMp;
        if (m_fMp < 0) {
            m_fMp = 0;
        }
        if (m_fMp > m_fMaxMp) {
            m_fMp = m_fMaxMp;
        }
    }
    //子类要覆盖的函数, 每次update之前
    protected virtual void Update() {
    }

    /// <summary>
    /// nHp is the change shown and tested for its sign, while hp is the new absolute value stored.
    /// RewardItem passes the current hp plus the reward.
    /// </summary>
    public virtual void AddHp(int nHp, Charactor2D pAttacker, int hp) {
        if (nHp == 0) return;
        if (!MySingleton<UIBattle>.instance || !MySingleton<UIBattle>.instance.transform) {
            return;
        }
        // The field keeps only the newest popup, and each older popup is still removed by its own
        // timer.
        pUIFloatFloodText = AssetMgr.instance.LoadInstance("Prefabs/UI/UIFloatFloodText");
        var pText = pUIFloatFloodText.transform.Find("Text/Text-").GetComponent<Text>();
        pText.text = nHp.ToString();
        // Negative numbers keep the prefab's colour, and positive numbers turn green.
        if (nHp > 0) {
            pText.color = Color.green;
        }
        pUIFloatFloodText.transform.SetParent(m_pTextRoot, false);
        pUIFloatFloodText.transform.GetComponent<RectTransform>().anchoredPosition = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(), new Vector3(transform.position.x, transform.position.y + 1f, transform.position.z));
        if (pAttacker != null) {
            // When the attacker is on the left, the popup is turned 180° about Y. Its inner child
            // is turned back, so the net rotation of the text is 360° and it stays readable.
            if (pAttacker.transform.position.x < transform.position.x) {
                pUIFloatFloodText.transform.localEulerAngles = new Vector3(0, 180, 0);
                pUIFloatFloodText.transform.GetChild(0).GetChild(0).localEulerAngles = new Vector3(0, 180, 0);
            }
        }
        // The popup lives exactly as long as its current animation clip.
        Destroy(pUIFloatFloodText, pUIFloatFloodText.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length);
        // OnHit and OnHurt fire before the dead check below, so they still fire on a body that is
        // already dead.
        if (nHp < 0 && pAttacker != null) {
            pAttacker.OnHit();
        }

        if (nHp < 0) {
            this.OnHurt(pAttacker);
        }

        // Further damage to an object already at or below 0 hp leaves hp unchanged and raises no
        // second kill; healing still applies.
        if (this.m_nHp <= 0 && nHp < 0)
            return;
        this.m_nHp = hp;
        // Because of the early return above, OnKill fires only when a living object's hp drops to
        // 0 or below.
        if (this.m_nHp <= 0 && pAttacker != null) {
            pAttacker.OnKill();
        }
        m_fRemainShowHpTime = 5;
    }
    private CapsuleCollider m_pMainBodyCollider;
    //子类要覆盖的函数, 每次update之后
    protected virtual void LateUpdate() {
        if (!m_bVisable)
            return;
        if (m_pMainBodyCollider) {
            var bounds = m_pMainBodyCollider.bounds;

            if (m_pName) {
                // The label sits at the object's position raised by half the collider's height,
                // plus 20 UI units higher.
                m_pName.GetComponent<RectTransform>().anchoredPosition
                    = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(),
                    transform.position + bounds.extents.y * Vector3.up)
                    + Vector3.up * 20;
            }
        }

        if (m_pMySelfTag != null) {
            m_pMySelfTag.GetComponent<RectTransform>().anchoredPosition = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(), new Vector3(transform.position.x, transform.position.y, transform.position.z));
        }
    }

    protected virtual void FixedUpdate() { }
}
