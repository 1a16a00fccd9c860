using System;
using System.IO;

namespace AutoAstro.Entity
{
    //   Appends one line with the time, the type and the message to the log file in the working folder

    class log
    {
        public log(String message, String type)
        {
            File.AppendAllText("AutoAstro.log", String.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, type, message.Replace(Environment.NewLine, " "), Environment.NewLine));
        }
    }
}
