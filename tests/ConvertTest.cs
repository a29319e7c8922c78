/*
 * Runs statement conversion end to end through ModelManager. Each test first writes its inputs
 * into a fresh folder with TestFiles: a format in user.xls, an optional sorting workbook and a
 * CSV. It then builds a manager and calls checkBankFile or convertBankLog, and calls close before
 * reading anything back. Last, it reads the export file in SJIS and checks the workbook, where
 * rules start at row 2, the keyword sits in cell 8 and cell 9 gets a match count.
 */
using System.IO;
using System.Text;
using NetbankSorter.Xls;
using NPOI.HSSF.UserModel;
using Xunit;

namespace NetbankSorter.Tests
{
    /// <summary>
    /// Conversion of statements through ModelManager, as the main window runs it.
    /// </summary>
    public class ConvertTest
    {
        /// <summary>
        /// The header line every CSV here starts with; the format saved in the constructor is
        /// registered under this exact header.
        /// </summary>
        const string HEADER = "日付,入金,出金,摘要";

        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so every test gets its own
        /// folder and its own user.xls.
        /// </summary>
        string dir = TestFiles.NewDir();

        public ConvertTest()
        {
            // Registers テスト銀行 with columns 0 to 3; the card and PayPal tests overwrite this
            // user.xls with their own format.
            TestFiles.SaveFormats(Path.Combine(dir, "user.xls"), TestFiles.Format("テスト銀行", HEADER, 0, 1, 2, 3));
        }

        [Fact]
        public void MatchedEntriesAreExportedAndUnmatchedOnesSuggestedInTheSortingBook()
        {
            // Three rows: an 電気 rule, an all-empty row, then a ガス rule, so the second rule lands
            // on sheet row 4.
            string book = TestFiles.WriteSortingBook(dir, "テスト銀行",
                new[] { "水道光熱費", "", "課対仕入込", "普通預金", "", "", "", "", "電気" },
                new string[0],
                new[] { "雑費", "", "", "普通預金", "", "", "", "", "ガス" });
            // Traced against the asserts below: 電気代 and ガス代 match rules and become the only two
            // export lines. Both ヤマダ deposits share one description and become one suggestion. 手数料
            // matches nothing and gets its own row. The 合計 line yields neither an export line nor
            // a suggestion.
            string csv = TestFiles.WriteCsv(dir, "bank.csv", TestFiles.SJIS, HEADER,
                "2013/04/09,,\"1,000\",電気代",
                "2013/04/10,3000,,振込 ヤマダ",
                "2013/04/20,5000,,振込 ヤマダ",
                "2013/04/25,,2000,ガス代",
                "2013/04/26,,500,手数料",
                "合計,8000,1000,");
            ModelManager manager = TestFiles.Manager(dir, book);

            // checkBankFile picks the format by header, and getLastOkMsg then returns that
            // format's name.
            Assert.Equal(ModelManager.STAT_OK, manager.checkBankFile(csv));
            Assert.Equal("テスト銀行", manager.getLastOkMsg());
            // The third argument false starts a new export file; the last one selects the export
            // layout.
            Assert.True(manager.convertBankLog(csv, "yayoi.txt", false, "yayoi07"));
            manager.close();

            string[] export = File.ReadAllLines(Path.Combine(dir, "yayoi.txt"), TestFiles.SJIS);
            Assert.Equal(2, export.Length);
            // The quoted "1,000" with its thousands separator comes out as 1000 on both debit and
            // credit sides, and the date as 20130409.
            Assert.Equal("\"2000\",,\"\",\"20130409\",\"水道光熱費\",\"\",\"\",\"課対仕入込\",1000,0,\"普通預金\",\"\",\"\",\"\",1000,0,\"電気代\",\"\",\"\",0,\"\",\"\",0,0,\"no\"", export[0]);

            // A rule below an empty row keeps its place and gets its own count; suggestions go
            // below it.
            HSSFSheet sheet = TestFiles.ReadSheet(book, "テスト銀行");
            Assert.Equal(1, sheet.GetRow(2).GetCell(9).NumericCellValue);
            Assert.Null(sheet.GetRow(3).GetCell(0));
            Assert.Equal("雑費", sheet.GetRow(4).GetCell(0).StringCellValue);
            Assert.Equal("ガス", sheet.GetRow(4).GetCell(8).StringCellValue);
            Assert.Equal(1, sheet.GetRow(4).GetCell(9).NumericCellValue);
            Assert.Equal("手数料", sheet.GetRow(6).GetCell(8).StringCellValue);
            // The two ヤマダ deposits of 3000 and 5000 merge into one row: 3000 in cell 6, 5000 in
            // cell 7, and count 2 in cell 9. Suggestions keep CSV order, so this row comes before
            // the 手数料 row.
            HSSFRow suggestion = (HSSFRow)sheet.GetRow(5);
            Assert.Equal("普通預金", suggestion.GetCell(0).StringCellValue);
            Assert.Equal("テスト銀行", suggestion.GetCell(1).StringCellValue);
            Assert.Equal(3000, suggestion.GetCell(6).NumericCellValue);
            Assert.Equal(5000, suggestion.GetCell(7).NumericCellValue);
            Assert.Equal("振込 ヤマダ", suggestion.GetCell(8).StringCellValue);
            Assert.Equal(2, suggestion.GetCell(9).NumericCellValue);
            // No row for the 合計 line.
            Assert.Null(sheet.GetRow(7));
        }

        [Fact]
        public void MirokuRowsStandBetweenBeginAndEndAndALaterFileIsAppended()
        {
            string book = TestFiles.WriteSortingBook(dir, "テスト銀行",
                new[] { "水道光熱費", "", "課対仕入込", "普通預金", "", "", "", "", "電気" });
            string csv = TestFiles.WriteCsv(dir, "bank.csv", TestFiles.SJIS, HEADER, "2013/04/09,,1000,電気代");
            ModelManager manager = TestFiles.Manager(dir, book);

            // With append false the first call writes the file; with true the second adds a second
            // block after it.
            Assert.True(manager.convertBankLog(csv, "miroku.ujt", false, "miroku12"));
            Assert.True(manager.convertBankLog(csv, "miroku.ujt", true, "miroku12"));
            manager.close();

            // Each entry sits between a [Journal-1] line and an -end- line; the rule's 課対仕入込 is
            // written as 仕課 and 内税 here.
            string row = "2013/04/09,水道光熱費,,仕課,内税,1000,0,普通預金,,,内税,1000,0,電気代,0";
            Assert.Equal(new[] { "[Journal-1],", row, "-end-,", "[Journal-1],", row, "-end-," },
                File.ReadAllLines(Path.Combine(dir, "miroku.ujt"), TestFiles.SJIS));
        }

        [Fact]
        public void WithNoSortingBookEverythingIsSuggestedInANewBookBesideTheCsv()
        {
            string csvDir = Path.Combine(dir, "csv");
            Directory.CreateDirectory(csvDir);
            string csv = TestFiles.WriteCsv(csvDir, "bank.csv", TestFiles.SJIS, HEADER, "2013/04/09,,1000,電気代");
            string otherDir = Path.Combine(dir, "other");
            Directory.CreateDirectory(otherDir);
            string otherCsv = TestFiles.WriteCsv(otherDir, "bank.csv", TestFiles.SJIS, HEADER, "2013/05/09,,2000,ガス代");
            string emptyDir = Path.Combine(dir, "empty");
            Directory.CreateDirectory(emptyDir);
            string emptyCsv = TestFiles.WriteCsv(emptyDir, "bank.csv", TestFiles.SJIS, HEADER);
            // A null sorting book: no entry can match, so every entry becomes a suggestion.
            ModelManager manager = TestFiles.Manager(dir, null);

            Assert.True(manager.convertBankLog(csv, "yayoi.txt", false, "yayoi07"));
            Assert.True(manager.convertBankLog(otherCsv, "yayoi.txt", false, "yayoi07"));
            // A header-only file converts to nothing: no export file and no workbook.
            Assert.True(manager.convertBankLog(emptyCsv, "yayoi.txt", false, "yayoi07"));
            manager.close();

            // Only the CSV itself is left in its folder.
            Assert.Equal(new[] { emptyCsv }, Directory.GetFiles(emptyDir));

            // No entry matched, so no export file is written beside the CSV.
            Assert.False(File.Exists(Path.Combine(csvDir, "yayoi.txt")));
            HSSFSheet sheet = TestFiles.ReadSheet(Path.Combine(csvDir, "振り分け設定.xls"), "テスト銀行");
            Assert.Equal("テスト銀行", sheet.GetRow(0).GetCell(1).StringCellValue);
            Assert.Equal("検索キーワード", sheet.GetRow(1).GetCell(8).StringCellValue);
            Assert.Equal("未分類", sheet.GetRow(2).GetCell(0).StringCellValue);
            // An unmatched withdrawal is suggested as 未分類 with its amount negated, 1000 becoming
            // -1000.
            Assert.Equal(-1000, sheet.GetRow(2).GetCell(6).NumericCellValue);
            Assert.Equal("電気代", sheet.GetRow(2).GetCell(8).StringCellValue);
            // A later file in another folder gets its own book beside it.
            Assert.Null(sheet.GetRow(3));
            sheet = TestFiles.ReadSheet(Path.Combine(otherDir, "振り分け設定.xls"), "テスト銀行");
            Assert.Equal("ガス代", sheet.GetRow(2).GetCell(8).StringCellValue);
        }

        [Fact]
        public void AnUnknownHeaderIsRefused()
        {
            string csv = TestFiles.WriteCsv(dir, "other.csv", TestFiles.SJIS, "日付,金額", "2013/04/09,1000");
            ModelManager manager = TestFiles.Manager(dir, null);

            // A header that fits no saved format gives STAT_DEFINE_NOT_FOUND, and conversion
            // returns false.
            Assert.Equal(ModelManager.STAT_DEFINE_NOT_FOUND, manager.checkBankFile(csv));
            Assert.False(manager.convertBankLog(csv, "yayoi.txt", false, "yayoi07"));
            manager.close();
        }

        /// <summary>
        /// A card statement has no deposit column; a rule with two weighted debit accounts splits
        /// each entry from its own amount.
        /// </summary>
        [Fact]
        public void ACardEntryIsSplitFromItsOwnAmount()
        {
            // -1 in the second column index marks the absent deposit column; the single amount
            // column 1 is read as a withdrawal.
            TestFiles.SaveFormats(Path.Combine(dir, "user.xls"), TestFiles.Format("カード", "利用日,利用金額,利用店名", 0, -1, 1, 2));
            // Cell 0 holds two debit accounts, one per line, weighted 3 and 1: 1000 splits into
            // 750 and 250, and 2000 into 1500 and 500.
            string book = TestFiles.WriteSortingBook(dir, "カード",
                new[] { "水道光熱費[[3]]\n事業主貸[[1]]", "", "", "未払金", "", "", "", "", "電気代" });
            string csv = TestFiles.WriteCsv(dir, "card.csv", TestFiles.SJIS, "利用日,利用金額,利用店名",
                "2013/04/09,1000,電気代", "2013/05/09,2000,電気代");
            ModelManager manager = TestFiles.Manager(dir, book);

            Assert.True(manager.convertBankLog(csv, "yayoi.txt", false, "yayoi07"));
            manager.close();

            string[] export = File.ReadAllLines(Path.Combine(dir, "yayoi.txt"), TestFiles.SJIS);
            // Each entry becomes one export line for each account, in the order the accounts are
            // written in the cell.
            Assert.Equal("\"2000\",,\"\",\"20130409\",\"水道光熱費\",\"\",\"\",\"\",750,0,\"未払金\",\"\",\"\",\"\",750,0,\"電気代\",\"\",\"\",0,\"\",\"\",0,0,\"no\"", export[0]);
            Assert.Contains("\"事業主貸\",\"\",\"\",\"\",250,0,\"未払金\",\"\",\"\",\"\",250,0,", export[1]);
            Assert.Contains("\"水道光熱費\",\"\",\"\",\"\",1500,0,\"未払金\",\"\",\"\",\"\",1500,0,", export[2]);
            Assert.Contains("\"事業主貸\",\"\",\"\",\"\",500,0,\"未払金\",\"\",\"\",\"\",500,0,", export[3]);
        }

        /// <summary>
        /// A format named "PayPal" reads a foreign-currency line's amounts from its JPY conversion
        /// line; one signed column holds both sides, withdrawals under factor -1.
        /// </summary>
        [Fact]
        public void APayPalForeignCurrencyLineTakesItsJpyConversionAmount()
        {
            string header = "日付,時間,名前,状況,タイプ,総額,通貨";
            // Column 5 serves as both deposit and withdrawal column, and column 2, the 名前 column,
            // serves as the description.
            BankParserConfig paypal = TestFiles.Format("PayPal", header, 0, 5, 5, 2);
            // Factor -1 turns the signed -1000 into a withdrawal of 1000.
            paypal.iCreditCollFactor = -1;
            TestFiles.SaveFormats(Path.Combine(dir, "user.xls"), paypal);
            // The keyword "*" matches every description.
            string book = TestFiles.WriteSortingBook(dir, "PayPal",
                new[] { "消耗品費", "", "", "未払金", "", "", "", "", "*" });
            // The CSV is UTF-8 without a byte-order mark; the export is still read back as SJIS.
            string csv = TestFiles.WriteCsv(dir, "paypal.csv", new UTF8Encoding(false), header,
                "2013/04/09,10:00,ショップA,完了,支払い,-1000,JPY",
                "2013/04/10,11:00,ショップB,完了,支払い,-10,USD",
                "2013/04/10,11:00,,完了,通貨換算,10,USD",
                "2013/04/10,11:00,,完了,通貨換算,-1100,JPY");
            ModelManager manager = TestFiles.Manager(dir, book);

            Assert.True(manager.convertBankLog(csv, "yayoi.txt", false, "yayoi07"));
            manager.close();

            string[] export = File.ReadAllLines(Path.Combine(dir, "yayoi.txt"), TestFiles.SJIS);
            // The two 通貨換算 lines produce no lines of their own: only two entries are exported.
            Assert.Equal(2, export.Length);
            Assert.Contains("\"20130409\",\"消耗品費\",\"\",\"\",\"\",1000,0,\"未払金\",\"\",\"\",\"\",1000,0,\"ショップA\"", export[0]);
            // The USD entry keeps its own name ショップB but takes 1100 from the JPY conversion line,
            // not the 10 USD.
            Assert.Contains("\"20130410\",\"消耗品費\",\"\",\"\",\"\",1100,0,\"未払金\",\"\",\"\",\"\",1100,0,\"ショップB\"", export[1]);
        }
    }
}
