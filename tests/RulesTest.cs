/*
 * Tests the parts below ModelManager on their own. ConfigXls rule matching runs on a sheet built
 * in memory, and UserXls format storage makes a round trip on disk. The wizard's date and amount
 * steps are driven through getPreview, after which okCheck judges the columns chosen in that
 * preview. A builder keeps the state of its last preview, so each column choice that must be
 * judged from scratch gets a new builder.
 */
using System.Collections.Generic;
using System.IO;
using NetbankSorter.Xls;
using NPOI.HSSF.UserModel;
using Xunit;

namespace NetbankSorter.Tests
{
    /// <summary>
    /// The sorting rules, the formats in user.xls and the wizard's column checks.
    /// </summary>
    public class RulesTest
    {
        /// <summary>
        /// Rules 0 and 1 both key on 電気, with amount ranges 0 to 1000 and 5000 to 2000, and rule 2
        /// is "*". Amount 3000 falls inside 2000 to 5000, so rule 1 wins. Amount 9000 falls outside
        /// both ranges, so only "*" matches.
        /// </summary>
        [Theory]
        [InlineData("電気代", 500, 0)]   // the first rule that matches wins over "*"
        [InlineData("電気代", 3000, 1)]  // bounds entered in reverse still make a range
        [InlineData("電気代", 9000, 2)]  // outside both ranges
        [InlineData("ガス代", 500, 2)]   // "*" takes any description
        public void TheFirstRuleWithinItsAmountRangeWins(string tekiyou, int amount, int expectedRow)
        {
            HSSFSheet sheet = TestFiles.SortingSheet(new HSSFWorkbook(), "銀行",
                new[] { "小口", "", "", "普通預金", "", "", "0", "1000", "電気" },
                new[] { "中口", "", "", "普通預金", "", "", "5000", "2000", "電気" },
                new[] { "雑費", "", "", "普通預金", "", "", "", "", "*" });
            ConfigXls config = new ConfigXls(sheet);
            Model model = new Model();
            model.setKarikata_kingaku(amount);

            // contains returns 1 in every case, because "*" always matches; only the reported rule
            // index changes.
            Assert.Equal(1, config.contains(tekiyou, model));
            Assert.Equal(expectedRow, config.getLastMatchRowIndex());
        }

        [Fact]
        public void AFormatIsSavedReloadedAndDeletedThroughUserXls()
        {
            string path = Path.Combine(TestFiles.NewDir(), "user.xls");
            BankParserConfig card = TestFiles.Format("カード", "利用日,利用金額,利用店名", 0, -1, 1, 2);
            // Two formats saved in order; the card one carries -1 for its missing column.
            TestFiles.SaveFormats(path, TestFiles.Format("銀行", "日付,入金,出金,摘要", 0, 1, 2, 3), card);

            UserXls userXls = new UserXls(path);
            Assert.Equal(2, userXls.listBankParserConfig.Count);
            Assert.Equal(card.ToString(), userXls.listBankParserConfig[1].ToString());
            // Deleting by unique name and then calling close leaves the deletion on disk, as the
            // reload below shows.
            userXls.deleteConfigByBankUniqeName("銀行");
            userXls.close();

            userXls = new UserXls(path);
            Assert.Equal(new[] { "カード" }, userXls.listBankParserConfig.ConvertAll(c => c.strUniqeName));
            userXls.close();
        }

        [Fact]
        public void TheDateStepRefusesRowsThatFitNoDatePattern()
        {
            List<string[]> rows = new List<string[]> { new[] { "2013", "4", "9", "H25.04.10" }, new[] { "2013", "4", "10", "2013/04/10" } };
            FormColSelectorDateBuilder builder = new FormColSelectorDateBuilder("a.csv", new[] { "年", "月", "日", "和暦" }, rows);

            // Columns 0, 1 and 2 are joined as year/month/day.
            Assert.Equal("2013/4/9 -> 2013年04月09日", builder.getPreview(new List<int> { 0, 1, 2 })[0]);
            Assert.Equal("", builder.okCheck());
            builder = new FormColSelectorDateBuilder("a.csv", new[] { "年", "月", "日", "和暦" }, rows);
            // With column 3 alone, the first row's H25.04.10 parses but the second row's
            // 2013/04/10 does not, so okCheck refuses.
            Assert.Equal("H25.04.10 -> 2013年04月10日", builder.getPreview(new List<int> { 3 })[0]);
            Assert.Equal("年月日のパタンに合致していない行があります", builder.okCheck());
            // Full-width digits are no date digits.
            rows.Add(new[] { "２０１３", "４", "１１", "２０１３/04/11" });
            builder = new FormColSelectorDateBuilder("a.csv", new[] { "年", "月", "日", "和暦" }, rows);
            // The full-width row is shown unparsed, with no arrow, and fails the check.
            Assert.Equal("２０１３/４/１１", builder.getPreview(new List<int> { 0, 1, 2 })[2]);
            Assert.Equal("年月日のパタンに合致していない行があります", builder.okCheck());
        }

        [Fact]
        public void TheAmountStepsTakeNumbersOnly()
        {
            List<string[]> rows = new List<string[]> { new[] { "1000", "振込" }, new[] { "-500", "1000" }, new[] { "", "" } };
            // The credit builder is held as its debit base type; both amount steps share this
            // check.
            FormColSelectorDebitBuilder builder = new FormColSelectorCreditBuilder("a.csv", new[] { "金額", "摘要" }, rows);

            // Before any preview no column is chosen, and okCheck asks for one.
            Assert.Equal("使用する列を選択して下さい", builder.okCheck());
            builder.getPreview(new List<int> { 0 });
            // 1000, -500 and an empty cell are all accepted as numbers.
            Assert.Equal("", builder.okCheck());
            builder.getPreview(new List<int> { 1 });
            // Column 1 holds 振込, which is not a number.
            Assert.Equal("数値以外の情報が含まれているため継続出来ません", builder.okCheck());
        }
    }
}
