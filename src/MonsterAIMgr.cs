/*
 * Keeps a registry of live monsters keyed by npc id and applies commands to them. CreateMonster
 * loads a role prefab, adds Charactor2D and MonsterAI, and registers the result. The move, attack,
 * HP, hurt and death calls look the monster up by id and forward to its MonsterAI or Charactor2D.
 * MonsterAI removes its own entry when it dies or is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

class MonsterAIMgr : MySingleton<MonsterAIMgr>
{
    public Dictionary<int, MonsterAI> m_pMonsterDict = new Dictionary<int, MonsterAI>();

    void Start()
    {
        m_pMonsterDict.Clear();
    }

    public void Clear()
    {
        m_pMonsterDict.Clear();
    }

    public void CreateMonster(int npcId, Vector3 pos, int key, int prefabId, int typeId, string monsterName = "", int portraitId = 0)
    {
        // Duplicate ids are ignored, so a second create for a live npc does nothing.
        if (m_pMonsterDict.ContainsKey(npcId))
        {
            return;
        }

        //NPC为项目中的随机数据-1时，还会返回对应的角色ID，而不是-1
        int realHeroId = prefabId;
        if (realHeroId == -1)
        {
            // The config's model field is parsed from text; a missing or non-numeric value throws
            // here.
            realHeroId = int.Parse((string)GameUtil.GetHeroCfgByKey(key)["model"]);
        }
        string strPrefab = "Prefabs/Role/" + realHeroId;
        GameObject pRole = AssetMgr.instance.LoadInstance(strPrefab);
        pRole.transform.parent = transform;
        pRole.GetComponent<Rigidbody>().mass = 1000;//NPC不能动

        Charactor2D pScript = pRole.AddComponent<Charactor2D>();
        pScript.transform.position = pos;
        pScript.m_nPortraitId = portraitId;

        pScript.Init(key);
        pScript.transform.position = pos;
        pScript.LifeChanged(true);
        pRole.name = "NPC_" + npcId;
        pScript.SetName(monsterName);
        pScript.m_nRoleId = npcId;

        MonsterAI pMonsterAI = pRole.AddComponent<MonsterAI>();
        pMonsterAI.typeId = typeId;
        pMonsterAI.m_nId = npcId;
        pMonsterAI.m_pOwner = pScript;
        if (!m_pMonsterDict.ContainsKey(npcId))
        {
            m_pMonsterDict.Add(npcId, pMonsterAI);
        }
    }

    public void OnMonsterMove(int npcId, Vector3 pos)
    {
        if (!m_pMonsterDict.ContainsKey(npcId))
        {
            return;
        }
        MonsterAI pMonster = m_pMonsterDict[npcId];
        pMonster.TargetPos = pos;
    }

    public void StartAttack(int npcId, int targetId, int targetIsPlayer, bool bSprintEnabled, bool bSkillEnabled)
    {
        // The target is resolved first; an unknown target or monster leaves all flags unchanged.
        Charactor2D pTarget = GameUtil.FindCharactor(targetId, targetIsPlayer);
        if (!pTarget)
        {
            return;
        }
        if (!m_pMonsterDict.ContainsKey(npcId))
        {
            return;
        }
        m_pMonsterDict[npcId].m_bCanSprint = bSprintEnabled;
        m_pMonsterDict[npcId].m_bCanUseSkill = bSkillEnabled;
        // The target is assigned last, so the chase starts with the new sprint and skill flags
        // already set.
        m_pMonsterDict[npcId].AttackTarget = pTarget;
    }

    public void RefreshMonsterHp(int monsterId, int monsterHp, bool isRelive = false)
    {
        Charactor2D pMonster = FindMonster(monsterId);
        if (!pMonster)
        {
            return;
        }

        // Only the HP field is written; removal on death goes through MonsterDead.
        pMonster.m_nHp = monsterHp;
    }

    public void OnMonsterHurt(int id, Charactor2D pAttacker)
    {
        if (!m_pMonsterDict.ContainsKey(id))
        {
            return;
        }

        // Both the dictionary key and the owner's m_nRoleId must match before the hurt is
        // forwarded.
        Charactor2D pMonster = FindMonster(id);
        if (!pMonster)
        {
            return;
        }
        m_pMonsterDict[id].OnHurt(pAttacker);
    }

    public void MonsterDead(int id)
    {
        if (!m_pMonsterDict.ContainsKey(id))
        {
            Debug.LogError("NPC 未找到  id:" + id);
            return;
        }
        // OnDead may defer the actual removal, so the entry can still exist for a while after this
        // call.
        m_pMonsterDict[id].OnDead();
    }

    public List<Charactor2D> GetAllMonster()
    {
        List<Charactor2D> list = new List<Charactor2D>(m_pMonsterDict.Count);
        foreach (var pair in m_pMonsterDict)
        {
            Charactor2D pCharactor = pair.Value.m_pOwner;
            if (!pCharactor)
            {
                // Falls back to GetComponent when m_pOwner is unset; if that also fails, a null
                // entry is still added.
                pCharactor = pair.Value.GetComponent<Charactor2D>();
            }
            list.Add(pCharactor);
        }
        return list;
    }

    public Charactor2D FindMonster(int monsterId)
    {
        try
        {
            List<Charactor2D> monsterLst = GetAllMonster();
            // A linear search on m_nRoleId. A miss returns null without logging; the error log
            // runs only when an exception is caught.
            var monster = monsterLst.Find((c) => { return c.m_nRoleId == monsterId; });
            return monster;
        }
        catch
        { }

        Debug.LogError("未找到指定ID:" + monsterId);
        return null;
    }

    public int GetMonsterType(int monsterId)
    {
        if (m_pMonsterDict.ContainsKey(monsterId))
        {
            return m_pMonsterDict[monsterId].typeId;
        }
        // -1 marks an unknown monster id.
        return -1;
    }
}
