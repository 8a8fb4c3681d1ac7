// Stand-in for the Windows host that OutlookHelper.exe expects: COM's ProgID registry, Outlook and the
// default calendar application. It patches Type.GetTypeFromProgID and Process.Start, then runs the exe.
// Usage: WindowsHost.exe [--without-outlook] <path of OutlookHelper.exe> [its arguments]
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;

public static class WindowsHost
{
    static bool withOutlook;

    static void Main(string[] args)
    {
        withOutlook = args[0] != "--without-outlook";
        if (!withOutlook) args = args.Skip(1).ToArray();
        var harmony = new Harmony("WindowsHost");
        harmony.Patch(typeof(Type).GetMethod("GetTypeFromProgID", new[] { typeof(string) }), new HarmonyMethod(typeof(WindowsHost), nameof(GetTypeFromProgID)));
        harmony.Patch(typeof(Process).GetMethod("Start", new[] { typeof(ProcessStartInfo) }), new HarmonyMethod(typeof(WindowsHost), nameof(Start)));
        Assembly.LoadFrom(args[0]).EntryPoint.Invoke(null, new object[] { args.Skip(1).ToArray() });
    }

    // The ProgID registry: only Outlook is registered.
    static bool GetTypeFromProgID(string progID, ref Type __result)
    {
        __result = withOutlook && progID.ToLowerInvariant() == "outlook.application" ? typeof(OutlookApplication) : null;
        return false;
    }

    // The shell: an .ics document opens in the default calendar application.
    static bool Start(ProcessStartInfo startInfo, ref Process __result)
    {
        if (!startInfo.UseShellExecute || Path.GetExtension(startInfo.FileName).ToLowerInvariant() != ".ics") return true;
        Console.WriteLine("Calendar: imported " + startInfo.FileName);
        Console.Write(File.ReadAllText(startInfo.FileName));
        // The file is printed, never opened, and Process.Start yields null.
        __result = null;
        return false;
    }
}
