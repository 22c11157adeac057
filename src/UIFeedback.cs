/*
 * Feedback window that sends the typed text and the labels of checked category toggles to the
 * server, or sends text beginning with "*" as a GM command instead. Show loads the prefab under
 * the UI root and attaches this component. Start wires the input, send, barrage and back controls,
 * and fills the options array from the children of "options". Unsent text is stored through
 * LocalDataMgr on destroy and put back into the input field the next time Start runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIFeedback : MonoBehaviour {

    InputField m_pInputField;
    Barrage m_pBarrage;

    /// <summary>
    /// Filled in Start after the send handler is attached; the handler reads it only on a click.
    /// </summary>
    Toggle[] options;

    public static void Show()
    {
        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Feedback");
        go.AddComponent<UIFeedback>();
        go.transform.parent = LuaGameMain.instance.m_UIRoot.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
    }

    void Start () 
    {
        m_pInputField = transform.Find("feedback/Input_feedback").GetComponent<InputField>();
        m_pInputField.onValueChanged.AddListener(delegate(string content) {
            // Clearing the field also deletes the "Feedback" PlayerPrefs key.
            if (string.IsNullOrEmpty(m_pInputField.text))
            {
                PlayerPrefs.DeleteKey("Feedback");
            }
        }
        );
        UIEventListener.Get(transform.Find("enter/bg").gameObject).onClick = 
            (GameObject go, PointerEventData data) => {
                string feedback = m_pInputField.text;
                string type = string.Empty;
                // Joins the labels of the checked toggles; a "|" follows a checked toggle unless
                // it is the last in the array, so with toggles A, B and C, and A and C checked,
                // the type is "A|C".
                for (int i = 0; i < options.Length; i++)
                {
                    if (!options[i].isOn)
                    {
                        continue;
                    }

                    type += options[i].transform.Find("Label").GetComponent<Text>().text;
                    if (i + 1 < options.Length)
                    {
                        type += "|";
                    }
                }

                // Nothing is sent when both the category list and the text are empty.
                if (string.IsNullOrEmpty(type) && string.IsNullOrEmpty(feedback))
                {
                    return;
                }

                // Case-insensitive check under the en-US culture; text starting with "*" goes out
                // as a GM command, and no category is sent with it.
                if (!string.IsNullOrEmpty(feedback) && feedback.StartsWith("*", true, new System.Globalization.CultureInfo("en-US")))
                {
                    NetMsg_Game.SendGM(feedback);
                }
                else
                {
                    NetMsg_Game.SendFeedback(feedback, type);
                }

                // After sending, the text, the stored key and every toggle are reset.
                m_pInputField.text = string.Empty;
                PlayerPrefs.DeleteKey("Feedback");
                for (int i = 0; i < options.Length; i++)
                {
                    options[i].isOn = false;
                }
            };

        m_pBarrage = transform.Find("Barrage").gameObject.AddComponent<Barrage>();
        Toggle barrageToggle = transform.Find("toggle_Barrage").GetComponent<Toggle>();
        barrageToggle.onValueChanged.AddListener(delegate(bool value) 
                {
                    m_pBarrage.enabled = value;
                }
            );

        Transform optionsObj = transform.Find("options");
        options = new Toggle[optionsObj.childCount];
        for (int i = 0; i < optionsObj.childCount; i++)
        {
            Toggle toggle = optionsObj.GetChild(i).GetComponent<Toggle>();
            options[i] = toggle;
            toggle.isOn = false;
        }

        UIEventListener.Get(transform.Find("back/Background").gameObject).onClick
            = delegate(GameObject go, PointerEventData data) {
            Destroy(gameObject);
        };

        // Restores text that OnDestroy saved when the window was closed without sending.
        string reason = LocalDataMgr.instance.GetString("Feedback");
        if (!string.IsNullOrEmpty(reason))
        {
            m_pInputField.text = reason;
        }

	}
	
	void Update () {

	}

    void OnDestroy()
    {
        if (!string.IsNullOrEmpty(m_pInputField.text))
        {
            LocalDataMgr.instance.SetString("Feedback", m_pInputField.text);
        }
    }
}
