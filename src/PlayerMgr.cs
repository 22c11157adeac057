/*
 * Holds the list of characters in play. It adds and removes them by reference and finds them by
 * role id.
 */
using UnityEngine;
using System.Collections.Generic;


public class PlayerMgr : MySingleton<PlayerMgr>
{
    List<Charactor2D> m_PlayerList = new List<Charactor2D>();

    public PlayerMgr()
    {

    }

    public void ClearAllPlayer()
    {
        m_PlayerList.Clear();
    }

    public void AddPlayer(Charactor2D pRole)
    {
        // There is no duplicate check, so the same role can be added twice. FindPlayer then
        // returns the first match, and RemovePlayer drops one entry.
        m_PlayerList.Add(pRole);
    }

    public Charactor2D FindPlayer(int roleId)
    {
        Charactor2D findPlayer = m_PlayerList.Find(
            (Charactor2D role) =>
            {
               return role.m_nRoleId == roleId;
            }
            );
        return findPlayer;
    }

    public bool RemovePlayer(Charactor2D pRole)
    {
        if (m_PlayerList.Contains(pRole))
        {
            m_PlayerList.Remove(pRole);
            return true;
        }

        Debugger.Log("删除失败，不存在此玩家or怪物");
        return false;
    }

    public List<Charactor2D> GetAllPlayer()
    {
        // Returns the live list itself, so callers see later changes, and changes they make affect
        // it.
        return m_PlayerList;
    }
}
