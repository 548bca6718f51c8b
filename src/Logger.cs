/*
 * Appends exception details to a log file named after the current process and the current day, in
 * a folder under the common application data directory, creating the folder when it is missing.
 * Any failure during logging is caught and dropped, so the exception is not passed back to the
 * caller.
 */
using System;
using System.Text;
using System.IO;

namespace ShewhartControlCards
{
    public class Logger
    {
        /// <summary>
        /// A single static lock object, so appends from several threads in this process are written
        /// one after another.
        /// </summary>
        static readonly object Sync = new object();

        /// <summary>
        /// Запись ошибки в лог-файл.
        /// </summary>
        /// <param name="ex">Ошибка.</param>
        public static void Write(Exception ex)
        {
            try
            {
                // Each process and calendar day gets its own file; further calls on the same day
                // append to that file.
                string PathLog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Rennodex\Logs\Shewhart\";
                string logPath;
                //Проверка существования папки Log.
                if (!Directory.Exists(PathLog))
                {
                    //Если её нет, то создаём.
                    Directory.CreateDirectory(PathLog);
                }

                //Формирования пути к файлу Log.
                logPath = Path.Combine(PathLog, String.Format("{0}_{1:yyyy.MM.dd}.log", AppDomain.CurrentDomain.FriendlyName, DateTime.Now));

                //Формирование текста ошибки.
                string errorText = String.Format(
                    "[{0:yyyy.MM.dd HH:mm:ss.fff}] [{1}]\n{2}\r\n*{3}\r\n",
                    DateTime.Now,
                    ex.Message,
                    ex.StackTrace,
                    ex.Source
                    );

                // Only the file write is locked; building the path and the message needs no shared
                // state.
                lock (Sync)
                {
                    //Запись в Log.
                    File.AppendAllText(logPath, errorText, Encoding.GetEncoding("Windows-1251"));
                }
            }
            catch { }
        }
    }
}
