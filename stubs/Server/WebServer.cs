// Stand-in for the game's web server: record.php keeps the posted error logs, check_update.php
// answers the update URL to an older version, and that URL serves the update file at a network's
// pace. Each request is answered on its own thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class WebServer
{
    /// <summary>The newest app version: a client whose config_version is below it gets the update URL.</summary>
    public int m_nVersion = 1;
    public readonly List<Dictionary<string, string>> m_Records = new List<Dictionary<string, string>>();
    public readonly byte[] m_UpdateFile = new byte[1024 * 1024];
    /// <summary>update.apk goes out in pieces of this size, one every PIECE_MS, about 400 KB/s.</summary>
    const int PIECE = 4 * 1024;
    const int PIECE_MS = 10;
    private readonly string m_sUrl;

    public WebServer(string url)
    {
        m_sUrl = url;
        new Random(1).NextBytes(m_UpdateFile);
        m_Listener.Prefixes.Add(url);
        m_Listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = m_Listener.GetContext();
                    new Thread(() =>
                    {
                        try
                        {
                            Answer(context);
                        }
                        catch (Exception) { } // the client went away
                    }) { IsBackground = true }.Start();
                }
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
            body = Encoding.UTF8.GetBytes(ver < m_nVersion ? m_sUrl + "update.apk" : "");
            Console.WriteLine("[web] check_update.php?ver=" + ver + ": \"" + Encoding.UTF8.GetString(body) + "\"");
        }
        else if (page == "update.apk")
        {
            context.Response.ContentLength64 = m_UpdateFile.Length;
            for (int i = 0; i < m_UpdateFile.Length; i += PIECE)
            {
                context.Response.OutputStream.Write(m_UpdateFile, i, Math.Min(PIECE, m_UpdateFile.Length - i));
                Thread.Sleep(PIECE_MS);
            }
            context.Response.Close();
            Console.WriteLine("[web] update.apk: " + m_UpdateFile.Length + " bytes sent");
            return;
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
