// Stand-in for the outside OpenInFileBrowser helper, not that helper: opens a folder in the system's
// file browser and logs it; a missing browser is logged, not thrown.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

public static class OpenInFileBrowser
{
    public static void Open(string path)
    {
        string browser = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "explorer"
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "open" : "xdg-open";
        UnityEngine.Debug.Log("OpenInFileBrowser : " + browser + " " + path);
        try
        {
            Process.Start(new ProcessStartInfo(browser, "\"" + path + "\"") { UseShellExecute = false });
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("OpenInFileBrowser : no file browser (" + e.Message + ")");
        }
    }
}
