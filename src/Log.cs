/*
 * Sends debug text to a log file and user-facing text to a handler the caller supplies. prepare
 * opens the file in append mode and close releases it, while d and u quietly drop messages
 * whenever their target is unset.
 */
using System;
using System.IO;

namespace NetbankSorter
{
    /// <summary>
    /// 　・デバッグ出力
    /// 　・ユーザーに説明する文字出力
    /// を行う。
    /// 出力先はラムダ式で指定する
    /// </summary>
    class Log
    {
        static StreamWriter sw;
        public static VoidStringDelegate putMsg;

        public static void prepare(String path)
        {
            Log.sw = new StreamWriter(path, true);
        }

        public static void close()
        {
            if (Log.sw == null)
            {
                return;
            }
            sw.Close();
            sw = null;
        }
        public static void d(String str)
        {
            if (Log.sw == null)
            {
                return;
            }
            DateTime d = DateTime.Now;
            // The time uses the culture's long time format plus zero-padded milliseconds, so 7 ms
            // appends ".007".
            sw.WriteLine(d.ToLongTimeString()
                + "." + d.Millisecond.ToString("D3") + " " + str);
        }

        public static void u(String line)
        {
            if (Log.putMsg == null)
            {
                return;
            }
            Log.putMsg(line);
        }

        public delegate void VoidStringDelegate(String str);
    }
}
