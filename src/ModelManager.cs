/*
 * Holds the loaded workbooks and converts bank CSV exports. The first line of a CSV is matched
 * against the user parser definitions first and then the system ones, and the chosen definition
 * selects a Loader that turns the following lines into Model records. Records that match a rule on
 * the sorting sheet for that bank are written to a Shift_JIS output file. The rest are collected
 * and saved to a workbook. loadSystemXls and loadUserXls are expected to run before checkBankFile
 * or convertBankLog, because both methods read userXls and systemXls; loadConfigXls is optional.
 */
namespace NetbankSorter {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Forms;
    using System.IO;

    class ModelManager {
        /// <summary>
        /// Status codes returned by checkBankFile; on any code other than STAT_OK, getLastErrorMsg
        /// holds the reason.
        /// </summary>
        public const int STAT_OK = 0;
        public const int STAT_FILE_NOT_FOUND= 404;
        public const int STAT_DEFINE_NOT_FOUND=405;
        public const int STAT_EXCEPTION=500;
        //--
        public NetbankSorter.Xls.SystemXls systemXls=null;
        public NetbankSorter.Xls.UserXls userXls=null;
        //振り分け設定保持リスト
        private List<NetbankSorter.Xls.ConfigXls> listConfigXls = new List<NetbankSorter.Xls.ConfigXls>();
        /// <summary>
        /// Folder of the sorting workbook, with a trailing backslash; it stays empty until
        /// loadConfigXls gets a non-empty path.
        /// </summary>
        private string basedir = "";
        private string configPath = "";
        /// <summary>
        /// Neither message is cleared between calls, so errmsg can still hold an earlier failure
        /// after a later success.
        /// </summary>
        private string errmsg = "";
        private string okmsg = "";

        public void loadUserXls(String path)
        {
            // A repeated load closes the previous workbook before replacing it.
            if (userXls != null) { Log.d("loadUserXlsの重複呼び出し"); userXls.close(); userXls = null; }
            Log.d("userXls#new");
            userXls = new NetbankSorter.Xls.UserXls(path);
            Log.d("loadXls#done");
        }

        public void loadSystemXls(String path)
        {
            if (systemXls != null) { Log.d("loadSystemXlsの重複呼び出し"); systemXls.close(); systemXls = null; }
            Log.d("systemXls#new");
            systemXls = new NetbankSorter.Xls.SystemXls(path);
            Log.d("systemXls#new done");
        }
        //振り分け設定ロード
        public void loadConfigXls(String path)
        {
            // A null or empty path keeps the previous rules, configPath and basedir.
            if (path == null || path.Length == 0) return;
            configPath = path;
            listConfigXls.Clear();
            NetbankSorter.Xls.ConfigXls.load(ref listConfigXls, path);
            // For example "C:\data\rules.xls" gives "C:\data\".
            basedir = new System.IO.FileInfo(path).Directory.FullName + "\\";
        }

        /// <summary>
        /// Fields are set to null after closing, so later calls skip workbooks that are already
        /// closed; the sorting rules are left loaded.
        /// </summary>
        public void close()
        {
            if (systemXls != null)
            {
                Log.d("systemXls#close");
                systemXls.close();
                Log.d("systemXls#close done");
                systemXls = null;
            }

            if (userXls != null)
            {
                userXls.close();
                userXls = null;
            }
        }

        public string getLastErrorMsg() { return errmsg; }
        public string getLastOkMsg() { return okmsg; }

        public int checkBankFile(String path)
        {
            FileInfo fileinfo = new FileInfo(path);
            if (!fileinfo.Exists)
            {
                errmsg = "指定されたファイルが見つかりません";
                return STAT_FILE_NOT_FOUND;
            }

            // Only the header line is read, using the encoding detected from the whole file.
            StreamReader fr = new StreamReader(path, CharasetDetector.GetCode(path));
            String line = fr.ReadLine();
            fr.Close(); fr = null;
            NetbankSorter.Xls.BankParserConfig parserConfig = null;
            //ユーザ定義
            parserConfig = _checkBank(line, parserConfig, userXls.listBankParserConfig);

            //標準定義
            if (parserConfig == null)
            {
                parserConfig = _checkBank(line, parserConfig, systemXls.listBankParserConfig);
            }

            if (parserConfig == null)
            {
                //見つからない
                errmsg = " 未定義のCSVファイル形式です";
                return STAT_DEFINE_NOT_FOUND;
            }
            okmsg = parserConfig.strUniqeName;
            return STAT_OK;
        }

        /// <summary>
        /// Returns the first entry whose strHeaderString equals the header by String.CompareTo, so
        /// an extra space or reordered column gives no match. With no match it returns the
        /// parserConfig passed in, which callers pass as null. A null header from an empty file
        /// compares unequal to any non-null string.
        /// </summary>
        private static NetbankSorter.Xls.BankParserConfig _checkBank(String header, NetbankSorter.Xls.BankParserConfig parserConfig, List<NetbankSorter.Xls.BankParserConfig> list)
        {
            foreach (NetbankSorter.Xls.BankParserConfig parserConfigsub in list)
            {
                if (parserConfigsub.strHeaderString.CompareTo(header) == 0)
                {
                    parserConfig = parserConfigsub;
                    break;
                }
            }

            return parserConfig;
        }
        /// <summary>
        /// Returns false with errmsg set when no parser or Loader fits. It returns true otherwise,
        /// even if no record was written. typeId selects the export format through the Model
        /// getExport methods.
        /// </summary>
        public bool convertBankLog(String path, String outfile, bool isAppend, String typeId)
        {
            if (systemXls == null)
            {
                errmsg = "SystemXlsがロードされていません";
                Log.d(errmsg);
                return false;
            }

            // Without a loaded sorting workbook, output goes to the folder of each input CSV.
            string outdir = basedir;
            if (outdir.Length == 0)
            {
                outdir = new System.IO.FileInfo(path).Directory.FullName + "\\";
            }
            //読み込みこむ
            String name = new System.IO.FileInfo(path).Name;
            StreamReader fr = new StreamReader(path, CharasetDetector.GetCode(path));
            String line = fr.ReadLine();//ヘッダ
            NetbankSorter.Xls.BankParserConfig parserConfig = null;
            //ユーザ定義
            parserConfig = _checkBank(line, parserConfig, userXls.listBankParserConfig);

            //システム定義
            if (parserConfig == null)
            {
                parserConfig = _checkBank(line, parserConfig, systemXls.listBankParserConfig);
            }

            if (parserConfig == null)
            {
                errmsg = "未対応のCSV形式です。 [" + name + "]";
                Log.d(errmsg);
                if (fr != null) fr.Close();
                return false;
            }
            Log.d("parserConfig:" + parserConfig.strUniqeName);
            // A null result means no Loader exists for this definition.
            Loader baseloader = Loader.getInstance(parserConfig);
            if (baseloader == null)
            {
                errmsg = "該当するLoaderの読込に失敗しました。:" + parserConfig.strUniqeName;
                Log.d(errmsg);
                if (fr != null) fr.Close();
                return false;
            }

            // The sorting sheet is found by its bank name, which must equal strUniqeName; when
            // none is found, every record counts as unmatched.
            NetbankSorter.Xls.ConfigXls bkconfig = NetbankSorter.Xls.ConfigXls.getBkConfigByName(listConfigXls, parserConfig.strUniqeName);

            if (bkconfig == null)
            {
                Log.d("Sorterの定義情報取得に失敗しました:" + parserConfig.strUniqeName);
            }

            //行パースOK
            System.IO.StreamWriter fw = null;

            SortMatchManager sortMatchManager = new SortMatchManager();

            int totalConvert = 0;
            line = fr.ReadLine();
            int lineindex = 2;
            string exportEnd = "";

            while (line != null)
            {
                // parse also receives the reader, so a record may use further lines. A null result
                // skips the line.
                Model model = baseloader.parse(fr, line);
                if (model == null)
                {
                    line = fr.ReadLine();
                    lineindex++;
                    continue;
                }
                // contains records the index of the first matching rule, and the next two calls
                // read that index, so they must follow a positive contains.
                if (bkconfig != null && bkconfig.contains(model.getTekiyou(), model) > 0)
                {
                    NetbankSorter.Xls.ConfigXlsRow bkconfigRow = bkconfig.getLastMatchBkConfigRow();
                    sortMatchManager.setMatch(bkconfig.getLastMatchRowIndex());
                    bkconfigRow.putInfo(model);

                    
                    // The output file is opened on the first match only, so when nothing matches
                    // an existing file is neither created nor truncated. The begin and end lines
                    // come from the first matched record.
                    if (fw == null)
                    {
                        //初回
                        fw = new System.IO.StreamWriter(outdir + outfile, isAppend, System.Text.Encoding.GetEncoding("Shift_JIS"));
                        string exportBegin = model.getExportBegin(typeId);
                        exportEnd  =model.getExportEnd(typeId);
                        if (exportBegin.Length > 0)
                        {
                            fw.WriteLine(exportBegin);
                        }
                    }

                    fw.WriteLine(model.getExportCsvLine(typeId));
                    totalConvert++;

                    // A double-line rule writes a second line after putInfo2 changes the record;
                    // totalConvert counts that record once.
                    if (bkconfigRow.isDoubleLine())
                    {
                        bkconfigRow.putInfo2(model);
                        fw.WriteLine(model.getExportCsvLine(typeId));
                    }
                }
                else
                {
                    sortMatchManager.setNoMatch(model);
                }
                line = fr.ReadLine();
                lineindex++;
            }

            if (fw != null)
            {
                if (exportEnd.Length > 0)
                {
                    fw.WriteLine(exportEnd);
                }
                fw.Close();
            }
            fr.Close();
            if (totalConvert > 0)
            {
                Log.u("" + totalConvert + "件のデータを変換しました。");
            }

            // The match results go back into the loaded sorting workbook. Without one, they go to
            // a default file, and only when some records were unmatched.
            string xlsPath = configPath;
            if (sortMatchManager.getNoMatchCount() > 0)
            {
                Log.u("振り分けルールに合致しないデータが" + sortMatchManager.getNoMatchCount() + "件ありました。");
                // Unmatched entries with no sorting workbook loaded are saved to a default file in
                // the output folder.
                if (xlsPath.Length == 0) xlsPath = outdir + "振り分け設定.xls";
            }

            //振り分けマッチをExcelに出力
            // With no sorting workbook and nothing unmatched there is nothing to suggest.
            if (xlsPath.Length == 0) return true;
            // When a sorting workbook is loaded, this runs even if every record matched.
            sortMatchManager.saveAsXls(xlsPath,parserConfig.strUniqeName);


            return true;
        }

    }
}
