using System.Collections.Generic;
using System.IO;
using System.Text;
using NetbankSorter.Xls;
using NPOI.HSSF.UserModel;

namespace NetbankSorter.Tests
{
    /// <summary>
    /// Makes the files a conversion reads: CSV statements, formats in user.xls and sorting
    /// workbooks.
    /// </summary>
    static class TestFiles
    {
        public static readonly Encoding SJIS = Encoding.GetEncoding("Shift_JIS");

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string WriteCsv(string dir, string name, Encoding encoding, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllLines(path, lines, encoding);
            return path;
        }

        /// <summary>
        /// A format as the wizard builds it: yyyy/mm/dd dates, one column each for deposit and
        /// withdrawal (-1 for none), one description column.
        /// </summary>
        public static BankParserConfig Format(string name, string header, int date, int debit, int credit, int tekiyou)
        {
            BankParserConfig config = new BankParserConfig();
            config.strUniqeName = name;
            config.strHeaderString = header;
            config.listDateCollIndex.Add(date);
            if (debit >= 0)
            {
                config.iDebitCollIndex = debit;
                config.iDebitCollFactor = 1;
            }
            config.iCreditCollIndex = credit;
            config.iCreditCollFactor = 1;
            config.listAppendixCollIndex.Add(tekiyou);
            config.strYMDPattern = new FormColSelectorDateBuilder("", new string[0], new List<string[]>()).patterns[0];
            config.iYearIndex = 0;
            config.iYearOffset = 0;
            config.iMonthIndex = 1;
            config.iMonthOffset = 0;
            config.iDayIndex = 2;
            config.iDayOffset = 0;
            return config;
        }

        /// <summary>
        /// Stores the formats in user.xls through UserXls, which rewrites the whole workbook from
        /// its list when asked to delete a name that it does not hold.
        /// </summary>
        public static void SaveFormats(string path, params BankParserConfig[] configs)
        {
            UserXls userXls = new UserXls(path);
            userXls.listBankParserConfig.AddRange(configs);
            userXls.deleteConfigByBankUniqeName("");
            userXls.close();
        }

        /// <summary>
        /// A sorting workbook with one sheet: the name in B1, a header row, then one row per rule
        /// (debit, sub, tax, credit, sub, tax, from, to, keyword).
        /// </summary>
        public static HSSFSheet SortingSheet(HSSFWorkbook book, string name, params string[][] rules)
        {
            HSSFSheet sheet = (HSSFSheet)book.CreateSheet(name);
            sheet.CreateRow(0).CreateCell(0).SetCellValue("名称");
            sheet.GetRow(0).CreateCell(1).SetCellValue(name);
            sheet.CreateRow(1).CreateCell(0).SetCellValue("借方勘定科目");
            for (int r = 0; r < rules.Length; r++)
            {
                NPOI.SS.UserModel.IRow row = sheet.CreateRow(r + 2);
                for (int c = 0; c < rules[r].Length; c++)
                {
                    row.CreateCell(c).SetCellValue(rules[r][c]);
                }
            }
            return sheet;
        }

        public static string WriteSortingBook(string dir, string name, params string[][] rules)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            SortingSheet(book, name, rules);
            string path = Path.Combine(dir, "sort.xls");
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                book.Write(file);
            }
            return path;
        }

        public static HSSFSheet ReadSheet(string path, string name)
        {
            using (FileStream file = new FileStream(path, FileMode.Open))
            {
                return (HSSFSheet)new HSSFWorkbook(file).GetSheet(name);
            }
        }

        /// <summary>
        /// A ModelManager loaded as the main window loads it, from the given folder.
        /// </summary>
        public static ModelManager Manager(string dir, string sortingBook)
        {
            ModelManager manager = new ModelManager();
            manager.loadSystemXls(Path.Combine(dir, "system.xls"));
            manager.loadUserXls(Path.Combine(dir, "user.xls"));
            manager.loadConfigXls(sortingBook);
            return manager;
        }
    }
}
