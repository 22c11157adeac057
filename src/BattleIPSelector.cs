/*
 * Picks the battle server whose ping reply is fastest and tells the app to connect to it.
 * Assigning ServerList gives each server its own MsgHandler, which connects and sends a ping, and
 * records a shared start time. Update advances those handlers every frame. The CheckResult
 * coroutine polls the collected ping times until about two seconds after that assignment. The
 * first poll that sees any reply selects a server; if no reply arrives in time, a message box
 * notification is sent instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System;
using System.Linq;

class BattleIPSelector : MonoBehaviour
{
    tagServerData[] m_pServerList;

    float m_fStartTime = 0;


    internal tagServerData[] ServerList
    {
        set
        {
            // The shared start time is taken here, before any connection starts, and CheckResult's
            // deadline is measured from it.
            m_pServerList = value;
            m_fStartTime = Time.time;
            for (int i = 0; i < m_pServerList.Length; i++)
            {
                tagPingData data = new tagPingData();
                data.data = m_pServerList[i];
                // m_nIndex is the server's position in the assigned array; entries are appended to
                // m_PingDataList, which is not reset here.
                data.m_nIndex = i;
                ConnectAndPing(data);
                m_PingDataList.Add(data);
            }

            StartCoroutine(CheckResult());
        }
    }

    List<string> m_LogList = new List<string>();
    /// <summary>
    /// While this is true, handlers are kept after a server is chosen and Update never destroys the
    /// component.
    /// </summary>
    bool m_bIsDebug = true;

    public class tagPingData
    {
        public tagServerData data;
        public MsgHandler msgHandler;
        public float fPingTime;
        /// <summary>
        /// Holds GameUtil.GetMillisecond at ping start; fPingTime stays 0 until a reply arrives.
        /// </summary>
        public double m_fStartTime = -1;

        public int m_nIndex = -1;
        public tagPingData()
        {
            msgHandler = new MsgHandler();
        }
    };

    List<tagPingData> m_PingDataList = new List<tagPingData>();

    void OnDestroy()
    {
        foreach (var pingData in m_PingDataList)
        {
            pingData.msgHandler.OnDestroy();
        }

        m_PingDataList.Clear();
    }

    void Update()
    {
        // The list becomes empty only in CheckResult when m_bIsDebug is false, so that is the only
        // route to self-destruction.
        if (m_PingDataList.Count() == 0 && m_bIsDebug == false)
        {
            Destroy(this);
        }
        foreach (var pingData in m_PingDataList)
        {
            pingData.msgHandler.Update();
        }
    }

    IEnumerator CheckResult()
    {
        yield return new WaitForSeconds(0.5f);

        // After the 0.5 s wait this leaves about 1.5 s of polling in 0.01 s steps.
        while (Time.time - m_fStartTime < 2)
        {
            tagPingData selectedPingData = null;

            foreach (var pingData in m_PingDataList)
            {
                // Only servers that replied, with a positive time, compete; e.g. times 0, 80 and
                // 35 select the 35 ms server.
                if (pingData.fPingTime > 0)
                {
                    if (selectedPingData == null)
                    {
                        selectedPingData = pingData;
                    }
                    else if (selectedPingData.fPingTime > pingData.fPingTime)
                    {
                        selectedPingData = pingData;
                    }
                }
            }
            if (selectedPingData != null)
            {
                GlobalData.instance.m_BattleServerData = selectedPingData.data;

                //建立指定BattleServer的连接
                AppFacade.instance.SendNotification("CMD_CONNECT_BATTLE_SERVER");

                if (m_bIsDebug == false)
                {
                    foreach (var pingData in m_PingDataList)
                    {
                        pingData.msgHandler.OnDestroy();
                    }

                    m_PingDataList.Clear();
                }
                yield break;
            }
            yield return new WaitForSeconds(0.01f);
        }
        AppFacade.instance.SendNotification("CMD_SHOW_MSG_BOX", "提示|无法连接到战斗服务器|Application.Quit()");
    }

    public void ConnectAndPing(object pingData)
    {
        // An argument that is not a tagPingData makes this null, and the next line throws.
        tagPingData pPingData = pingData as tagPingData;
        string strIp = pPingData.data.ip;
        int nPort = pPingData.data.port;

        MsgHandler pMsgHandler = pPingData.msgHandler;

        string str_Ip = pMsgHandler.ConnectServer(strIp, nPort, (sender, e) =>
        {
            // A failed connect leaves fPingTime at 0, so CheckResult never picks that server.
            if (e.SocketError != SocketError.Success)
            {
                Debug.Log(string.Format("{0},无法连接 原因:{1}", strIp, e.SocketError));
                return;
            }
            Debug.Log(string.Format("Try to Ping {0}:{1}", strIp, nPort));
            pMsgHandler.SendMsg((int)eGameMessage.CMSG_PING, null);

        });

        pMsgHandler.RegEvent((int)MSGID.ID_MS_PING, (nMsgId, MsgData) =>
        {
            // The elapsed time counts from the last line of ConnectAndPing, so it includes the
            // connect; e.g. start 1000 and reply at 1045 give 45. The handler is then shut down.
            pPingData.fPingTime = (float)(GameUtil.GetMillisecond() - pPingData.m_fStartTime);
            Debug.Log(string.Format("server ping time:{0} {1} {2}", pPingData.fPingTime, strIp, nPort));

            pMsgHandler.RemoveAllEvent();
            pMsgHandler.CloseSocket();
            pMsgHandler.OnDestroy();
        });

        pPingData.m_fStartTime = GameUtil.GetMillisecond();
    }


}
