/*
 * Detects a file's text encoding and returns it as an Encoding. The whole file is read into one
 * byte buffer, NonCodeClass.GetCodeName names its character set, and that name is looked up with
 * Encoding.GetEncoding. Both streams are closed in the finally block even when reading throws.
 */
namespace NetbankSorter
{
    using System;
    using System.IO;
    using System.Text;
    using NonCodeNet;

    class CharasetDetector
    {
        public static Encoding GetCode(String path)
        {
            NonCodeClass non = new NonCodeClass();

            Stream fs = null;
            BinaryReader br = null;

            string codename = "";
            try
            {
                fs = File.Open(path, FileMode.Open, FileAccess.Read);
                br = new BinaryReader(fs);

                //文字コード
                byte[] buf = new byte[fs.Length];
                br.Read(buf, 0, buf.Length);
                codename = non.GetCodeName(ref buf, false);

            }
            finally
            {
                if (br != null)
                    br.Close();
                if (fs != null)
                    fs.Close();
            }

            // A returned name of "UTF8" is passed on as "UTF-8"; any other name goes to
            // Encoding.GetEncoding unchanged.
            if (codename.CompareTo("UTF8") == 0)
            {
                return Encoding.GetEncoding("UTF-8");
            }
            return Encoding.GetEncoding(codename);
        }
    }
}
