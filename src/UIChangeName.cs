/*
 * Rename dialog. Show loads the prefab under the UI root and attaches this component. Start wires
 * the name field with a 7-character limit, the OK button and the background close. OnMsg handles
 * the reply: on success it passes the new name to the rank data and the role-choice screen, and
 * either outcome closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIChangeName : MySingleton<UIChangeName>
{
    GameObject m_WarningObj;

    public static void Show()
    {
        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Modifyplayername");
        go.transform.SetParent(MySingleton<LuaGameMain>.instance.m_UIRoot.transform, false);
        go.AddComponent<UIChangeName>();
    }

    // Use this for initialization
    void Start()
    {
        m_WarningObj = transform.Find("Item/newplayername/Text").gameObject;
        m_WarningObj.SetActive(false);

        InputField input = transform.Find("Item/newplayername/Input_Name").GetComponent<InputField>();
        input.characterLimit = 7;

        Button button = transform.Find("Item/BG/Button_OK").GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            // Sends the field text as typed; the answer comes back through OnMsg.
            NetMsg_Game.SendChangeName(input.text);
        });

        input.onValueChanged.AddListener((string text) =>
        {
            // Any edit hides the warning that OnMsg shows on error.
            m_WarningObj.SetActive(false);
        });

        UIEventListener.Get(transform.Find("Item/bg").gameObject).onClick = (GameObject go, PointerEventData data) =>
        {
            Destroy(gameObject);
        };
    }

    public void OnMsg(bool error, string name)
    {
        m_WarningObj.SetActive(error);
        if (error == false)
        {
            GameUtil.ShowTips("名字修改已成功");
           
            GlobalRankMgr.m_MyRank.m_sRoleName = name;
            GlobalRankMgr.SetMyInListName(name);
            MySingleton<UIChooseRole>.instance.ChangeNameSucceed(name);
            Destroy(gameObject);
        }
        else
        {
            GameUtil.ShowTips("名字重复无法修改");
            Destroy(gameObject);
        }
    }
}
