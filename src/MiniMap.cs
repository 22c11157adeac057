/*
 * Draws the battle minimap with a marker for the own role, up to ten markers in melee for players
 * ranked ahead, and markers for special monsters. Refresh places them all from world positions
 * scaled by the map bounds. The safe-area circle is drawn by the SafeArea image's material, which
 * SafeArea feeds with a center in 0..1 and a radius as a fraction of the scene width. A tip text
 * follows the circle's center. Start caches the material and tip, and OnStartGame creates the
 * player markers that Refresh reuses.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MiniMap : MySingleton<MiniMap>
{
    private List<Image> miniPlayers = new List<Image>();
    private Image myMiniPlayer;

    private Dictionary<MonsterAI, Image> surpriseFishList = new Dictionary<MonsterAI, Image>();

    // safe area in mini map
    private Material m_pMat;
    private Vector3 m_vPrimPos;
    private float m_fWidth;
    private Text m_pTextSafeAreaTip;

    void Start()
    {
        Transform newImage = AssetMgr.instance.LoadInstance("Prefabs/Icon/minimapME").transform;
        newImage.SetParent(transform);
        myMiniPlayer = newImage.GetComponent<Image>();
        myMiniPlayer.SetNativeSize();
        myMiniPlayer.transform.localScale = Vector3.one;

        m_pMat = transform.Find("SafeArea").GetComponent<Image>().material;
        m_fWidth = transform.Find("Image").GetComponent<RectTransform>().sizeDelta.x;
        m_pTextSafeAreaTip = transform.Find("SafeAreaTip").GetComponent<Text>();
        m_vPrimPos = m_pTextSafeAreaTip.transform.localPosition;

        // The initial circle has center zero and radius 0.707.
        SetSafeArea(Vector2.zero, 0.707f);
        Spark(false);
    }

    public void CreateSurpriseFishInMini(MonsterAI monster)
    {
        Transform newImage = AssetMgr.instance.LoadInstance("Prefabs/Role/FishImage").transform;
        newImage.SetParent(transform);
        newImage.name = "surpriseFish";
        Image image = newImage.GetComponent<Image>();
        // Add throws if the same monster is registered twice.
        surpriseFishList.Add(monster, image);
        image.SetNativeSize();
        image.transform.localScale = Vector3.one;

        string iconSuffix = string.Empty;
        // typeId 3 and 4 get their own icons; any other type uses the plain minimap icon.
        if (monster.typeId == 3)
        {
            iconSuffix = "NO4";
        }
        else if (monster.typeId == 4)
        {
            iconSuffix = "NO5";
        }
        image.sprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/minimap" + iconSuffix, typeof(Sprite));
    }

    void Update()
    {
        foreach (KeyValuePair<MonsterAI, Image> pair in surpriseFishList)
        {
            // Unity's null check is true for destroyed monsters; the marker object is destroyed
            // once, and the entry stays in the dictionary.
            if (!pair.Key && pair.Value)
            {
                Destroy(pair.Value.gameObject);
            }
        }
    }

    public void Refresh(Dictionary<int, Charactor2D> rankList, int myRank)
    {
        if (!MySingleton<UIBattle>.instance.m_MyRole)
        {
            return;
        }
        // Slot i shows the player of rank i + 1 only when that rank is ahead of myRank. With
        // myRank 4, slots 0 to 2 show ranks 1 to 3 with the NO1 to NO3 icons, and every later slot
        // is hidden. A rank missing from rankList, or one whose character was destroyed, hides its
        // slot.
        for (int i = 0; i < miniPlayers.Count; i++)
        {
            if (i + 1 < myRank)
            {
                if ((rankList.ContainsKey(i + 1) && i + 1 != myRank))
                {
                    miniPlayers[i].gameObject.SetActive(true);

                    string iconSuffix = string.Empty;
                    if (i == 0)
                    {
                        iconSuffix = "NO1";
                    }
                    else if (i == 1)
                    {
                        iconSuffix = "NO2";
                    }
                    else if (i == 2)
                    {
                        iconSuffix = "NO3";
                    }
                    else
                    {
                        iconSuffix = "others";
                    }
                    miniPlayers[i].sprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/minimap" + iconSuffix, typeof(Sprite));

                    if (rankList[i + 1])
                    {
                        Vector3 otherPos = GetPlayerPosInMinimap(rankList[i + 1].transform.position);
                        miniPlayers[i].transform.localPosition = otherPos;
                    }
                    else
                    {
                        miniPlayers[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    miniPlayers[i].gameObject.SetActive(false);
                }
            }
            else
            {
                miniPlayers[i].gameObject.SetActive(false);
            }
        }

        myMiniPlayer.transform.localPosition = GetPlayerPosInMinimap(MySingleton<BattleMain>.instance.RolePos);

        foreach (KeyValuePair<MonsterAI, Image> pair in surpriseFishList)
        {
            // Skips entries whose monster or Image was already destroyed.
            if (pair.Value && pair.Key)
            {
                pair.Value.transform.localPosition = GetPlayerPosInMinimap(pair.Key.transform.position);
            }
        }

        // Moves the tip to the end of the sibling order so it draws over the markers.
        m_pTextSafeAreaTip.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Maps a world position to (fraction of the bounds minus 1) times the minimap's rect size.
    /// With bounds (-50,-50) to (50,50) and a 200×200 rect, the origin gives (-100,-100), the
    /// bottom-left corner gives (-200,-200) and the top-right corner gives (0,0).
    /// </summary>
    private Vector3 GetPlayerPosInMinimap(Vector3 playerPos)
    {
        Vector2 mapSize = (Vector2)(GameUtil.m_vTopRight - GameUtil.m_vBottomLeft);
        Vector2 dis = (Vector2)(playerPos - GameUtil.m_vBottomLeft);
        Vector2 pro = Vector2.zero;
        pro.x = dis.x / mapSize.x;
        pro.y = dis.y / mapSize.y;
        pro -= Vector2.one;
        Vector2 limit = this.GetComponent<RectTransform>().sizeDelta;
        Vector2 moveTo = Vector2.zero;
        moveTo.x = limit.x * pro.x;
        moveTo.y = limit.y * pro.y;
        return (Vector3)moveTo;
    }

    public void SetSafeArea(Vector2 center, float radius)
    {
        SetSafeArea(new Vector3(center.x, center.y, radius));
    }

    /// <summary>
    /// xy is the circle center in 0..1 and z is its radius. The tip is offset from its starting
    /// spot by (center*2 - 1) * width/2, so a center of 0.5 leaves it in place and 0.75 moves it a
    /// quarter width.
    /// </summary>
    public void SetSafeArea(Vector3 centerAndRadius)
    {
        if (!m_pMat) { return; }
        m_pMat.SetVector("_SafeArea_CenterAndRadius", centerAndRadius);

        Vector2 moveTo = centerAndRadius * 2 - Vector3.one;
        moveTo *= (m_fWidth / 2f);
        // Below radius 0.2 the tip is hidden; within this class only ShowSafeArea shows it again.
        if (centerAndRadius.z < 0.2f)
        {
            m_pTextSafeAreaTip.gameObject.SetActive(false);
        }
        else
        {
            m_pTextSafeAreaTip.transform.localPosition = m_vPrimPos + (Vector3)moveTo;
        }
    }

    /// <summary>
    /// Unlike SetSafeArea, this has no check for the material, so Start must have run.
    /// </summary>
    public void Spark(bool needSpark)
    {
        m_pMat.SetFloat("_NeedSpark", needSpark ? 1 : 0);
    }

    public void OnStartGame()
    {
        // The circle and tip are shown only in ESCAPE mode. The ten player markers are created
        // only in MELEE, and Refresh relies on them for its slots.
        ShowSafeArea(MySingleton<BattleMain>.instance.FightMode == eFightMode.ESCAPE);
        if (MySingleton<BattleMain>.instance.FightMode == eFightMode.MELEE)
        {
            for (int i = 0; i < 10; i++)
            {
                Transform newImage = AssetMgr.instance.LoadInstance("Prefabs/Role/FishImage").transform;
                newImage.SetParent(transform);
                miniPlayers.Add(newImage.GetComponent<Image>());
                miniPlayers[i].SetNativeSize();
                miniPlayers[i].transform.localScale = Vector3.one;
            }
        }
    }

    private void ShowSafeArea(bool needShow)
    {
        transform.Find("SafeArea").gameObject.SetActive(needShow);
        m_pTextSafeAreaTip.gameObject.SetActive(needShow);
    }
}
