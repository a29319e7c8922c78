/*
 * Reads the sorting workbook. Each sheet becomes one ConfigXls, holding a bank name from cell B1
 * and the rule rows from row index 2 onward. Matching tries the rules in sheet order and remembers
 * the index of the first hit for getLastMatchRowIndex and getLastMatchBkConfigRow.
 */
namespace NetbankSorter.Xls
{
    using System;
    using System.Collections.Generic;
    using NPOI.HSSF.UserModel;
    using System.IO;

    class ConfigXls
    {
        /// <summary>
        /// Returns with the list unchanged for a null, empty or missing path. A sheet whose parsing
        /// throws is logged and skipped. A sheet with an empty bank name is dropped.
        /// </summary>
        public static void load(ref List<ConfigXls> list, String path)
        {
            if (path == null) return;
            if (path.Length == 0) return;
            FileInfo f = new FileInfo(path);
            if (!f.Exists) return;

            FileStream fileStream = null;
            HSSFWorkbook hssfworkbook = null;
            HSSFSheet sheet = null;

            fileStream = new FileStream(path, FileMode.Open);
            try
            {
                hssfworkbook = new HSSFWorkbook(fileStream);
            }
            finally
            {
                // HSSFWorkbook reads the stream in its constructor, so the file is closed right
                // after.
                fileStream.Close();
            }

            for (int si=0;si<hssfworkbook.NumberOfSheets;si++)
            {
                sheet = (HSSFSheet)hssfworkbook.GetSheetAt(si);
                if (sheet == null) continue;
                try
                {
                    ConfigXls config = new ConfigXls(sheet);
                    if (config.mBankName.Length == 0) continue;
                    list.Add(config);
                }
                catch (System.Exception ee)
                {
                    Log.d("ConfigXls#laod exception:" + ee.ToString());
                }
            }

        }
        /// <summary>
        /// Returns the first sheet whose bank name equals bankname; later sheets with the same name
        /// are never returned, and null means no sheet matched.
        /// </summary>
        public static ConfigXls getBkConfigByName(List<ConfigXls> bankConfigs, string bankname)
        {
            for (int index = 0; index < bankConfigs.Count; index++)
            {
                if (bankConfigs[index].isMatchBankName(bankname))
                {
                    return bankConfigs[index];
                }
            }
            return null;
        }
        //--
        private List<ConfigXlsRow> rows = new List<ConfigXlsRow>();
        private String mBankName = "";
        /// <summary>
        /// Stays -1 until contains matches, and a miss does not reset it. getLastMatchBkConfigRow
        /// indexes rows with it, so at -1 it throws.
        /// </summary>
        private int mLastMatchRowIndex = -1;
        public ConfigXls(HSSFSheet sheet)
        {
            this.load(sheet);
        }
        /// <summary>
        /// Scans row indexes 2 to 1002 and skips rows with no keywords. The first row whose
        /// ConfigXlsRow construction throws ends the scan, so rules below it are ignored.
        /// </summary>
        private void load(HSSFSheet sheet)
        {
            mBankName = sheet.GetRow(0).GetCell(1).ToString();//銀行名

            //振分けルール
            for (int index = 2; index < 1002 + 1; index++)
            {
                try
                {
                    ConfigXlsRow row = new ConfigXlsRow((HSSFRow)sheet.GetRow(index));
                    if (row.getKeywordNum() == 0) continue;
                    rows.Add(row);
                }
                catch (System.Exception)
                {
                    break;//ここで終了
                }
            }

        }

        public override string ToString()
        {
            String str = "";
            str += " 銀行名:" + mBankName;
            str += "\r\n";

            for (int index = 0; index < rows.Count; index++)
            {
                str += rows[index].ToString() + "\r\n";
            }
            return str;
        }

        public bool isMatchBankName(string name)
        {
            if (mBankName.CompareTo(name) == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns 1 on the first rule that matches and 0 when none does; line is the text passed
        /// by the caller, the record's tekiyou in convertBankLog.
        /// </summary>
        public int contains(string line, Model model)
        {
            if (rows == null) return 0;
            for (int index = 0; index < rows.Count; index++)
            {
                if (rows[index].contains(line, model))
                {
                    mLastMatchRowIndex = index;
                    return 1;
                }
            }
            return 0;
        }
        public int getLastMatchRowIndex()
        {
            return mLastMatchRowIndex;
        }
        public ConfigXlsRow getLastMatchBkConfigRow()
        {
            return rows[mLastMatchRowIndex];
        }
        public ConfigXlsRow getBkConfigRow(int index)
        {
            return rows[index];
        }

    }
}
