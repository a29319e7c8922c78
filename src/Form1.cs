/*
 * Drives the conversion window and holds the CSV line parsers. On load the form points Log at
 * log.txt beside the executable and at the message box, has ModelManager read system.xls and
 * user.xls, fills the export combo and lists the user formats. The manager and the log stay open
 * until the form closes. Convert runs each chosen file through the manager's check, may register
 * an unknown format first, and then converts the file. Loader.getInstance picks a parser per
 * BankParserConfig: GenericLoader turns one CSV line into a Model, and PayPalLoader may read
 * further lines to find a JPY conversion entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using NetbankSorter.Xls;

namespace NetbankSorter
{
    /// <summary>
    /// Main window: loads the format workbooks on start, picks the sorting workbook and the export
    /// format, converts the chosen CSV files and lists the user's registered formats.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shared by every handler: the system, user and sorting workbooks are all loaded through
        /// it, and it is closed in Form1_FormClosed.
        /// </summary>
        ModelManager modelManager = new ModelManager();

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Log is prepared before any of the calls below that might write to it.
            Log.prepare(Path.Combine(dir, "log.txt"));
            // Gives Log a callback that appends each line, plus a newline, to the message box.
            Log.putMsg = (line) => textBoxMsg.AppendText(line + Environment.NewLine);
            modelManager.loadSystemXls(Path.Combine(dir, "system.xls"));
            modelManager.loadUserXls(Path.Combine(dir, "user.xls"));
            // The combo holds ComboBoxItem objects and shows them through ToString; index 0 is the
            // first item getArrayForCombobox builds.
            comboBoxExport.Items.AddRange(ComboBoxItem.getArrayForCombobox());
            comboBoxExport.SelectedIndex = 0;
            // Must come after loadUserXls, because it reads userXls.listBankParserConfig.
            refreshUserFormat();
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            modelManager.close();
            Log.close();
        }

        /// <summary>
        /// Rebuilds the list from scratch in listBankParserConfig order; the items are the
        /// unique-name strings that buttonDelete_Click casts back and passes to
        /// deleteConfigByBankUniqeName.
        /// </summary>
        private void refreshUserFormat()
        {
            listBoxUserFormat.Items.Clear();
            foreach (BankParserConfig config in modelManager.userXls.listBankParserConfig)
            {
                listBoxUserFormat.Items.Add(config.strUniqeName);
            }
        }

        private void buttonConfig_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Excel (*.xls)|*.xls";
            // A new name is allowed: the workbook is made on the first conversion.
            dialog.CheckFileExists = false;
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            modelManager.loadConfigXls(dialog.FileName);
            labelConfigPath.Text = dialog.FileName;
        }

        /// <summary>
        /// The first file chosen replaces the export file and the rest are appended to it.
        /// </summary>
        private void buttonConvert_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "CSV (*.csv)|*.csv|*.*|*.*";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // Read once before the loop, so every file in this batch goes to the same export file
            // with the same format id.
            ComboBoxItem item = (ComboBoxItem)comboBoxExport.SelectedItem;
            // False only for the first file picked; it turns true at the end of each pass,
            // whatever that file's outcome.
            bool isAppend = false;
            foreach (string path in dialog.FileNames)
            {
                // The && chain short-circuits: the user is asked only when no definition matches,
                // the file is parsed as a new format only on Yes, and the list is refreshed only
                // when that parse returns a non-empty array.
                if (modelManager.checkBankFile(path) == ModelManager.STAT_DEFINE_NOT_FOUND
                    && MessageBox.Show(modelManager.getLastErrorMsg() + "\n新しい形式として登録しますか？", path, MessageBoxButtons.YesNo) == DialogResult.Yes
                    && modelManager.userXls.parseUnkownBankFile(path).Length > 0)
                {
                    refreshUserFormat();
                }
                // Checked again so that a format registered just above is picked up; the messages
                // logged below are read right after this second check.
                if (modelManager.checkBankFile(path) != ModelManager.STAT_OK)
                {
                    Log.u(modelManager.getLastErrorMsg() + " " + path);
                }
                else
                {
                    Log.u(modelManager.getLastOkMsg() + ": " + path);
                    if (!modelManager.convertBankLog(path, item.strExportFileName, isAppend, item.strUniqIdText))
                    {
                        Log.u(modelManager.getLastErrorMsg());
                    }
                }
                isAppend = true;
            }
        }

        /// <summary>
        /// Does nothing without a selection; the selected item is the name string added by
        /// refreshUserFormat.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (listBoxUserFormat.SelectedItem == null)
            {
                return;
            }
            modelManager.userXls.deleteConfigByBankUniqeName((string)listBoxUserFormat.SelectedItem);
            refreshUserFormat();
        }
    }

    /// <summary>
    /// One export choice: the text shown in the combo, the export file name passed to
    /// convertBankLog, and the id string passed with it.
    /// </summary>
    public class ComboBoxItem
    {
        public string strViewText = "";
        public string strExportFileName = "";
        public string strUniqIdText = "";

        public ComboBoxItem(string view, string file, string id)
        {
            strViewText = view;
            strExportFileName = file;
            strUniqIdText = id;
        }

        public const string YAYOI_07 = "yayoi07";
        public const string YAYOI_12 = "yayoi12";
        public const string MIROKU_12 = "miroku12";

        private static ComboBoxItem Yayoi07()
        {
            return new ComboBoxItem("やよいの青色申告", "yayoi.txt", YAYOI_07);
        }
        private static ComboBoxItem Yayoi12()
        {
            return new ComboBoxItem("やよいの青色申告12", "yayoi.txt", YAYOI_12);
        }

        private static ComboBoxItem Miroku12()
        {
            return new ComboBoxItem("ミロクのかんたん！会計/青色申告", "miroku.ujt" , MIROKU_12);
        }

        /// <summary>
        /// Cached array shared by every caller; it is built on the first getArrayForCombobox call,
        /// and that same array is returned afterwards.
        /// </summary>
        static ComboBoxItem[] instance;
        /// <summary>
        /// string.CompareTo uses the current culture's comparison; a null id compares as greater,
        /// so the result is false.
        /// </summary>
        public bool isMatch( string id)
        {
            if (this.strUniqIdText.CompareTo(id) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The combo gets exactly the two items added below, in that order.
        /// </summary>
        public static ComboBoxItem[] getArrayForCombobox( )
        {
            if ( instance != null )
            {
                return instance;
            }

            List<ComboBoxItem> list = new List<ComboBoxItem>();

            list.Add(Yayoi07());
            list.Add(Miroku12());

            instance = list.ToArray();
            return instance;
        }

        /// <summary>
        /// The combo calls this to show each item, so the view text is what the user sees.
        /// </summary>
        public override string ToString()
        {
            return strViewText;
        }
    }

    /// <summary>
    /// Base for parsers that turn one CSV line into a Model, or into null when the line cannot be
    /// used.
    /// </summary>
    abstract class Loader
    {
        /// <summary>
        /// One above int.MinValue; it marks an amount that is absent or unreadable. Because it is
        /// negative, the setPrice reset below keeps it, and ConfigXlsRow compares amounts against
        /// it.
        /// </summary>
        public const int UNDEF = -2147483647;
        /// <summary>
        /// sr is the reader the line came from, so an override can consume further lines from it.
        /// </summary>
        abstract public Model parse(StreamReader sr, string line);

        /// <summary>
        /// Only a unique name comparing equal to "PayPal" under the current culture selects
        /// PayPalLoader; every other config gets GenericLoader.
        /// </summary>
        public static Loader getInstance(BankParserConfig config)
        {
            if (config.strUniqeName.CompareTo("PayPal") == 0)
            {
                return new PayPalLoader(config);
            }
            return new GenericLoader(config);
        }


        /// <summary>
        /// Joins the cells at the listed indices in list order, without a leading separator. An
        /// index past the end is logged and skipped without adding a separator: cells {"a","b","c"}
        /// with list {0,9,2} and "/" give "a/c". An empty list gives "".
        /// </summary>
        protected string join( string[] ary , List<int> list, string separator)
        {
            string res = "";
            bool sep = false;
            foreach (int pos in list)
            {
                if ( ary.Length <= pos )
                {
                    Log.d("配列の最大値を超えました:(" + ary.Length + "," + pos + ")");                    
                }
                else
                {
                    if (sep)
                    {
                        res += separator;
                    }
                    res += ary[pos];
                    sep = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Any parse failure, such as empty text, "1,200" or an index past the end, returns UNDEF
        /// instead of throwing.
        /// </summary>
        protected int getInt(string[] ary, int index)
        {
            int val = 0;
            try
            {
                val = int.Parse(ary[index]);
            }
            catch ( Exception )
            {
                return UNDEF;
            }
            return val;
        }

        public class GenericLoader : Loader
        {
            protected Regex datePattern;
            protected BankParserConfig config;
            public GenericLoader(BankParserConfig config)
            {
                this.config = config;
                // Built once per loader from the config pattern; an invalid pattern throws here,
                // when the loader is created.
                datePattern = new Regex(config.strYMDPattern);
            }

            public override Model parse(System.IO.StreamReader sr, string line)
            {
                string[] cells = CsvParser.parse(line);

                // The date columns are joined with "/" before matching, so strYMDPattern must
                // match that joined form.
                string date = join(cells, config.listDateCollIndex , "/");
                Match m = datePattern.Match(date);
                if( m.Success == false )
                {
                    Log.d("日付正規表現に合致しませんでした:" + date + "//" + line);
                    return null;
                }
                int y = 0, mo = 0, d = 0;
                try
                {
                    // The config's group indices are zero-based over the capture groups, hence +1,
                    // since group 0 is the whole match. Offsets are added after parsing: a
                    // captured month "7" with iMonthOffset 1 becomes 8. A group that did not take
                    // part gives "", which fails int.Parse and makes the line return null.
                    y = int.Parse(m.Groups[config.iYearIndex+1].Value);
                    y += config.iYearOffset;
                    mo = int.Parse(m.Groups[config.iMonthIndex + 1].Value);
                    mo += config.iMonthOffset;
                    d = int.Parse(m.Groups[config.iDayIndex + 1].Value);
                    d += config.iDayOffset;
                }
                catch (Exception ex)
                {
                    Log.d("日付正規表現のint変換で例外:" + line + ex.ToString());
                    return null;
                }

                // Formats as a four-digit year, two-digit month and two-digit day, so single-digit
                // parts gain leading zeros.
                string hiduke = y.ToString("D4") + mo.ToString("D2") + d.ToString("D2");

                Model model = new Model();

                model.setTorihiki_hiduke(hiduke);

                setPrice(cells, ref model);

                // Several description or note columns are joined with single spaces into one
                // field.
                model.setTekiyou(join(cells, config.listAppendixCollIndex, " "));
                model.setShiwake_memo(join(cells, config.listNoteCollIndex, " "));
                return model;
            }

            /// <summary>
            /// Reads the debit and credit amounts from the config's column indices into the
            /// karikata and kashikata amounts. For example, a cell "-500" with factor -1 gives 500,
            /// while the same cell with factor 1 gives UNDEF.
            /// </summary>
            protected void setPrice(string[] ary, ref Model model)
            {
                int val;
                // An amount that getInt cannot read stays UNDEF whatever the factor; a negative
                // product is reset to UNDEF, so a factor of -1 lets a column holding negatives
                // produce positive amounts.
                val = getInt(ary, config.iDebitCollIndex);
                if (val != UNDEF) val *= config.iDebitCollFactor;
                if ( val < 0 )
                {
                    val = UNDEF;
                }
                model.setKarikata_kingaku(val);

                val = getInt(ary, config.iCreditCollIndex);
                if (val != UNDEF) val *= config.iCreditCollFactor;
                if (val < 0)
                {
                    val = UNDEF;
                }
                model.setKashikata_kingaku(val);
            }
        }

        /// <summary>
        /// For a line whose currency column is not JPY, keeps the date and text from that line but
        /// takes the amounts from a following JPY conversion line.
        /// </summary>
        public class PayPalLoader : GenericLoader
        {
            /// <summary>
            /// These defaults apply when a key is missing; each lookup has its own try, so one
            /// missing key does not discard the other settings.
            /// </summary>
            int jpyTypeIndex = 6;
            int jpyOpIndex = 4;
            string jpyOpKey = "通貨換算";

            public PayPalLoader(BankParserConfig config)
                : base(config)
            {
                try
                {
                    jpyTypeIndex = config.intDictionaly["TsuukaTypeCollIndex"];
                }
                catch (Exception )
                {
                }
                try
                {
                    jpyOpIndex = config.intDictionaly["TsuukaOpCollIndex"];
                }
                catch (Exception )
                {
                }
                try
                {
                    jpyOpKey = config.strDictionaly["TsuukaOpKey"];
                }
                catch (Exception )
                {
                }
            }

            public override Model parse(StreamReader sr, string line)
            {
                // The base parse runs first, so a line whose date does not match is rejected
                // before any extra line is read.
                Model model = base.parse(sr, line);
                if (model == null)
                {
                    return null;
                }
                string[] toriAry = CsvParser.parse(line);
                if (toriAry[jpyTypeIndex].CompareTo("JPY") == 0)
                {
                    return model;
                }

                // Reads at most two more lines. Lines read here are consumed from sr even when
                // they don't match, so the caller's next read starts after them.
                for (int i = 0; i < 2; i++)
                {
                    string strLine = sr.ReadLine();
                    if (strLine == null)
                    {
                        Log.d("通過変換中にEOFに達しました。" + line);
                        return null;
                    }
                    string[] ary = CsvParser.parse(strLine);
                    // Both tests must hold: the operation column equals jpyOpKey and the currency
                    // column is JPY.
                    if (ary[jpyOpIndex].CompareTo(jpyOpKey) == 0 && ary[jpyTypeIndex].CompareTo("JPY") == 0)
                    {
                        // The amounts from the conversion line replace the ones taken from the
                        // original line, using the same config indices and factors.
                        setPrice(ary, ref model);
                        return model;
                    }
                }
                Log.d("外貨建て通貨変換に失敗しました。" + line);
                return null;
            }
        }
    }
}
