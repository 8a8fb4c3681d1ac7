/*
 * Each test runs OutlookHelper.exe under mono inside the WindowsHost stub, with TZ fixed, and
 * checks the lines that the stub Outlook and calendar print to standard output. The 0.txt and
 * 1.txt files beside the exe are shared state: a test sets them with SetFlags before running, then
 * reads which one the helper wrote. A meeting goes in as the path of a temporary JSON file, and an
 * optional second argument picks the calendar ("1") or a mail ("2").
 */
using System;
using System.IO;
using System.Diagnostics;
using Xunit;

namespace OutlookHelper.Tests;

// Runs the built OutlookHelper.exe through stubs/WindowsHost with mono, as README says; needs an X display.
// One class, so the tests that share the flag files beside the exe run one after another.
public class JobTests
{
    /// <summary>
    /// Five directories up from the test's output folder; the exe and host paths are built from it.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
    static readonly string Exe = Path.Combine(Root, "src/OutlookHelper/bin/Debug/net48/OutlookHelper.exe");
    static readonly string Flag0 = Path.Combine(Path.GetDirectoryName(Exe)!, "0.txt");
    static readonly string Flag1 = Path.Combine(Path.GetDirectoryName(Exe)!, "1.txt");
    /// <summary>
    /// The body decodes to a, newline, b: the Outlook output shows a real line break, while the
    /// .ics keeps the escaped \n. The end is 3600 seconds after the start.
    /// </summary>
    const string Meeting = "{\"recipient\":\"bob@example.com\",\"cc\":\"carol@example.com\",\"subject\":\"Plan\",\"location\":\"Room 1\",\"body\":\"a\\nb\",\"startTime\":1796000000,\"endTime\":1796003600}";

    static string Run(params string[] args) => RunIn("Asia/Shanghai", args);   // local time is UTC+8, so a UTC slip shows

    static string RunIn(string zone, params string[] args)
    {
        var start = new ProcessStartInfo("mono") { RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(Root, "stubs/WindowsHost/bin/Debug/net48/WindowsHost.exe"));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        start.Environment["TZ"] = zone;
        using var process = Process.Start(start)!;
        // Read all output before waiting, so a full pipe cannot block the child.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    static string Json(string text)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    static void SetFlags(string? zero, string? one)
    {
        // Null deletes a flag; any text, even empty, writes it.
        foreach (var (path, text) in new[] { (Flag0, zero), (Flag1, one) })
            if (text == null) File.Delete(path); else File.WriteAllText(path, text);
    }

    [Fact]
    public void CheckWritesTheFlagOfWhetherOutlookIsInstalled()
    {
        SetFlags("stale", null);
        Run(Exe);
        Assert.False(File.Exists(Flag0));
        Assert.True(File.Exists(Flag1));
        Run("--without-outlook", Exe);
        Assert.True(File.Exists(Flag0));
        Assert.False(File.Exists(Flag1));
    }

    [Fact]
    public void MeetingIsDisplayedInOutlookAndFlagged()
    {
        SetFlags(null, "");
        string output = Run(Exe, Json(Meeting));
        // 1796000000 is 2026-11-30 00:53:20 UTC, shown as 08:53 at UTC+8.
        Assert.Contains("Outlook: item of type 1 displayed\nRecipient: bob@example.com\nSubject: Plan\nLocation: Room 1\nImportance: 2\n"
            + "Start: 2026-11-30 08:53\nEnd: 2026-11-30 09:53\nBody: a\nb\nMeetingStatus: 1\n", output);
        Assert.Equal("1", File.ReadAllText(Flag1));
        // Replace changes both timestamps; Berlin summer time is UTC+2.
        output = RunIn("Europe/Berlin", Exe, Json(Meeting.Replace("1796", "1782")));   // 2026-06-21 00:00 UTC, in summer time
        Assert.Contains("Start: 2026-06-21 02:00\nEnd: 2026-06-21 03:00\n", output);
    }

    [Fact]
    public void DefaultCalendarImportsTheEventAndFlags()
    {
        SetFlags("", null);
        string output = Run(Exe, Json(Meeting), "1");
        Assert.Contains("Calendar: imported ", output);
        // The .ics times stay in UTC whatever TZ is.
        Assert.Contains("DTSTART:20261130T005320Z\nDTEND:20261130T015320Z\nSUMMARY:Plan\nLOCATION:Room 1\nDESCRIPTION:a\\nb\n", output);
        Assert.Equal("1", File.ReadAllText(Flag0));
    }

    [Fact]
    public void MailIsDisplayedInOutlookWithoutAnEmptyCc()
    {
        string output = Run(Exe, Json(Meeting), "2");
        Assert.Contains("Outlook: item of type 0 displayed\nTo: bob@example.com\nCC: carol@example.com\nSubject: Plan\nImportance: 2\nBody: a\nb\n", output);
        // An empty cc must leave CC unset, since the stub prints only non-null fields.
        output = Run(Exe, Json(Meeting.Replace("carol@example.com", "")), "2");
        Assert.Contains("Outlook: item of type 0 displayed\nTo: bob@example.com\nSubject: Plan\n", output);
        Assert.DoesNotContain("CC:", output);
    }

    [Fact]
    public void MeetingWithoutJsonOrRecipient()
    {
        // A missing JSON file yields the error text and no Outlook item.
        string output = Run(Exe, Path.Combine(Root, "missing.json"));
        Assert.Contains("parameter is nullptr", output);
        Assert.DoesNotContain("Outlook:", output);
        output = Run(Exe, Json(Meeting.Replace("bob@example.com", "")));
        Assert.Contains("Outlook: item of type 1 displayed\nSubject: Plan\n", output);
        Assert.DoesNotContain("Recipient:", output);
    }
}
