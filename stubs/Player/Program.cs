// Stand-in for the Unity player: builds the scenes the game opens ("GameStart", "EatMain"), runs
// frames at about 30 a second in real time, and takes the player's hands and eyes as typed lines:
// click/down/up PATH, type PATH TEXT, key NAME, drag PATH DX DY, wait SECONDS, show [PATH], quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const float FRAME = 1f / 30f;

    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameStart");
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
                lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double next = 0, waitUntil = 0, last = 0;
        while (!EngineLoop.QuitRequested)
        {
            while (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out string line))
            {
                if (line.Trim() == "quit")
                    return;
                waitUntil = Commands.Run(line, clock.Elapsed.TotalSeconds);
            }
            // As in Unity, a frame's delta time is the real time since the last frame.
            double now = clock.Elapsed.TotalSeconds;
            EngineLoop.Frame((float)(now - last));
            last = now;
            // Behind (a slow frame), the schedule restarts from now: no frames run back to back to catch up.
            next = Math.Max(next + FRAME, clock.Elapsed.TotalSeconds);
            double sleep = next - clock.Elapsed.TotalSeconds;
            if (sleep > 0)
                Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
    }
}
