// Stand-in for the game's web server: record.php keeps the posted error logs, check_update.php
// answers the update URL to an older version, and that URL serves the update file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class WebServer
{
    public const int VERSION = 2;
    public readonly List<Dictionary<string, string>> m_Records = new List<Dictionary<string, string>>();
    public readonly byte[] m_UpdateFile = new byte[64 * 1024];
    private readonly string m_sUrl;

    public WebServer(string url)
    {
        m_sUrl = url;
        new Random(VERSION).NextBytes(m_UpdateFile);
        m_Listener.Prefixes.Add(url);
        m_Listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                    Answer(m_Listener.GetContext());
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        }) { IsBackground = true }.Start();
    }

    private readonly HttpListener m_Listener = new HttpListener();

    public void Stop()
    {
        m_Listener.Close();
    }

    void Answer(HttpListenerContext context)
    {
        byte[] body = new byte[0];
        string page = context.Request.Url.AbsolutePath.TrimStart('/');
        if (page == "record.php")
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            string form = new StreamReader(context.Request.InputStream).ReadToEnd();
            foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
            lock (m_Records)
                m_Records.Add(fields);
            Console.WriteLine("[web] record.php: " + (fields.TryGetValue("LogDetail", out string detail) ? detail.Split('\n')[0] : form));
        }
        else if (page == "check_update.php")
        {
            int.TryParse(context.Request.QueryString["ver"], out int ver);
            body = Encoding.UTF8.GetBytes(ver < VERSION ? m_sUrl + "update.apk" : "");
        }
        else if (page == "update.apk")
        {
            body = m_UpdateFile;
        }
        else
        {
            context.Response.StatusCode = 404;
        }
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
