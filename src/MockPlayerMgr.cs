using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Simulated players for the battle-royale room while it fills: BattleMain adds this when an
/// escape match is found and destroys it when the round starts; a match of another mode found after
/// hero select's back ends it too. Every second another fish of a
/// random hero, with a random name, joins at a random point of the scene, up to m_nMaxCount, and
/// each swims from point to point. The fish are children of this object, so they go with it;
/// their colliders are off, so they touch nothing.
/// </summary>
public class MockPlayerMgr : MonoBehaviour
{
    public int m_nMaxCount = 10;
    public float m_fSpawnInterval = 1f;
    public float m_fSpeed = 2f;

    List<Transform> m_MockList = new List<Transform>();
    List<Vector3> m_DstList = new List<Vector3>();
    float m_fNextSpawn;

    void Update()
    {
        if (BattleMain.instance.FightMode != eFightMode.ESCAPE)
        {
            Destroy(gameObject);
            return;
        }
        m_fNextSpawn -= Time.deltaTime;
        if (m_fNextSpawn <= 0 && m_MockList.Count < m_nMaxCount)
        {
            m_fNextSpawn = m_fSpawnInterval;
            CreateMock();
        }
        for (int i = 0; i < m_MockList.Count; i++)
        {
            Transform mock = m_MockList[i];
            mock.position = Vector3.MoveTowards(mock.position, m_DstList[i], m_fSpeed * Time.deltaTime);
            if (mock.position == m_DstList[i])
            {
                m_DstList[i] = RandomScenePos();
            }
        }
    }

    void CreateMock()
    {
        JsonData hero = GameUtil.m_pHeroCfg[Random.Range(0, GameUtil.m_pHeroCfg.Count)];
        GameObject mock = AssetMgr.instance.LoadInstance("Prefabs/Role/" + (string)hero["model"]);
        JsonData names = GameUtil.m_pMonster_NameCfg;
        mock.name = (string)names[Random.Range(0, names.Count)]["liftname"] + (string)names[Random.Range(0, names.Count)]["rightname"];
        mock.transform.SetParent(transform, false);
        mock.transform.position = RandomScenePos();
        GameUtil.SetEnableCollider(mock, false);
        m_MockList.Add(mock.transform);
        m_DstList.Add(RandomScenePos());
    }

    Vector3 RandomScenePos()
    {
        return new Vector3(Random.Range(GameUtil.m_vBottomLeft.x, GameUtil.m_vTopRight.x), Random.Range(GameUtil.m_vBottomLeft.y, GameUtil.m_vTopRight.y), 0);
    }
}
