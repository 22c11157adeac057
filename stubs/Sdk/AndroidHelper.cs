// Stand-in for the Android device's package installer: records the APK path it is handed.
using System;

public class AndroidHelper
{
    /// <summary>The path of the last APK handed to the installer.</summary>
    public static string m_InstalledApk;

    public static void InstallAPK(string path)
    {
        m_InstalledApk = path;
        Console.WriteLine("InstallAPK: " + path);
    }
}
