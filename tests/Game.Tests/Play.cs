using System;
using System.Collections.Generic;
using System.Threading;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player stand-in does, against the server stand-in, and runs its frames.</summary>
public static class Play
{
    static ServerHost s_Host;

    public static ServerHost Start(bool battleDown = false)
    {
        s_Host?.Stop();
        EngineLoop.Reset();
        Scenes.Register();
        s_Host = ServerHost.Start(AppContext.BaseDirectory, battleDown);
        SceneManager.LoadScene("GameStart");
        return s_Host;
    }

    /// <summary>Runs frames, their time the real time passed, until done holds; false when the seconds ran out.</summary>
    public static bool Until(Func<bool> done, float seconds = 5)
    {
        DateTime start = DateTime.Now, last = start;
        while (!done())
        {
            if ((DateTime.Now - start).TotalSeconds > seconds)
                return false;
            Thread.Sleep(10);
            DateTime now = DateTime.Now;
            EngineLoop.Frame((float)(now - last).TotalSeconds);
            last = now;
        }
        return true;
    }

    public static void Frames(float seconds)
    {
        Until(() => false, seconds);
    }

    /// <summary>The Int32 at the offset of a message body.</summary>
    public static int Int(byte[] body, int offset) { return BitConverter.ToInt32(body, offset); }
}

/// <summary>Keeps the notifications that the lost Lua screens would have handled.</summary>
public class Noted : SimpleCommand
{
    public static readonly List<INotification> All = new List<INotification>();

    public static void Watch(params string[] names)
    {
        All.Clear();
        foreach (string name in names)
            AppFacade.instance.RegisterCommand(name, typeof(Noted));
    }

    public override void Execute(INotification notification)
    {
        All.Add(notification);
    }
}
