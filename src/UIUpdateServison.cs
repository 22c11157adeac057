/*
 * Shows a download screen for an APK update. Show builds the UI under the root and returns its
 * component, and Awake binds the slider and tip text. StartUpdate streams the file into persistent
 * storage, refreshing size, speed and an animated tip about once a second, and then starts the
 * install. Show must run before StartUpdate, because Show sets the static target path.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class UIUpdateServison : MySingleton<UIUpdateServison>
{
    long oldBytes = 0;
    private static string UPDATE_APK;
    float time;
    Slider slider;
    string tipstr;
    Text tip;
    public static UIUpdateServison Show()
    {
        UPDATE_APK = Application.persistentDataPath + "/update.apk";
        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_UpdateVersion");
        go.transform.SetParent(MySingleton<LuaGameMain>.instance.m_UIRoot.transform, false);
        return go.AddComponent<UIUpdateServison>();
    }
    void Awake()
    {
        slider = transform.Find("Slider").GetComponent<Slider>();
        tip = transform.Find("bg1/Text").GetComponent<Text>();
        tipstr = "正在下载新版本，请耐心等待";
        tip.text = tipstr;
        slider.value = 0f;
        slider.enabled = false;
    }
    
    void SetProgress(long cur, long total)
    {
        // Example: cur 5242880 and total 10485760 give "5.00M/10.00M" and a slider value of 0.5.
        var bytesPerMB = Math.Pow(1024, 2);  //1048576            
        float curMB = cur / (float)bytesPerMB;
        float totalMB = total / (float)bytesPerMB;
        slider.value = cur * 1f / total;
        transform.Find("progress").GetComponent<Text>().text = string.Format("{0:F}M/{1:F}M", curMB, totalMB);
    }
    
    public void StartUpdate(string path)
    {
        try
        {
            AndroidHelper.InstallAPK(string.Empty);
            // 5 * 1000 * 1024 = 5,120,000 bytes.
            HttpUtil.m_nDownLoadFileCacheSize = 5 * 1000 * 1024;
            IEnumerator DownLoadAPK = HttpUtil.DownloadFileAsync(path, UPDATE_APK, (nTotalDownloadedByte, nTotalBytes) =>
            {
                if (nTotalDownloadedByte < nTotalBytes)
                {
                    // time adds the frame delta on each callback call, so the labels refresh
                    // roughly once a second. Speed is the bytes gained since the last refresh
                    // divided by 1024; for example, 1048576 new bytes show as "1024.00KB/s".
                    time += Time.deltaTime;
                    if (time >= 1)
                    {
                        SetProgress(nTotalDownloadedByte, nTotalBytes);
                        transform.Find("speed").GetComponent<Text>().text = string.Format("{0:F}KB/s", (nTotalDownloadedByte - oldBytes) / 1024f);
                        oldBytes = nTotalDownloadedByte;
                        time = 0;
                        // The tip gains one dot per refresh and goes back to the bare text after
                        // it reaches four dots.
                        if (tip.text == tipstr + "....")
                        {
                            tip.text = tipstr;
                        }
                        else
                        {
                            tip.text = tip.text + ".";
                        }
                    }
                }
                else
                {
                    SetProgress(nTotalDownloadedByte, nTotalBytes);
                    Debug.Log("下载完成，开始安装");
                    try
                    {
                        AndroidHelper.InstallAPK(UPDATE_APK);
                    }
                    catch (Exception)
                    {//android 7打开外部下载
                        // If installing throws, the download URL is opened externally instead.
                        Application.OpenURL(path);
                    }
                }
            });
            StartCoroutine(DownLoadAPK);
        }
        catch (Exception)
        {
            // Only exceptions thrown synchronously while building and starting the coroutine reach
            // this handler; errors in later steps of the coroutine don't.
            GameUtil.ShowMsgBox("下载失败,已为您开启外部下载,请确定后在任务栏查看", "提示", "CS.UnityEngine.Application.Quit()", "确定");
            Application.OpenURL(path);
        }
    }
}
