/*
 * Reads a JSON parameter file and uses it either to open a pre-filled Outlook meeting request or
 * mail through late-bound COM calls, or to hand an iCalendar file to whatever program the system
 * opens .ics files with. Each public entry point first calls Deserialize on the path and returns
 * false when that yields null. Unix-second timestamps become local DateTime values via GetDate.
 * The meeting paths then write "1" into flag files beside the assembly, but only into flag files
 * that already exist.
 */
namespace OutlookHelper;

using System;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using System.Runtime.InteropServices;


public class Tools
{
    public  static async Task<object> CreateNewMeeting(string filePath)
    {
        
        Console.WriteLine("enter CreateNewMeeting");
        // Deserialize returns default when reading or parsing throws, so this null check also
        // covers a missing or malformed file.
        Parameter parameter = Deserialize<Parameter>(filePath)!;
        if (parameter == null)
        {   
            Console.WriteLine("parameter is nullptr");
            return false;
        }
        // Throws when Outlook is not registered or cannot be created; nothing here catches it, so
        // the exception reaches the caller.
        dynamic application = CreateOutlookApplication();


        //olAppointmentItem
        dynamic appointment = application.CreateItem(1);

        if (!string.IsNullOrWhiteSpace(parameter.recipient))
        {
            // Only a single non-blank recipient string is added, and a blank one leaves the
            // meeting with no invitees.
            appointment.Recipients.Add(parameter.recipient);
        }
        appointment.Subject = parameter.subject;
        appointment.Location = parameter.location;
        //olImportanceHigh
        appointment.Importance = 2;
        // For example, startTime 3600 is one hour past the epoch, treated as UTC and then shifted
        // by the machine's current offset.
        appointment.Start = GetDate(parameter.startTime);
        appointment.End = GetDate(parameter.endTime);
        appointment.Body = parameter.body;
        //会议
        appointment.MeetingStatus = 1;
        appointment.ResponseRequested = true;
        // Passing false shows the item without blocking, so the method goes on while the window
        // stays open.
        appointment.Display(false);

        string exeLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        string successPath = Path.Combine(exeLocation, "1.txt");
        //输出标志文件
        if (File.Exists(successPath))
        {
            // The flag is only overwritten, never created, so a caller that wants the signal must
            // create 1.txt beforehand.
            File.WriteAllText(successPath, "1");
        }
        Console.WriteLine("success CreateNewMeeting");

        return true;
    }


    public static async Task<object> CreateNewMeetingDefaultCalendar(string filePath)
    {
        Parameter parameter = Deserialize<Parameter>(filePath)!;
        if (parameter == null)
        {
            return false;
        }

        string summary = parameter.subject;
        // These local times are converted back to UTC inside GenerateICSContent, so the ICS
        // carries the same instants as the Unix values.
        DateTime start= GetDate(parameter.startTime);
        DateTime end= GetDate(parameter.endTime);
        string location = parameter.location;
        string description = parameter.body;
        // 生成ICS文件内容
        string icsContent = GenerateICSContent(summary, start, end, location, description);

        // 导入ICS文件到系统默认的日历应用程序
        ImportToDefaultCalendar(icsContent);

        return true;
    }

    public static string GenerateICSContent(string summary, DateTime start, DateTime end, string location, string description)
    {
        System.Text.StringBuilder icsContent = new System.Text.StringBuilder();
        icsContent.AppendLine("BEGIN:VCALENDAR");
        icsContent.AppendLine("VERSION:2.0");
        icsContent.AppendLine("PRODID:-//MyCompany//NONSGML My Product//EN");
        icsContent.AppendLine("BEGIN:VEVENT");
        // T and Z are literal characters, and each time is made UTC first so the trailing Z is
        // accurate.
        icsContent.AppendLine("DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ"));
        icsContent.AppendLine("DTSTART:" + start.ToUniversalTime().ToString("yyyyMMddTHHmmssZ"));
        icsContent.AppendLine("DTEND:" + end.ToUniversalTime().ToString("yyyyMMddTHHmmssZ"));
        icsContent.AppendLine("SUMMARY:" + summary);
        icsContent.AppendLine("LOCATION:" + location);
        // Newlines in the description become the two characters backslash and n so the property
        // stays on one line, while summary and location are written unchanged.
        icsContent.AppendLine("DESCRIPTION:" + description.Replace("\n", "\\n"));
        icsContent.AppendLine("END:VEVENT");
        icsContent.AppendLine("END:VCALENDAR");
        return icsContent.ToString();
    }

    public static void ImportToDefaultCalendar(string icsContent)
    {
        // 生成临时文件路径
        string tempFilePath = Path.GetTempPath();
        // A fresh GUID name keeps repeated calls from overwriting each other's file, and the file
        // is left in the temp folder afterwards.
        string icsFilePath = Path.Combine(tempFilePath, Guid.NewGuid().ToString() + ".ics");
        
        // 将ICS内容写入临时文件
        File.WriteAllText(icsFilePath, icsContent);

        // The file write above sits outside the try and can throw to the caller, whereas a failed
        // launch is only logged, and in that case no flags are written.
        try
        {
            // 直接启动ICS文件
            System.Diagnostics.Process.Start(icsFilePath);
            string exeLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string successPath0 = Path.Combine(exeLocation, "0.txt");
            string successPath1 = Path.Combine(exeLocation, "1.txt");
            //输出标志文件
            if (File.Exists(successPath0))
            {
                File.WriteAllText(successPath0, "1");
            }
            if(File.Exists(successPath1))
            {
                File.WriteAllText(successPath1, "1");
            }
        }
        catch (Exception ex)
        {
            // 处理异常
            Console.WriteLine("Error opening the calendar application: " + ex.Message);
        }
    }


    public  static async Task<object> CreateNewMail(string filePath)
    {
        Parameter parameter = Deserialize<Parameter>(filePath)!;
        if (parameter == null)
        {
            return false;
        }
        dynamic application = CreateOutlookApplication();

        

        // Item type 0 asks Outlook for a mail item, as 1 asks for an appointment above.
        dynamic mail = application.CreateItem(0);

        if (!string.IsNullOrWhiteSpace(parameter.recipient))
        {
            // To and CC receive the strings as given, so several addresses must already be in a
            // form Outlook accepts.
            mail.To = parameter.recipient;
        }
        if (!string.IsNullOrWhiteSpace(parameter.cc))
        {
            mail.CC = parameter.cc;
        }
        mail.Subject = parameter.subject;
        //olImportanceHigh 
        mail.Importance = 2;
        mail.Body = parameter.body;
        
        mail.Display(false);
        return true;
    }


    private static object CreateOutlookApplication()
    {
        // Looks up the COM registration by ProgID and returns null rather than throwing when
        // Outlook is not registered.
        Type type = Type.GetTypeFromProgID("outlook.application");
        if (type == null)
        {
            throw new Exception("本机沒有安装Outlook应用程序");
        }
        object newInstance = Activator.CreateInstance(type)!;
        if (newInstance == null)
        {
            throw new Exception("创建Outlook程序出错，请联系管理员");
        }
        return newInstance;
    }

    private static DateTime GetDate(long unixSeconds)
    {
        // Builds the epoch with unspecified kind, adds the seconds and converts to local time
        // through the legacy TimeZone API.
        return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1).AddSeconds(unixSeconds));
    }

    public static T? Deserialize<T>(string filePath)
    {
        try
        {
            using (StreamReader sr = new StreamReader(filePath))
            {
                string jsonString = sr.ReadToEnd();
                sr.Close();
                // Marking each error handled makes the serializer skip a bad member and keep going
                // instead of throwing, so partly valid JSON still yields an object.
                JsonSerializerSettings deserializeSettings = new()
                {
                    Error = (sender, e) =>
                    {
                        // 输出详细错误信息
                        Console.WriteLine($"错误详情: {e.ErrorContext.Error}");
                        // 内部错误视为处理过了，不需要再处理
                        e.ErrorContext.Handled = true;
                        // 设置Handle为true则不终止，为false终止并转到错误处理
                    }
                };
                Console.WriteLine(jsonString);
                var obj = JsonConvert.DeserializeObject<T>(jsonString,deserializeSettings);
                // This re-serialization of the first result exists only for the console log below.
                string serialized = JsonConvert.SerializeObject(obj, Formatting.Indented);

                // 在控制台输出序列化结果
                Console.WriteLine(obj != null ? serialized : "Result is null");
                // Parses the text a second time, and this second result is the one returned.
                return JsonConvert.DeserializeObject<T>(jsonString,deserializeSettings);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("Json文件有误，请检查！错误详情: " + e.Message); 
            return default;
        }
     
    }

   
}
