/*
 * Keeps the user's own bank parser configurations in an Excel workbook and lets the user add or
 * remove one. Adding a configuration runs FormatCreator's dialogs, asks for a name not yet in use,
 * and appends the result to listBankParserConfig. Both adding and deleting then rewrite the
 * BankParserConfig sheet and save the whole workbook back to the path given to the constructor.
 */
namespace NetbankSorter.Xls {
    class UserXls : SystemXls {
        string userXlsPath = "";
        public UserXls(string path)
            : base(path){
            userXlsPath = path;
            // Configurations are loaded only when the base constructor left no file stream open.
            if(file == null ){
                loadBankParserConfig();

            }

        }

        public override void close() {
            if (file != null) {
                file.Close();
                file = null ;
            }
            base.close();
        }

        protected void writeBankParserConfig(){
            if(book == null ){
                return ;
            }
            // The sheet is dropped and rebuilt on each save, so it holds exactly the
            // configurations in the list.
            sheet = (NPOI.HSSF.UserModel.HSSFSheet )book.GetSheet("BankParserConfig");
            if( sheet != null ){
                book.RemoveSheetAt(book.GetSheetIndex(sheet ));
                sheet = null ;
            }
            sheet = (NPOI.HSSF.UserModel.HSSFSheet )book.CreateSheet("BankParserConfig");
            if(sheet == null ){
                Log.d("saveBankParserConfigのシート作成でNULL");
                return ;
            }
            int index = 0 ;
            int cellCnt = 0 ;
            foreach(BankParserConfig bpc in listBankParserConfig ){
                row = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(index );
                index ++ ;
                cellCnt =0 ;
                newCell(row, ref cellCnt ).SetCellValue("BEGIN");
                // writeXlsRow gets the row index by ref, so the COMIT row lands after whatever
                // rows it added. For example, two configs of three rows each fill rows 0 to 9,
                // with EOD at row 10.
                bpc .writeXlsRow( ref sheet,ref index );
                
                row = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(index );
                index ++ ;
                cellCnt =0 ;
                newCell(row, ref cellCnt ).SetCellValue("COMIT");
            }
            row = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(index );
            index ++ ;
            cellCnt =0 ;
            newCell(row, ref cellCnt ).SetCellValue("EOD");
        }
        static NPOI.HSSF.UserModel.HSSFCell newCell(NPOI.HSSF.UserModel.HSSFRow row, ref int cellCnt){
            NPOI.HSSF.UserModel.HSSFCell cell =  (NPOI.HSSF.UserModel.HSSFCell )row.CreateCell(cellCnt );
            cellCnt ++ ;
            return cell ;
        }

        /// <summary>
        /// Returns the new configuration's name, or an empty string if the file is missing or any
        /// dialog is cancelled.
        /// </summary>
        public string parseUnkownBankFile(string path) {
            FormatCreator fc = new FormatCreator();
            if(fc .create(path ) != FormatCreator.ST_OK ){
                return "";
            }
            
            FormBankName frmBankName = new FormBankName();
            while(true) {
                if(frmBankName .ShowDialog () == System.Windows.Forms .DialogResult .Cancel ){
                    frmBankName.Dispose();
                    return "";
                }
                bool isSameFound = false ;
                foreach(BankParserConfig bpc in listBankParserConfig ){
                    // A name must differ from every existing one, as judged by CompareTo; on a
                    // clash the name dialog is shown again.
                    if(bpc .strUniqeName .CompareTo(frmBankName.nameResult ) ==0){
                        isSameFound = true ;
                        break ;
                    }
                }
                if(isSameFound == false ){
                    break ;
                }else{
                    System.Windows.Forms .MessageBox.Show("既存の名称と重複しています");
                }
            }
            BankParserConfig config = fc.getConfig();
            config.strUniqeName = frmBankName.nameResult ;
            frmBankName.Dispose();
            listBankParserConfig.Add(config);



            // Without a loaded workbook or a path, the new configuration stays only in memory.
            if(book != null && userXlsPath.Length > 0 ){
                // The stream that loaded the workbook is still open on the same path.
                if(file != null ){ file.Close(); }
                // FileMode.Create truncates the file, so the whole workbook is written anew.
                file = new System.IO.FileStream (userXlsPath  , System.IO.FileMode.Create);
                writeBankParserConfig();
                book.Write (file );
                file.Close();
                file = null ;
            }
            return config.strUniqeName ;
        }

        public void deleteConfigByBankUniqeName(string bankUniqeName){
            BankParserConfig conf = null ;
            foreach(BankParserConfig c in listBankParserConfig ){
                if(c.strUniqeName.CompareTo(bankUniqeName )==0){
                    conf = c ;
                    break ;
                }

            }
            // An unknown name leaves conf null and the list unchanged, but the workbook is still
            // rewritten.
            listBankParserConfig.Remove(conf );
            
            if(book != null && userXlsPath.Length > 0 ){
                // The stream that loaded the workbook is still open on the same path.
                if(file != null ){ file.Close(); }
                file = new System.IO.FileStream (userXlsPath  , System.IO.FileMode.Create);
                writeBankParserConfig();
                book.Write (file );
                file.Close();
                file = null ;
            }

        }
    }
}    
