/*
 * Opens an .xls workbook through NPOI, or starts an empty in-memory one when the path does not
 * exist. It then reads bank-parser settings from the BankParserConfig sheet into
 * listBankParserConfig. Each entry is filled by BankParserConfig.parse, which advances a shared
 * row index until it signals the end. The file stream stays open after construction; close
 * releases it and drops the workbook, sheet, row and cell references that subclasses reach through
 * the protected fields.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace NetbankSorter.Xls
{
    class SystemXls
    {
        protected FileStream file;
        protected HSSFWorkbook book;
        protected HSSFSheet sheet;

        protected HSSFRow row;
        protected HSSFCell cell;
        public List<BankParserConfig> listBankParserConfig = new List<BankParserConfig>();

        public SystemXls(String path)
        {
            FileInfo fi = new FileInfo(path);
            if (fi.Exists == true)
            {
                // The stream is left open after the workbook is built; only close releases it.
                this.file = new FileStream(path, FileMode.Open);
                try
                {
                    this.book = new HSSFWorkbook(file);
                }
                catch
                {
                    // On a workbook parse failure the stream is closed before rethrowing, because
                    // the constructor never completes and close could not be called on the object.
                    this.file.Close();
                    throw;
                }
            }
            else
            {
                // A null file marks the in-memory workbook, so close returns at once and leaves
                // book set.
                this.file = null;
                this.book = new HSSFWorkbook();
                Log.d("Xlsファイルが無いためデフォルトコンストラクタを実行");
            }
            this.loadBankParserConfig();
        }

        public void d(String line)
        {
            Log.u(line);
        }

        protected void loadBankParserConfig()
        {
            // Xlsを読み込んでいない
            if (this.book == null)
            {
                // 終了
                return;
            }
            // BankParserConfigが保存されていない
            this.sheet = (HSSFSheet)book.GetSheet("BankParserConfig");
            if (this.sheet == null)
            {
                // 終了
                return;
            }
            // Clearing first keeps a repeated load from appending duplicates of the same entries.
            this.listBankParserConfig.Clear();
            int rowIndex = 0;
            while (true)
            {
                BankParserConfig obj = new BankParserConfig();
                // parse returns the row to continue from. This loop ends only when it returns
                // UNDEF.
                rowIndex = obj.parse(this.sheet, rowIndex);
                if (rowIndex == BankParserConfig.UNDEF)
                {
                    // 終了
                    return;
                }
                this.listBankParserConfig.Add(obj);
                Log.d(obj.ToString());
            }
        }

        public virtual void close()
        {
            if (this.file == null)
            {
                return;
            }
            this.file.Close();
            this.file = null;
            this.book = null;
            this.sheet = null;
            this.row = null;
            this.cell = null;
        }
    }
}
