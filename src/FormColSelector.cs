/*
 * Lets the user pick which statement columns hold the date, deposit, withdrawal or search text:
 * the header names fill a list box, and a preview shows each data row under the current choice.
 * The form has no selection logic of its own. On every selection change it passes the selected
 * indices to the builder's getPreview, which returns one preview line per row and also stores
 * those indices in the builder. OK then asks okCheck to judge that stored selection, so OK can
 * only pass after getPreview has run with an acceptable choice. The builder subclasses differ in
 * multi-select, Skip, how they join cells and what okCheck tests.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace NetbankSorter
{
    /// <summary>
    /// Column-picker dialog driven by a FormColSelectorBuilder: the header columns on the left, the
    /// builder's preview of the chosen columns on the right.
    /// </summary>
    public partial class FormColSelector : Form
    {
        /// <summary>
        /// Supplies every caption and list item, and keeps the selection that getPreview records;
        /// the form itself stores no selection.
        /// </summary>
        FormColSelectorBuilder builder;

        /// <summary>
        /// The preview list stays empty until the first selection change.
        /// </summary>
        public FormColSelector(FormColSelectorBuilder builder)
        {
            InitializeComponent();
            this.builder = builder;
            Text = builder.TitleString;
            labelLong.Text = builder.LongString;
            labelListBox.Text = builder.ListBoxLabelString;
            labelPreview.Text = builder.ListViewPreviewLabelString;
            // MultiSimple lets each click toggle one item, so several date parts can be added one
            // at a time; single-select builders get exactly one column.
            listBoxColumn.SelectionMode = builder.isMultiSelect ? SelectionMode.MultiSimple : SelectionMode.One;
            // The items are the header strings, so a list index is also the column index into
            // every data row.
            listBoxColumn.Items.AddRange(builder.listListBox);
            buttonSkip.Visible = builder.isSkipEnable;
        }

        /// <summary>
        /// Rebuilds the whole preview on every change, including a deselect down to nothing, which
        /// passes an empty list and so clears the builder's recorded choice.
        /// </summary>
        private void listBoxColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            List<int> listIndex = new List<int>();
            foreach (int i in listBoxColumn.SelectedIndices)
            {
                listIndex.Add(i);
            }
            listBoxPreview.Items.Clear();
            // getPreview both returns the lines and stores listIndex in the builder, and okCheck
            // reads that stored value later.
            listBoxPreview.Items.AddRange(builder.getPreview(listIndex).ToArray());
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // An empty string means the choice is accepted; any other text is shown as the message
            // and the dialog stays open.
            string msg = builder.okCheck();
            if (msg.Length > 0)
            {
                MessageBox.Show(msg);
                return;
            }
            // Setting DialogResult closes the form when it was opened with ShowDialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clears the builder's choice, so the caller sees no column.
        /// </summary>
        private void buttonSkip_Click(object sender, EventArgs e)
        {
            // The returned preview lines are dropped; only the empty listIndex stored in the
            // builder remains.
            builder.getPreview(new List<int>());
            // Ignore keeps Skip apart from OK and from closing the window, which gives Cancel.
            DialogResult = DialogResult.Ignore;
        }
    }

    /// <summary>
    /// Holds the header and data rows for one column choice, plus the texts and flags the form
    /// reads once at construction; subclasses decide how preview lines are built and what okCheck
    /// accepts.
    /// </summary>
    public abstract class FormColSelectorBuilder
    {
        public string[] listListBox;
        /// <summary>
        /// Each row is indexed by the selected column numbers, so a row shorter than a selected
        /// index throws IndexOutOfRangeException.
        /// </summary>
        public List<string[]> listListViewAll;
        public bool isMultiSelect;
        /// <summary>
        /// False by default, so Skip stays hidden unless a subclass turns it on.
        /// </summary>
        public bool isSkipEnable;
        public int versionCount;     // 設定情報再解析時のForm再起動回数
        /// <summary>
        /// name is not stored here; subclasses place it in TitleString.
        /// </summary>
        public FormColSelectorBuilder(string name, string[] header, List<string[]> all)
        {
            listListBox = header;
            listListViewAll = all;
        }
        public string LongString = "";
        public string TitleString = "Form";
        public string ListBoxLabelString = "listbox label";
        public string ListViewPreviewLabelString = "preview label";
        /// <summary>
        /// Returns an empty string when the selection recorded by the latest getPreview is
        /// acceptable, otherwise the message the form shows.
        /// </summary>
        public abstract string okCheck();
        /// <summary>
        /// Returns one line per data row, in row order, and records listIndex for okCheck.
        /// </summary>
        public abstract List<string> getPreview(List<int> listIndex);
    };
    /// <summary>
    /// Date picker: it joins the selected cells of each row with '/', tries to read a year, month
    /// and day from that text, and shows the reading after the row; okCheck passes only when every
    /// row could be read.
    /// </summary>
    public class FormColSelectorDateBuilder : FormColSelectorBuilder
    {
        /// <summary>
        /// Null until the first getPreview call, which okCheck reports as no selection.
        /// </summary>
        public List<int> listIndex;
        // 年月日のパタンリスト
        private List<Regex> listPtns = new List<Regex>();
        /// <summary>
        /// Index into patterns of the pattern in use, or -1. It carries over from row to row and
        /// between getPreview calls: once it is set, later rows are tested only against that
        /// pattern.
        /// </summary>
        public int hitPtnIndex = -1;
        /// <summary>
        /// Groups 1 to 3 capture year, month and day; the second pattern takes a two-digit year
        /// that follows a non-digit.
        /// </summary>
        public string[] patterns = {
                "^(\\d{4})[^\\d]{0,1}(\\d{1,2})[^\\d]{0,1}(\\d{1,2})$",     // yyyy年mm月dd日 yyyy/mm/dd
                "[^\\d](\\d{2})[^\\d](\\d{1,2})[^\\d](\\d{1,2})$",          // mm月dd日形式等の、西暦の一部のみ
        };            
        /// <summary>
        /// Added to the captured year for the pattern at the same index: 12 captured by the second
        /// pattern becomes 12 + 1988 = 2000.
        /// </summary>
        public int[] patternYearOffset = {
                0, 
                1988, 
        };

        /// <summary>
        /// The patterns are compiled here, once per builder, before any preview is built.
        /// </summary>
        public FormColSelectorDateBuilder(string name, string[] header, List<string[]> all) : base(name, header, all)
        {
            isMultiSelect = true;
            LongString = "右側にxxxx年xx月xx日と表示されるように左側の項目を選択し、OKを押して下さい。";
            TitleString = "年月日の選択 " + name;
            ListBoxLabelString = "年月日の選択(複数可)";
            ListViewPreviewLabelString = "プレビュー";
            preparePtn();
        }

        /// <summary>
        /// Depends on the latest getPreview for both the selection and hitPtnIndex, which
        /// getPreview forces to -1 when any row failed.
        /// </summary>
        public override string okCheck()
        {
            //--------------------
            // チェック。不正
            // 年月日が選択されていない
            //--------------------
            if (this.listIndex == null)
            {
                return "使用する年月日を選択して下さい";
            }
            if (this.listIndex.Count == 0)
            {
                return "使用する年月日を選択して下さい";
            }

            //--------------------
            // チェック。不正
            // 年月日パタンが検出されない
            //--------------------
            if (hitPtnIndex == -1)
            {
                return "年月日のパタンに合致していない行があります";
            }

            return "";
        }

        /// <summary>
        /// Joins each row's selected cells with '/', so cells X12, 3 and 4 give X12/3/4; convert
        /// then appends the reading, or nothing if the row fails.
        /// </summary>
        public override List<string> getPreview(List<int> listIndex)
        {
            List<string> list = new List<string>();

            // One failed row is enough to make okCheck reject, even if a later row sets
            // hitPtnIndex again.
            bool isAllOk = true;
            foreach (string[] row in listListViewAll)
            {
                string line = "";
                foreach (int i in listIndex)
                {
                    if (line.Length > 0)
                    {
                        line += "/";
                    }
                    line += row[i];
                }
                // convert updates hitPtnIndex as a side effect, and the check below reads it.
                line += convert(line);

                if (hitPtnIndex == -1)
                {
                    isAllOk = false;
                }
                list.Add(line);
            }
            // 年月日の検出が行われていない行があった
            if (!isAllOk)
            {
                // Makes okCheck fail even when the last row succeeded.
                hitPtnIndex = -1;
            }
            this.listIndex = listIndex;

            return list;
        }

        // 日付を解析し、" -> yyyy年mm月dd日"形式の文字列を返す。
        private string convert(string line)
        {
            Match m1 = null;
            // With no pattern fixed, every pattern is tried, and when several match, the last
            // matching one is kept along with its index.
            if (hitPtnIndex == -1)
            {
                for (int i = 0; i < listPtns.Count; i++)
                {
                    Match m2 = listPtns[i].Match(line);
                    if (m2.Success)
                    {
                        m1 = m2;
                        hitPtnIndex = i;
                    }
                }
            }
            else
            {
                // With a pattern fixed, a row in another layout fails here instead of trying the
                // other patterns.
                m1 = listPtns[hitPtnIndex].Match(line);
            }

            // A failed row clears hitPtnIndex, so the next row searches all the patterns again.
            if (m1 == null) { hitPtnIndex = -1; return ""; }
            if (!m1.Success) { hitPtnIndex = -1; return ""; }

            // Worked example: X12/3/4 under the second pattern gives year 12 + 1988 = 2000, month
            // 3, day 4.
            int year = int.Parse(m1.Groups[1].Value) + patternYearOffset[hitPtnIndex];
            int month = int.Parse(m1.Groups[2].Value);
            int day = int.Parse(m1.Groups[3].Value);

                    //--------------------
                    // 数値情報のチェック
                    //--------------------
                    if (year < 1900 || year > 2100) { hitPtnIndex = -1; return ""; }
                    // Only ranges are checked, not the length of each month. 1234/5/6 matches the
                    // first pattern but fails the 1900 to 2100 year range, so that row gets no
                    // reading.
                    if (month < 1 || month > 12) { hitPtnIndex = -1; return ""; }
                    if (day < 1 || day > 31) { hitPtnIndex = -1; return ""; }

                    // D4 and D2 pad with zeros, so 2000, 3, 4 is shown as " -> 2000年03月04日".
                    return string.Format(" -> {0:D4}年{1:D2}月{2:D2}日", year, month, day);
        }

        /// <summary>
        /// Builds listPtns in the same order as patterns, so each index also selects the right
        /// entry of patternYearOffset.
        /// </summary>
        private void preparePtn()
        {
            foreach (string ptn in patterns)
            {
                // ECMAScript keeps \d to the ASCII digits that int.Parse in convert reads.
                listPtns.Add(new Regex(ptn, RegexOptions.Compiled | RegexOptions.ECMAScript));
            }
        }

    }

    /// <summary>
    /// Deposit picker with Skip. The selected cells are shown as they are, and okCheck requires
    /// each row's selected cell to contain only digits and minus signs.
    /// </summary>
    public class FormColSelectorDebitBuilder : FormColSelectorBuilder
    {
        public List<int> listIndex;

        /// <summary>
        /// Multi-select is off, but the preview and the check still loop over listIndex.
        /// </summary>
        public FormColSelectorDebitBuilder(string name, string[] header, List<string[]> all) : base( name, header, all)
        {
            isSkipEnable = true;
            isMultiSelect = false;
            LongString = "入金を欄を選択。クレジットカードの明細で入金欄が無い場合はスキップを押して下さい。";
            TitleString = "入金額欄の選択 クレジットカード時はスキップを押下 " + name;
            ListBoxLabelString = "入金額欄の選択";
            ListViewPreviewLabelString = "プレビュー";
        }

        /// <summary>
        /// Every row is tested. An empty cell passes, because the pattern allows zero characters,
        /// and -500 passes, but 1,200 fails on its comma.
        /// </summary>
        public override string okCheck()
        {
            //--------------------
            // チェック。不正
            // 列が選択されていない
            //--------------------
            if (this.listIndex == null)
            {
                return "使用する列を選択して下さい";
            }
            if (this.listIndex.Count == 0)
            {
                return "使用する列を選択して下さい";
            }

            //--------------------
            // チェック。不正
            // 数値以外の情報が含まれている
            //--------------------
            Regex number = new Regex("^[\\d\\-]*$", RegexOptions.Compiled);
            // Without RegexOptions.ECMAScript, \d in this pattern also accepts non-ASCII Unicode
            // digits.
            string errMsg = "数値以外の情報が含まれているため継続出来ません";
            foreach (string[] row in listListViewAll)
            {
                foreach (int i in listIndex)
                {
                    Match m = number.Match(row[i]);
                    // Rejects as soon as any selected cell fails the number pattern.
                    if (!m.Success)
                    {
                        return errMsg;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Joins the selected cells with a space and stores the selection; it checks nothing, since
        /// that is left to okCheck.
        /// </summary>
        public override List<string> getPreview(List<int> listIndex)
        {
            List<string> list = new List<string>();

            foreach (string[] row in listListViewAll)
            {
                string line = "";
                foreach (int i in listIndex)
                {
                    if (line.Length > 0)
                    {
                        line += " ";
                    }
                    line += row[i];
                }

                list.Add(line);
            }

            this.listIndex = listIndex;

            return list;
        }
    }

    /// <summary>
    /// Withdrawal column picker. It reuses the deposit picker's numeric check and preview, but offers
    /// no Skip, because FormatCreator needs a withdrawal column.
    /// </summary>
    public class FormColSelectorCreditBuilder : FormColSelectorDebitBuilder
    {
        /// <summary>
        /// The deposit constructor turns Skip on, and resetting isSkipEnable here hides the button
        /// again.
        /// </summary>
        public FormColSelectorCreditBuilder(string name, string[] header, List<string[]> all) : base(name, header, all)
        {
            this.isMultiSelect = false;
            this.isSkipEnable = false;
            LongString = "出金・支出・支払い額の欄を左側のボックスから選択。入出金が同じ欄でも再度選択して下さい。";
            TitleString = "出金・支出・支払い額欄の選択" + name;
            ListBoxLabelString = "出金・支出・支払い額欄の選択";
            ListViewPreviewLabelString = "プレビュー";
       }
    }

    /// <summary>
    /// Picker for the text columns searched when sorting. Several can be chosen, their cells are
    /// joined with a space, and okCheck only requires at least one column.
    /// </summary>
    public class FormColSelectorTekiyouBuilder : FormColSelectorBuilder
    {
        public List<int> listIndex;

        public FormColSelectorTekiyouBuilder(string name, string[] header, List<string[]> all) : base(name, header, all)
        {
            isMultiSelect = true;
            LongString = "振り分けルールで検索に使用する為の文字列(適用や内訳等)が格納された欄を選択して下さい。";
            TitleString = "適用欄・振分け時の検索対象文字列の選択 " + name;
            ListBoxLabelString = "検索対象の選択(複数可)";
            ListViewPreviewLabelString = "プレビュー";
        }

        public override string okCheck()
        {
            //--------------------
            // チェック。不正
            // 列が選択されていない
            //--------------------
            if (this.listIndex == null)
            {
                return "使用する列を選択して下さい";
            }
            if (this.listIndex.Count == 0)
            {
                return "使用する列を選択して下さい";
            }

            return "";
        }

        /// <summary>
        /// Builds lines the same way as the deposit picker: cells a and b give "a b".
        /// </summary>
        public override List<string> getPreview(List<int> listIndex)
        {
            List<string> list = new List<string>();

            foreach (string[] row in listListViewAll)
            {
                string line = "";
                foreach (int i in listIndex)
                {
                    if (line.Length > 0)
                    {
                        line += " ";
                    }
                    line += row[i];
                }

                list.Add(line);
            }

            this.listIndex = listIndex;

            return list;
        }
    }
}
