// Stand-in for Outlook's application and its mail and appointment items, with the members Tools.cs calls.
using System;
using System.Collections.Generic;

public class OutlookApplication
{
    public OutlookItem CreateItem(int type) { return new OutlookItem(type); }
}

public class OutlookItem
{
    readonly int type;
    public List<string> Recipients = new List<string>();
    public object To, CC, Subject, Location, Importance, Start, End, Body, MeetingStatus, ResponseRequested;

    public OutlookItem(int type) { this.type = type; }

    /// <summary>
    /// Ignores modal and prints the item to the console, where Outlook would open it in a window.
    /// </summary>
    public void Display(bool modal)
    {
        Console.WriteLine("Outlook: item of type " + type + " displayed");
        foreach (var recipient in Recipients) Console.WriteLine("Recipient: " + recipient);
        var values = new[] { To, CC, Subject, Location, Importance, Start, End, Body, MeetingStatus, ResponseRequested };
        var names = "To CC Subject Location Importance Start End Body MeetingStatus ResponseRequested".Split(' ');
        for (int i = 0; i < values.Length; i++)
            if (values[i] != null) Console.WriteLine(names[i] + ": " + (values[i] is DateTime date ? date.ToString("yyyy-MM-dd HH:mm") : values[i]));
    }
}
