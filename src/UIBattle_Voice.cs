/*
 * Push-to-talk voice chat for the battle screen. Holding the mic button lowers the background
 * music and, after a half-second delay, records for up to m_nSpeakTime seconds. When recording
 * ends, the clip is shown in the local speaker tip, and CuttingSend splits it into chunks of at
 * most m_nVoiceSize bytes, which SendVoice sends as message 1540. OnMsgVoice parses incoming 1540
 * messages, and ProcessReciveVoice gathers chunks in m_VoiceData until an Over chunk arrives, then
 * plays the clip through SetTip. m_CurState gates the button: a Speaker message from another role
 * locks it, and the cool-down in Update or SetTip's timer unlocks it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System;

/// <summary>
/// 战斗语音界面
/// </summary>
public class UIBattle_Voice : MonoBehaviour
{
    /// <summary>
    /// These child objects are found in Start, and SetSpeakState and the pointer handlers toggle
    /// them, so Start must run before any state change.
    /// </summary>
    GameObject m_SpeakObj;
    GameObject m_TimeObj;
    Image m_TimeSlider;
    GameObject m_VoiceTipObj;
    // 开启语音
    Toggle m_OpenVoiceToggle;
    // 语音数据大小
    List<byte> m_VoiceData = new List<byte>();
    // 语音分割大小
    int m_nVoiceSize = 1000;
    //语音数据的大小
    int m_nVoiceDataCount;
    //当前说话的角色id
    int m_nCurSpeakRoleId;
    // 说话时间
    [SerializeField]
    int m_nSpeakTime = 5;
    // CD时间
    [SerializeField]
    int m_nCDTime = 10;
    /// <summary>
    /// Seconds since recording started; Update fills the time bar from it and resets it to 0 once
    /// it passes m_nCDTime.
    /// </summary>
    float m_fCurSpeakTime;
    /// <summary>
    /// Set only when StartRecord's delay ends. It decides whether a release stops a recording and
    /// whether Update counts time.
    /// </summary>
    bool m_bStartSpeak;
    // 喇叭状态
    eVoiceState m_CurState;
    /// <summary>
    /// The press handler relies on SetSpeakState(enable) having run here, since it checks
    /// m_CurState before recording.
    /// </summary>
    void Start()
    {
        GameUtil.InitVoice();
        m_SpeakObj = transform.Find("mic").gameObject;
        m_TimeObj = transform.Find("mictime").gameObject;
        m_VoiceTipObj = transform.Find("mictips").gameObject;
        m_TimeSlider = m_TimeObj.transform.Find("time").GetComponent<Image>();

        SetSpeakState(eVoiceState.enable);
        UIEventListener.Get(m_SpeakObj).onDown = (GameObject go, PointerEventData data) =>
        {
            // Only an enabled mic records (not in its cool-down nor while another player speaks).
            // Stopping all coroutines first keeps a second press from starting another StartRecord
            // while one is still waiting out its delay.
            if (m_CurState != eVoiceState.enable) return;
            StopAllCoroutines();
            StartCoroutine(StartRecord());
        };
        UIEventListener.Get(m_SpeakObj).onUp = (GameObject go, PointerEventData data) =>
         {
             // Release ends recording if the 0.5 second delay in StartRecord has finished;
             // releasing earlier drops the waiting recording.
             if (m_bStartSpeak)
             {
                 // Disabling before stopping keeps the button locked through the cool-down, and
                 // Update re-enables it once m_fCurSpeakTime exceeds m_nCDTime.
                 SetSpeakState(eVoiceState.disable);
                 VoiceMgr.instance.StopRecord();
             }
             else if (m_CurState == eVoiceState.enable)
             {
                 // Cancels the pending StartRecord so it neither records nor broadcasts, and
                 // restores the music that PauseBgSound lowered.
                 StopAllCoroutines();
                 ResumeBgSound();
             }
             // Hides the countdown bar on every release, whichever branch ran.
             m_TimeObj.SetActive(false);
         };
        m_OpenVoiceToggle = m_VoiceTipObj.transform.Find("switch").GetComponent<Toggle>();
        // Relabels the toggle on each change; SetTip reads isOn to decide whether incoming clips
        // are played.
        m_OpenVoiceToggle.onValueChanged.AddListener((bool value) =>
        {
            m_OpenVoiceToggle.transform.Find("Label").GetComponent<Text>().text =
            value == true ? "静音" : "开启";
        });
        m_VoiceTipObj.SetActive(false);
        m_OpenVoiceToggle.isOn = false;
    }
    /// <summary>
    /// Coroutine started by the press handler. Music is lowered first; after 0.5 s the mic is
    /// marked selected and recording begins. The callback given to VoiceMgr takes the clip, shows
    /// it in the local tip and sends it in chunks.
    /// </summary>
    IEnumerator StartRecord()
    {
        PauseBgSound();
        yield return new WaitForSeconds(0.5f);
        SetSpeakState(eVoiceState.selected);
        m_bStartSpeak = true;
        m_TimeObj.SetActive(true);
        VoiceMgr.instance.StartRecord(m_nSpeakTime, () =>
        {
            byte[] data = VoiceMgr.instance.GetClipData();
            SetTip(MySingleton<UIBattle>.instance.m_MyRole.m_nRoleId, data);
            CuttingSend(data);
        });
        // 广播自己正在说话
        SendVoice((int)eVoice.Speaker, null, MySingleton<UIBattle>.instance.m_MyRole.m_nRoleId);
    }

    /// <summary>
    /// Stores the state that the press handler checks and shows the matching overlays. Disable
    /// shows the locked overlay, selected shows the highlight and time bar, and enable hides both
    /// and restores background music.
    /// </summary>
    void SetSpeakState(eVoiceState state)
    {
        m_CurState = state;
        GameObject disable = m_SpeakObj.transform.Find("disable").gameObject;
        GameObject selected = m_SpeakObj.transform.Find("selected").gameObject;
        switch (state)
        {
            case eVoiceState.disable:
                disable.SetActive(true);
                selected.SetActive(false);
                m_TimeObj.SetActive(false);
                break;
            case eVoiceState.enable:
                ResumeBgSound();
                disable.SetActive(false);
                selected.SetActive(false);
                m_TimeObj.SetActive(false);
                break;
            case eVoiceState.selected:
                disable.SetActive(false);
                selected.SetActive(true);
                m_TimeObj.SetActive(true);
                break;
        }
    }
    /// <summary>
    /// 设置提示框
    /// </summary>
    void SetTip(int nRoleId, byte[] voice)
    {
        // Shows the speaker's name and portrait, locks the mic and plays the clip unless the
        // toggle is on. If the role cannot be found, nothing changes.
        Charactor2D charactor = GameUtil.FindCharactor(nRoleId, true);
        if (charactor)
        {
            m_VoiceTipObj.SetActive(true);
            m_VoiceTipObj.transform.Find("name").GetComponent<Text>().text = charactor.GetName();
            // The portrait path is built from the role's portrait id; for example, id 3 gives
            // Prefabs/Icon/3_s.
            m_VoiceTipObj.transform.Find("icon").GetComponent<Image>().sprite = GameUtil.GetSprite(string.Format("Prefabs/Icon/{0}_s", charactor.m_nPortraitId));
            SetSpeakState(eVoiceState.disable);
            if (!m_OpenVoiceToggle.isOn)
            {
                VoiceMgr.instance.PlayClipData(voice);
            }
            else
            {
                ResumeBgSound();
            }

            // 说话时间太长也要关掉,计时器
            TimerManager.GetTimer(m_VoiceTipObj).StartTimer(5, null, () =>
            {
                // Runs 5 seconds after the tip opens, whatever the clip's length, and unlocks the
                // mic.
                m_VoiceTipObj.SetActive(false);
                SetSpeakState(eVoiceState.enable);
            });
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Counts only while m_bStartSpeak is set. The bar fills over m_nSpeakTime and the mic
        // stays locked until m_nCDTime; with the defaults 5 and 10, the fill is 0.5 at 2.5 s, and
        // the state returns to enable after 10 s.
        if (m_bStartSpeak)
        {
            m_fCurSpeakTime += Time.deltaTime;
            if (m_fCurSpeakTime < m_nSpeakTime)
            {
                m_TimeSlider.fillAmount = m_fCurSpeakTime / m_nSpeakTime;
            }
            if (m_fCurSpeakTime > m_nCDTime)
            {
                SetSpeakState(eVoiceState.enable);
                m_fCurSpeakTime = 0;
                m_bStartSpeak = false;
            }
        }
    }
    void OnEnable()
    {
        // Listens for message 1540 only while enabled, because OnDisable removes the handler.
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RegEvent(1540, OnMsgVoice);
    }

    void OnDisable()
    {
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RemoveEvent(1540);
    }

    void OnMsgVoice(int nMsgId, byte[] MsgData)
    {
        // Reads the leading int type, then the fields in the order SendVoice wrote them: a role id
        // for Speaker, a length and bytes for Cutting, and a length, bytes and role id for Over. A
        // length outside the remaining data drops the message.
        DataBuffer databuff = new DataBuffer();
        databuff.Attach(MsgData);
        int type = databuff.ReadInt32();
        int length;
        byte[] voiceBytes = null;
        int roleId = -1;
        switch ((eVoice)type)
        {
            case eVoice.Speaker:
                roleId = databuff.ReadInt32();
                break;
            case eVoice.Cutting:
                length = databuff.ReadInt32();
                if (!IsVoiceLengthValid(length, MsgData, databuff))
                {
                    return;
                }
                voiceBytes = databuff.ReadBytes(length);
                break;
            case eVoice.Over:
                length = databuff.ReadInt32();
                if (!IsVoiceLengthValid(length, MsgData, databuff))
                {
                    return;
                }
                voiceBytes = databuff.ReadBytes(length);
                roleId = databuff.ReadInt32();
                break;
        }
        // An unrecognised type arrives here with null bytes and id -1, and ProcessReciveVoice's
        // switch ignores it.
        ProcessReciveVoice(type, voiceBytes, roleId);
    }

    /// <summary>
    /// 语音长度必须在消息剩余数据范围内
    /// </summary>
    private static bool IsVoiceLengthValid(int length, byte[] msgData, DataBuffer databuff)
    {
        // The length must be non-negative and fit in the bytes after the read position; for
        // example, a 100-byte message read up to position 8 accepts lengths 0 to 92.
        return msgData != null && length >= 0 && length <= msgData.Length - databuff.GetPos();
    }
    /// <summary>
    /// 消息发送,头部第一个字节表示语音数据类型
    /// type:0表示当前说话人的id
    /// type:1表示发送的数据是语音切片后数据
    /// type:2表示发送的语音数据是完整的
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="roleId"></param>
    void SendVoice(int type, byte[] bytes = null, int roleId = -1)
    {
        Debug.Log("<color=lime>发送语音请求</color>");
        // Allocates the payload size plus 20 bytes, writes the type first and then that type's
        // fields. It sends only the written part, copied into an array of exactly GetPos() bytes.
        DataBuffer data = new DataBuffer();
        int length = bytes == null ? 20 : bytes.Length + 20;
        data.AllocBuffer(length);
        data.WriteInt32(type);
        switch ((eVoice)type)
        {
            case eVoice.Speaker:
                data.WriteInt32(roleId);
                break;
            case eVoice.Cutting:
                data.WriteInt32(bytes.Length);
                data.WriteBytes(bytes, bytes.Length);
                break;
            case eVoice.Over:
                data.WriteInt32(bytes.Length);
                data.WriteBytes(bytes, bytes.Length);
                data.WriteInt32(roleId);
                break;
        }
        byte[] msg = new byte[data.GetPos()];
        Buffer.BlockCopy(data.GetBuffer(), 0, msg, 0, data.GetPos());
        NetMsg_Game.SendMsg(1540, msg);
    }
    /// <summary>
    /// 语音切片
    /// </summary>
    /// <param name="bytes"></param>
    void CuttingSend(byte[] bytes)
    {
        // Splits the clip into m_nVoiceSize pieces. All but the last go as Cutting, and the last
        // goes as Over with the role id, which tells the receiver to assemble. For example, 2500
        // bytes gives count 2, rounded up to 3: chunks of 1000, 1000 and 500.
        int length = bytes.Length;
        int count = length / this.m_nVoiceSize;
        byte[] buffer = new byte[length];
        if (count > 0)
        {
            // An exact multiple is not rounded up; 2000 bytes gives two chunks of 1000, with the
            // second sent as Over.
            count = length % this.m_nVoiceSize == 0 ? count : count + 1;
            int recomputeLength = 0;
            for (int i = 0; i < count; i++)
            {
                recomputeLength = (count - 1 == i) ? length - i * this.m_nVoiceSize : this.m_nVoiceSize;
                buffer = new byte[recomputeLength];
                Array.Copy(bytes, i * this.m_nVoiceSize, buffer, 0, recomputeLength);
                SendVoice(count - 1 == i ? (int)eVoice.Over : (int)eVoice.Cutting, buffer, MySingleton<UIBattle>.instance.m_MyRole.m_nRoleId);
            }
        }
        else
        {
            // A clip shorter than m_nVoiceSize goes whole as a single Over message.
            SendVoice((int)eVoice.Over, bytes, MySingleton<UIBattle>.instance.m_MyRole.m_nRoleId);
        }
    }
    /// <summary>
    /// 消息处理
    /// </summary>
    void ProcessReciveVoice(int type, byte[] bytes, int roleId)
    {

        // A Speaker message with another role's id locks the mic, while the player's own id leaves
        // the state as it is. Chunks are appended in arrival order. Over appends its piece, passes
        // the whole clip to SetTip and clears the buffer for the next clip.
        switch ((eVoice)type)
        {
            case eVoice.Speaker:
                if (roleId != MySingleton<UIBattle>.instance.m_MyRole.m_nRoleId)
                {
                    SetSpeakState(eVoiceState.disable);
                }
                break;
            case eVoice.Cutting:
                this.m_VoiceData.AddRange(bytes);
                break;
            case eVoice.Over:
                this.m_VoiceData.AddRange(bytes);
                // 设置提示框
                SetTip(roleId, this.m_VoiceData.ToArray());
                this.m_VoiceData.Clear();
                break;
        }
    }

    /// <summary>
    /// Restores full music volume; PauseBgSound pauses the music and sets volume 0.1 while
    /// recording.
    /// </summary>
    void ResumeBgSound()
    {
        MySingleton<SoundMgr>.instance.ResumeBgSound();
        MySingleton<SoundMgr>.instance.SetBgVol(1);
    }

    void PauseBgSound()
    {
        MySingleton<SoundMgr>.instance.PauseBgSound();
        MySingleton<SoundMgr>.instance.SetBgVol(0.1f);
    }
}
