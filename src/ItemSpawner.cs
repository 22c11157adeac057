/*
 * Moves its object back and forth along a normalized direction, reversing every m_fSwitchTime
 * seconds, in steps scheduled 15 times a second.
 */
using UnityEngine;
using System.Collections.Generic;


public class ItemSpawner : MonoBehaviour
{
    public int ItemMax = 10;
    public List<GameObject> m_ItemList = new List<GameObject>();
    public int[] m_ItemIdList;
    public float fTime;
    public float fRadius;
    //------------
    [Header("移动方向")]
    public Vector3 m_vDir = new Vector3(1, 0.5f);

    [Header("移动速度（米/秒）")]
    public float m_fSpeed = 0.2f;

    [Header("回合时间")]
    public float m_fSwitchTime = 3;

    float fMoveInterval = 1.0f / 15.0f;


    void Spawn()
    {

    }
    void Start()
    {
        InvokeRepeating("Spawn", 0, fTime);
        m_vDir.Normalize();
        InvokeRepeating("Move", 0, fMoveInterval);
    }

    void Move()
    {
        // Even periods move forward and odd ones move back. With a 3 s switch time, t = 4.5 s
        // gives period 1 and a negative speed. Each step moves speed/15, about 0.013 units at 0.2.
        int count = (int)(Time.timeSinceLevelLoad / m_fSwitchTime);
        float crrSpeed = count % 2 == 0 ? m_fSpeed : -m_fSpeed;
        transform.position += m_vDir * crrSpeed * fMoveInterval;
    }
}
