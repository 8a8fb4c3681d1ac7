/*
 * Picks an action from the command-line arguments. With arguments, the first is passed to a Tools
 * method chosen by the second. With none, it checks whether the outlook.application ProgID is
 * registered and records the result as an empty 0.txt or 1.txt beside the executable.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace OutlookHelper
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] arg)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (arg.Length > 0)
            {
                // arg[1] is read only when a second argument exists, so a lone argument, or any
                // other second value such as "3", goes to CreateNewMeeting.
                if(arg.Length > 1 && arg[1] == "1")
                {
                    Tools.CreateNewMeetingDefaultCalendar(arg[0]);
                }
                else if(arg.Length > 1 && arg[1] == "2")
                {
                    Tools.CreateNewMail(arg[0]);
                }
                else
                {
                    Tools.CreateNewMeeting(arg[0]);
                }

            }
            else        // 无参数则为检验是否安装 outlook
            {

                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string file1 = Path.Combine(directory, "0.txt");  // 未安装 Outlook
                string file2 = Path.Combine(directory, "1.txt");  // 安装 Outlook
                // Both flags are deleted first so that only the flag for the current result is
                // left afterward.
                if(File.Exists(file1))
                {
                    File.Delete(file1);
                }
                if (File.Exists(file2))
                {
                    File.Delete(file2);
                }

                // A null result means no COM class is registered under this ProgID; nothing is
                // instantiated here.
                Type t = Type.GetTypeFromProgID("outlook.application");
                string flagFile = string.Empty;
                if (t == null)
                {
                    flagFile = file1;
                }
                else
                {
                    flagFile = file2;
                }
               

                // FileMode.Create creates or truncates the file, and only its existence carries
                // the result.
                using (FileStream fs = new FileStream(flagFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    fs.Close();
                }

            }

            
        }
    }
}
