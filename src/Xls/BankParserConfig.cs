/*
 * Holds one bank's import settings and stores them as key/value rows in an XLS sheet through NPOI.
 * writeXlsRow writes one row for each field that is set, with the key in the first cell and the
 * value, or the list values, in the cells after it. parse reads the settings back: it looks within
 * a window of rows for a BEGIN row, then reads every string-keyed row until COMIT. Known keys fill
 * the typed fields, and any other key goes into intDictionaly or strDictionaly. The row and cell
 * fields are scratch state shared by the helpers, which read from whatever row was last loaded.
 */
using System;
using System.Collections.Generic;

namespace NetbankSorter.Xls
{
    class BankParserConfig
    {
        /// <summary>
        /// Marks an unset int and equals int.MinValue + 1. Fields holding it are not written, and
        /// getCellInt returns it for a missing or non-numeric cell, so a stored value equal to it
        /// reads back as unset.
        /// </summary>
        public const int UNDEF = -2147483647;
        /// <summary>
        /// Limits both the number of rows parse scans from its start row and the last cell index
        /// loadList reads.
        /// </summary>
        private const int LIMIT = 100;
        /// <summary>
        /// States of the parse scan: first looking for BEGIN, then reading keys until COMIT.
        /// </summary>
        private const int WAIT_BEGIN = 0;
        private const int WAIT_END = 1;

        /// <summary>
        /// Set while parsing and writing; getCellString and getCellInt read from this row, so they
        /// give meaningful results only after parse has loaded it.
        /// </summary>
        private NPOI.HSSF.UserModel.HSSFRow row;
        private NPOI.HSSF.UserModel.HSSFCell cell;
        
        /// <summary>
        /// Empty strings, empty lists and UNDEF mean not set, and writeXlsRow leaves such fields
        /// out.
        /// </summary>
        public string strUniqeName = "";
        public int iAppBuildNo = UNDEF;
        public string strHeaderString = "";
        public List<int> listDateCollIndex = new List<int>();
        public int iDebitCollIndex = UNDEF;
        public int iDebitCollFactor = UNDEF;
        public int iCreditCollIndex = UNDEF;
        public int iCreditCollFactor = UNDEF;
        public List<int> listAppendixCollIndex = new List<int>();
        public List<int> listNoteCollIndex = new List<int>();
        public string strYMDPattern = "";
        public int iYearIndex = UNDEF;
        public int iYearOffset = UNDEF;
        public int iMonthIndex = UNDEF;
        public int iMonthOffset = UNDEF;
        public int iDayIndex = UNDEF;
        public int iDayOffset = UNDEF;

        // NPOI による読み込みで暫定格納する為の辞書
        public Dictionary<string, int> intDictionaly = new Dictionary<string,int>();
        /// <summary>
        /// Holds keys that parse does not recognise: a numeric second cell goes to the int
        /// dictionary, otherwise non-empty text goes here. A repeated key keeps its last value.
        /// </summary>
        public Dictionary<string, string> strDictionaly = new Dictionary<string, string>();

        public BankParserConfig() { }

        /// <summary>
        /// Writes from row rowCnt onward and leaves rowCnt at the next free row. It writes no BEGIN
        /// or COMIT row, and parse needs both around these keys.
        /// </summary>
        public void writeXlsRow(ref NPOI.HSSF.UserModel.HSSFSheet sheet, ref int rowCnt)
        {
            _writeRow("UniqeName", this.strUniqeName, ref sheet, ref rowCnt);
            _writeRow("AppBuildNo", this.iAppBuildNo, ref sheet, ref rowCnt);
            _writeRow("HeaderString", this.strHeaderString, ref sheet, ref rowCnt);
            _writeRow("DateCollIndex", this.listDateCollIndex, ref sheet, ref rowCnt);
            _writeRow("DebitCollIndex", this.iDebitCollIndex, ref sheet, ref rowCnt);
            _writeRow("DebitCollFactor", this.iDebitCollFactor, ref sheet, ref rowCnt);
            _writeRow("CreditCollIndex", this.iCreditCollIndex, ref sheet, ref rowCnt);
            _writeRow("CreditCollFactor", this.iCreditCollFactor, ref sheet, ref rowCnt);
            _writeRow("AppendixCollIndex", this.listAppendixCollIndex, ref sheet, ref rowCnt);
            _writeRow("NoteCollIndex", this.listNoteCollIndex, ref sheet, ref rowCnt);
            _writeRow("YMDPattern", this.strYMDPattern, ref sheet, ref rowCnt);
            _writeRow("YearIndex", this.iYearIndex, ref sheet, ref rowCnt);
            _writeRow("YearOffset", this.iYearOffset, ref sheet, ref rowCnt);
            _writeRow("MonthIndex", this.iMonthIndex, ref sheet, ref rowCnt);
            _writeRow("MonthOffset", this.iMonthOffset, ref sheet, ref rowCnt);
            _writeRow("DayIndex", this.iDayIndex, ref sheet, ref rowCnt);
            _writeRow("DayOffset", this.iDayOffset, ref sheet, ref rowCnt);
        }

        private void _writeRow(string key, string value, ref NPOI.HSSF.UserModel.HSSFSheet sheet, ref int rowCnt)
        {
            // A null or empty string writes nothing and does not advance rowCnt, so the rows that
            // are written stay contiguous.
            if (value == null) { return; }
            if (value.Length == 0) { return; }

            row = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(rowCnt++);
            int cntCell = 0;
            cell = (NPOI.HSSF.UserModel.HSSFCell)row.CreateCell(cntCell++);
            cell.SetCellValue(key);
            cell = (NPOI.HSSF.UserModel.HSSFCell)row.CreateCell(cntCell++);
            cell.SetCellValue(value);
        }
        private void _writeRow(string key, int value, ref NPOI.HSSF.UserModel.HSSFSheet sheet, ref int rowCnt)
        {
            if (value == UNDEF) { return; }
            row = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(rowCnt++);
            int cntCell = 0;
            cell = (NPOI.HSSF.UserModel.HSSFCell)row.CreateCell(cntCell++);
            cell.SetCellValue(key);
            cell = (NPOI.HSSF.UserModel.HSSFCell)row.CreateCell(cntCell++);
            cell.SetCellValue(value);
        }
        /// <summary>
        /// Key in cell 0 and values from cell 1 on, so the list {0, 3} gives DateCollIndex, 0, 3,
        /// which loadList reads back.
        /// </summary>
        private void _writeRow(string key, List<int> values, ref NPOI.HSSF.UserModel.HSSFSheet sheet, ref int rowCnt)
        {
            if (values == null) { return; }
            if (values.Count == 0) { return; }

            row = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(rowCnt++);
            int cntCell = 0;
            cell = (NPOI.HSSF.UserModel.HSSFCell)row.CreateCell(cntCell++);
            cell.SetCellValue(key);
            foreach (int i in values)
            {
                cell = (NPOI.HSSF.UserModel.HSSFCell)row.CreateCell(cntCell++);
                cell.SetCellValue(i);
            }
        }

        /// <summary>
        /// Returns the index of the COMIT row, or UNDEF when BEGIN and COMIT are not both found in
        /// the LIMIT rows starting at rowIndex; for example, rowIndex 5 scans rows 5 to 104. Fields
        /// whose keys do not appear keep their earlier values.
        /// </summary>
        public int parse(NPOI.HSSF.UserModel.HSSFSheet sheet, int rowIndex)
        {
            int i = 0;
            int state = WAIT_BEGIN;
            for(i = rowIndex; i < (rowIndex + LIMIT); i++)
            {
                this.row = (NPOI.HSSF.UserModel.HSSFRow)sheet.GetRow(i);
                // Missing rows, missing first cells, non-string keys and empty keys are skipped in
                // either state.
                if (this.row == null) { continue; }
                this.cell = (NPOI.HSSF.UserModel.HSSFCell)this.row.GetCell(0);
                if (this.cell == null) { continue; }
                if(this.cell.CellType != NPOI.SS.UserModel.CellType.String) { continue; }
                string def = this.cell.StringCellValue;
                if (def.Length == 0) { continue; }

                switch (state)
                {
                    case WAIT_BEGIN:
                        // Rows before BEGIN are ignored, whatever they hold.
                        if (def.CompareTo("BEGIN") == 0)
                        {
                            state = WAIT_END;
                        }
                        break;
                    case WAIT_END:
                        if (def.CompareTo("COMIT") == 0)
                        {
                            // Returning the COMIT row lets another parse start just after it.
                            return i;
                        }
                        // Any key other than COMIT is handled here, including a second BEGIN.
                        _parse(def);
                        break;
                }
            }
            return UNDEF;
        }

        /// <summary>
        /// Tries the named string keys, then the named int keys, then the named list keys; only an
        /// unknown key reaches the dictionaries.
        /// </summary>
        private void _parse(string def)
        {
            if(_parseStr(def)){ return; }                    
            if(_parseNumeric(def)){ return; }
            if(_parseNumericList(def)){ return; }

            // A numeric value is checked first, so an unknown key with a numeric cell never lands
            // in strDictionaly.
            int i = getCellInt(1);
            if (i != UNDEF)
            {
                this.intDictionaly[def] = i;
                return;
            }

            string str = getCellString(1);
            if (str.Length > 0)
            {
                this.strDictionaly[def] = str;
            }
        }

        /// <summary>
        /// Reads cell 1 as text, and a missing cell stores an empty string.
        /// </summary>
        private bool _parseStr(string def){
            if (def.CompareTo("UniqeName") == 0)
            {
                this.strUniqeName = getCellString(1);
                return true;
            }
            if (def.CompareTo("HeaderString") == 0)
            {
                this.strHeaderString = getCellString(1);
                return true;
            }
            if (def.CompareTo("YMDPattern") == 0)
            {
                this.strYMDPattern = getCellString(1);
                return true;
            }
            return false;
        }
        private string getCellString(int cellIndex)
        {
            if (this.row == null) { return ""; }
            this.cell = (NPOI.HSSF.UserModel.HSSFCell)this.row.GetCell(cellIndex);
            if (this.cell == null) { return ""; }
            // ToString works for any cell type, so a numeric cell gives its number as text.
            return this.cell.ToString();
        }
        private bool _parseNumeric(string def)
        {
            // A missing or non-numeric value cell sets the matching field back to UNDEF.
            if (def.CompareTo("AppBuildNo") == 0)
            {
                this.iAppBuildNo = getCellInt(1);
                return true;
            }
            if (def.CompareTo("DebitCollIndex") == 0)
            {
                this.iDebitCollIndex = getCellInt(1);
                return true;
            }
            if (def.CompareTo("DebitCollFactor") == 0)
            {
                this.iDebitCollFactor= getCellInt(1);
                return true;
            }
            if (def.CompareTo("CreditCollIndex") == 0)
            {
                this.iCreditCollIndex = getCellInt(1);
                return true;
            }
            if (def.CompareTo("CreditCollFactor") == 0)
            {
                this.iCreditCollFactor = getCellInt(1);
                return true;
            }

            if (def.CompareTo("YearIndex") == 0)
            {
                this.iYearIndex = getCellInt(1);
                return true;
            }
            if (def.CompareTo("YearOffset") == 0)
            {
                this.iYearOffset = getCellInt(1);
                return true;
            }
            if (def.CompareTo("MonthIndex") == 0)
            {
                this.iMonthIndex = getCellInt(1);
                return true;
            }
            if (def.CompareTo("MonthOffset") == 0)
            {
                this.iMonthOffset = getCellInt(1);
                return true;
            }
            if (def.CompareTo("DayIndex") == 0)
            {
                this.iDayIndex = getCellInt(1);
                return true;
            }
            if (def.CompareTo("DayOffset") == 0)
            {
                this.iDayOffset = getCellInt(1);
                return true;
            }
            return false;
        }
        private int getCellInt(int cellIndex)
        {
            if (this.row == null) { return UNDEF; }
            this.cell = (NPOI.HSSF.UserModel.HSSFCell)this.row.GetCell(cellIndex);
            if (this.cell == null) { return UNDEF; }
            // Text and formula cells return UNDEF, even when they show a number.
            if (this.cell.CellType != NPOI.SS.UserModel.CellType.Numeric) { return UNDEF; }
            // The cast drops any fraction, so 2.7 becomes 2.
            return (int)this.cell.NumericCellValue;
        }
        private bool _parseNumericList(string def)
        {
            if (def.CompareTo("DateCollIndex") == 0)
            {
                this.loadList(this.listDateCollIndex, 1);
                return true;
            }
            if (def.CompareTo("AppendixCollIndex") == 0)
            {
                this.loadList(this.listAppendixCollIndex, 1);
                return true;
            }
            if (def.CompareTo("NoteCollIndex") == 0)
            {
                this.loadList(this.listNoteCollIndex, 1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the list, then reads from cellIndex until the first missing or non-numeric cell:
        /// cells holding 0, 3, empty, 5 give {0, 3}.
        /// </summary>
        private void loadList(List<int> list, int cellIndex)
        {
            list.Clear();
            for(int i = cellIndex; i < LIMIT; i++){
                int value = getCellInt(i);
                if (value == UNDEF) { return; }
                list.Add(value); 
            }
        }

        /// <summary>
        /// Debug text of the typed fields. iAppBuildNo and both dictionaries are left out, and the
        /// result ends with ", ".
        /// </summary>
        public override string ToString()
        {
            string ret = "";
            ret += "strUniqeName:" + this.strUniqeName + ", ";
            ret += "strHeaderString:" + this.strHeaderString + ", ";
            ret += listToString("listDateCollIndex", this.listDateCollIndex) + ", ";
            ret += "iDebitCollIndex:" + this.iDebitCollIndex + ", ";
            ret += "iDebitCollFactor:" + this.iDebitCollFactor + ", ";
            ret += "iCreditCollIndex:" + this.iCreditCollIndex + ", ";
            ret += "iCreditCollFactor:" + this.iCreditCollFactor + ", ";
            ret += listToString("listAppendixCollIndex", this.listAppendixCollIndex) + ", ";
            ret += listToString("listNoteCollIndex", this.listNoteCollIndex) + ", ";
            ret += "strYMDPattern:" + this.strYMDPattern + ", ";
            ret += "iYearIndex:" + this.iYearIndex + ", ";
            ret += "iYearOffset:" + this.iYearOffset + ", ";
            ret += "iMonthIndex:" + this.iMonthIndex + ", ";
            ret += "iMonthOffset:" + this.iMonthOffset + ", ";
            ret += "iDayIndex:" + this.iDayIndex + ", ";
            ret += "iDayOffset:" + this.iDayOffset + ", ";

            return ret;
        }

        /// <summary>
        /// Formats as title:{a, b}, so title x with {1, 2} gives x:{1, 2} and an empty list gives
        /// x:{}.
        /// </summary>
        private string listToString(string title, List<int> list)
        {
            string ret = title + ":{";
            for(int i = 0; i < list.Count; i++)
            {
                if (i > 0) { ret += ", "; }
                ret += "" + list[i];
            }
            ret += "}";
            return ret;
        }

    }
}
