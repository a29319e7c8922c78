/*
 * Builds a parser configuration for an unknown bank's CSV export by asking the user about it
 * column by column. create reads the whole file, then hands the header and the parsed body to four
 * column-selector dialogs in turn: date, deposit, withdrawal and description. It copies each
 * dialog's chosen indices into a new BankParserConfig, which getConfig then returns. Any cancel
 * stops the sequence and leaves the config partly filled.
 */
using System.Collections.Generic;
using System.IO;

namespace NetbankSorter {
    class FormatCreator {
        public const int ST_OK = 0;
        public const int ST_FILE_NOT_FOUNT = 404;
        public const int ST_CANCEL = -1;
        /// <summary>
        /// Replaced by each create call that finds the file; null until then.
        /// </summary>
        NetbankSorter.Xls.BankParserConfig config;

        /// <summary>
        /// Reads the CSV, with its encoding detected, and runs the date, deposit, withdrawal and
        /// description dialogs in that order. Returns ST_OK on success, ST_FILE_NOT_FOUNT, or
        /// ST_CANCEL if any dialog is cancelled.
        /// </summary>
        public int create(string file) {
            Log.u("処理を開始します。");

            FileInfo fi = new FileInfo(file);
            if (fi.Exists == false) {
                Log.u("ファイルが見つかりません。" + fi .Name );
                return ST_FILE_NOT_FOUNT;
            }
            config  = new NetbankSorter.Xls.BankParserConfig();

            StreamReader sr = new StreamReader(file, CharasetDetector.GetCode(file));
            // The first line is taken as the header, and its raw text is also kept in the config.
            string headerLine = sr.ReadLine();
            string[] header = CsvParser.parse(headerLine);
            config.strHeaderString = headerLine;

            List<string[]> body = new List<string[]>();
            string line = sr.ReadLine();
            while (line != null) {
                // Each line becomes the first-row cells from CsvParser.parse, so a blank line adds
                // a null entry.
                body.Add(CsvParser.parse(line));
                line = sr.ReadLine();
            }
            sr.Close();

            FormColSelectorDateBuilder frmDateBuilder = new FormColSelectorDateBuilder(fi.Name, header , body );
            if(new FormColSelector(frmDateBuilder).ShowDialog () == System.Windows.Forms.DialogResult.Cancel ){
                Log.u("作成処理がキャンセルされました");
                return ST_CANCEL;
            }

            config .listDateCollIndex .AddRange( frmDateBuilder.listIndex.ToArray());
            // Year, month and day positions are fixed at 0, 1 and 2, with no month or day offset.
            // Only the year offset and the pattern string depend on which pattern the date dialog
            // matched.
            config.iYearIndex = 0;
            config.iYearOffset = frmDateBuilder.patternYearOffset
                [frmDateBuilder.hitPtnIndex ];
            config.iMonthIndex = 1;
            config.iMonthOffset = 0;
            config.iDayIndex = 2;
            config.iDayOffset = 0;
            config.strYMDPattern = frmDateBuilder.patterns[frmDateBuilder.hitPtnIndex];
            Log.u("日付の選択終了");


            FormColSelectorDebitBuilder frmDebit = new FormColSelectorDebitBuilder(fi.Name, header, body);
            if( new FormColSelector(frmDebit ).ShowDialog () == System.Windows.Forms .DialogResult .Cancel ){
                Log.u("作成処理がキャンセルされました");
                return ST_CANCEL;
            }
            // An empty or null selection means the deposit step was skipped, so the deposit fields
            // keep the values the new config started with.
            if(frmDebit.listIndex != null && frmDebit.listIndex .Count>0) {
                config.iDebitCollIndex = frmDebit.listIndex[0];
                config.iDebitCollFactor = 1;
                Log.u("入金欄の選択終了");
            } else {
                Log.u("スキップしました");
            }

            FormColSelectorCreditBuilder frmCredit = new FormColSelectorCreditBuilder(fi.Name , header , body);
            if(new FormColSelector(frmCredit ).ShowDialog () == System.Windows.Forms .DialogResult .Cancel ){
                Log.u("作成処理がキャンセルされました");
                return ST_CANCEL;
            }
            // Unlike the deposit step, this takes listIndex[0] unchecked; the withdrawal dialog
            // offers no Skip, so it returns at least one column.
            config.iCreditCollIndex  = frmCredit.listIndex[0];
            config.iCreditCollFactor = 1;
            Log.u("出金欄の選択終了");

            // When one signed column serves for both, a Yes answer sets the withdrawal factor to
            // -1, so negative amounts such as -1,000 count as withdrawals. No leaves the factor at
            // 1.
            if(config.iCreditCollIndex  == config.iDebitCollIndex ){
                if(System.Windows.Forms.MessageBox.Show(
                    "入出金に同じ欄が指定されています。\n-1,000等のマイナス値を出金として扱いますか？",
                    "入出金符号確認",
                    System.Windows.Forms.MessageBoxButtons .YesNo ) == System .Windows .Forms .DialogResult .Yes ){
                    config.iCreditCollFactor  = -1;
                    Log.u("入出金のマイナスを出金として扱います");
                }
                
            }




            FormColSelectorTekiyouBuilder frmTekiyou = new FormColSelectorTekiyouBuilder(fi.Name , header , body);
            if(new FormColSelector(frmTekiyou ).ShowDialog () == System.Windows.Forms .DialogResult .Cancel ){
                Log.u("作成処理がキャンセルされました");
                return ST_CANCEL;
            }
            // Several description columns may be chosen, and they are kept in the order the dialog
            // lists them.
            config .listAppendixCollIndex .AddRange(frmTekiyou.listIndex.ToArray());
            Log.u("適用欄の選択終了");
            return ST_OK;
        }

        public NetbankSorter.Xls.BankParserConfig getConfig(){
            return config;
        }
    }
}
