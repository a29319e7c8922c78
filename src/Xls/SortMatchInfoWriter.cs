/*
 * Writes the sorting workbook's sheet for one bank format and saves the whole workbook back to its
 * path. write opens the file if it exists; otherwise it creates a workbook with a sheet named
 * after the bank's unique name. It then builds fonts and styles inside that workbook and fills the
 * sheet. On an existing sheet, each rule row's column J receives how many times listMathedRow
 * holds that rule's index; a new sheet gets a title row and a header row instead. Both cases then
 * append one suggested rule row for each unmatched entry.
 */
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.HSSF.Util;
using NPOI.HPSF;
using static NetbankSorter.SortMatchManager;

namespace NetbankSorter.Xls
{
    class SortMatchInfoWriter
    {
        public const int MATCHED_RESULT_COLPOS = 9;

        private IFont fontSmallSmallBlack;
        private IFont fontSmallBlack;
        private IFont fontBlack;
        private IFont fontBigBlack;

        private ICellStyle styleTitle;
        private ICellStyle styleHeader;
        private ICellStyle styleN;
        private ICellStyle styleMax;
        private ICellStyle styleMin;
        private ICellStyle styleAve;
        private ICellStyle styleTekiyou;
        private ICellStyle stylePlainSmallString;
        private ICellStyle stylePlainSmallNumber;

        private string bookPath = "";

        private bool isAppendExistBook = false;
        private bool isNewSheet = false;

        /// <summary>
        /// Open only while prepareBook reads the book or write saves it; it is set to null after
        /// each close.
        /// </summary>
        private FileStream file;

        private int getOrigineRow()
        {
            return 0;
        }

        public void write(string path , List<NoMatchInfo> list, string bankUniqeName, List<int> listMathedRow )
        {
            bookPath = path;
            FileInfo datafile = new FileInfo(path);
            if (datafile.Exists)
            {
                isAppendExistBook = true;
            }

            HSSFWorkbook book;
            HSSFSheet sheet;

            // Must follow the isAppendExistBook check, since prepareBook chooses between opening
            // and creating the workbook from that flag.
            prepareBook(out book, out sheet, bankUniqeName);

            prepareFont(book);

            prepareStyle(book);

            int cellCnt = 0;
            int i = 0;
            HSSFRow row;
            HSSFCell cell;
            Dictionary<int, int> matchCount;
            int count;

            if( isNewSheet == false )
            {
                // Counts how often each rule index appears; {0, 2, 2} gives 0→1 and 2→2, so the
                // first rule gets 1, the second 0 and the third 2.
                matchCount = new Dictionary<int, int>();

                foreach( int originRow in listMathedRow )
                {
                    if (matchCount.ContainsKey(originRow))
                    {
                        matchCount[originRow] = matchCount[originRow] + 1;
                    }
                    else
                    {
                        matchCount.Add(originRow, 1);
                    }
                }

                i = 0;
                int gaps = 0;
                // After this loop i points past the last row, so suggested rules are appended
                // below every existing rule.
                for (; i <= sheet.LastRowNum; ++i)
                {
                    row = sheet.GetRow(i) as HSSFRow;
                    cell = (row == null) ? null : row.GetCell(0) as HSSFCell;
                    // A row whose column A is missing, blank or an empty string is a gap, which the
                    // rule loader skips too: it gets no count, and the rules below it keep theirs.
                    if ((cell == null) || (cell.CellType == CellType.Blank) || ((cell.CellType == CellType.String) && (cell.StringCellValue.Length == 0)))
                    {
                        // Blank cells in rows 0 and 1 add no gap, because rule numbering starts at
                        // row 2.
                        if (i >= 2) gaps++;
                        continue;
                    }
                    cell = row.GetCell(MATCHED_RESULT_COLPOS) as HSSFCell;
                    if (cell == null)
                    {
                        // Created for the title and header rows too, but only rows from 2 down
                        // receive a value.
                        cell = row.CreateCell(MATCHED_RESULT_COLPOS) as HSSFCell;
                    }
                    count = 0;
                    // Match indices are offset by the two top rows (title and header) and the gaps
                    // above, so sheet row i maps to key i - 2 - gaps; for example sheet row 5 below
                    // no gap reads matchCount[3].
                    if (matchCount.ContainsKey(i - 2 - gaps))
                    {
                        count = matchCount[i - 2 - gaps];
                    }
                    // Rows 0 and 1 hold the title and the header and keep their text.
                    if (i >= 2)
                    {
                        cell.SetCellValue(count);
                        cell.CellStyle = stylePlainSmallNumber;
                    }
                }
            }
            else
            {
                // A new sheet gets the title row and the header row first, so suggested rules
                // start at row 2, the row that maps to rule index 0 above.
                i = 0;
                row = sheet.CreateRow(i++) as HSSFRow;
                cellCnt = 0;
                cell = newCell(row, ref cellCnt);
                cell.SetCellValue("名称");
                cell.CellStyle = styleTitle;
                cell = newCell(row, ref cellCnt);
                cell.SetCellValue(bankUniqeName);
                cell.CellStyle = styleTitle;

                row = sheet.CreateRow(i++) as HSSFRow;
                cellCnt = 0;
                string[] header = 
                {
"借方勘定科目"
,"借方補助科目"
,"借方税区分"
,"貸方勘定科目"
,"貸方補助科目"
,"貸方税区分"
,"以上"
,"以下"
,"検索キーワード"
,"前回合致数"
                };


                foreach (string h in header)
                {
                    cell = newCell(row, ref cellCnt);
                    cell.SetCellValue(h);
                    cell.CellStyle = styleHeader;
                }
            }


            // Templates for columns A to F of a suggested rule, in the order ConfigXlsRow reads
            // them; debitAry puts the bank's unique name as the debit sub-account, creditAry puts
            // it as the credit sub-account.
            string[] debitAry = 
            {
"普通預金"
,bankUniqeName
,"対象外"
,"未分類"
,""
,"課税売上込"
            };

            string[] creditAry = 
            {
"未分類"
,""
,"課対仕入込"
,"普通預金"
,bankUniqeName
,"対象外"
            };

            foreach (NoMatchInfo noMatch in list)
            {
                row = sheet.CreateRow(i++) as HSSFRow;
                cellCnt = 0;

                string[] ary = creditAry;
                // An average of exactly zero takes creditAry.
                if (noMatch.ave > 0)
                {
                    ary = debitAry;
                }

                foreach (string s in ary)
                {
                    cell = newCell(row, ref cellCnt);
                    cell.SetCellValue(s);
                    cell.CellStyle = stylePlainSmallString;
                }
                cell = newCell(row, ref cellCnt);
                cell.SetCellValue(noMatch.min);
                cell.CellStyle = styleMin;
                cell = newCell(row, ref cellCnt);
                cell.SetCellValue(noMatch.max);
                cell.CellStyle = styleMax;
                cell = newCell(row, ref cellCnt);
                cell.SetCellValue(noMatch.key);
                cell.CellStyle = styleTekiyou;
                cell = newCell(row, ref cellCnt);
                cell.SetCellValue(noMatch.n);
                cell.CellStyle = stylePlainSmallNumber;
            }

            // NPOI widths are in 1/256 of a character, so 32 * 96 = 3072 is 12 characters; the
            // range columns G and H are then narrowed to 2048, which is 8 characters.
            for (int j = 0; j < 9; j++)
            {
                sheet.SetColumnWidth(j, 32 * 96);
            }

            sheet.SetColumnWidth(6, 64 * 32);
            sheet.SetColumnWidth(7, 64 * 32);

            // FileMode.Create truncates the file, so the whole workbook, including any other
            // sheets read in prepareBook, is written again.
            file = new FileStream(path, FileMode.Create);
            book.Write(file);
            file.Close();

            file = null;
            if (isAppendExistBook)
            {
                Log.u("振り分け設定ファイルを更新しました。");
            }
            else
            {
                Log.u("振り分け設定ファイルを作成しました。");
            }
            Log.u(path);


        }

        /// <summary>
        /// Creates the cell at cellCnt and advances the counter, so consecutive calls fill a row
        /// from left to right.
        /// </summary>
        private static HSSFCell newCell(HSSFRow row, ref int cellCnt)
        {
            return row.CreateCell(cellCnt++) as HSSFCell;
        }

        /// <summary>
        /// Must run after prepareFont, since the styles take the fonts created there; both belong
        /// to this workbook, so they are built again on each write.
        /// </summary>
        private void prepareStyle(HSSFWorkbook book)
        {
            styleTitle = book.CreateCellStyle();
            setBorder(ref styleTitle, BorderStyle.Thin, BorderStyle.Thin, BorderStyle.None, BorderStyle.None);
            styleTitle.SetFont(fontBlack);

            styleHeader = book.CreateCellStyle();
            setBorder(ref styleHeader, BorderStyle.Thin, BorderStyle.Thin, BorderStyle.None, BorderStyle.None);
            styleHeader.SetFont(fontSmallSmallBlack);
            styleHeader.Alignment = HorizontalAlignment.Center;

            styleN = book.CreateCellStyle();
            setBorder(ref styleN, BorderStyle.None, BorderStyle.None, BorderStyle.None, BorderStyle.None);
            styleN.SetFont(fontSmallBlack);

            styleMax = book.CreateCellStyle();
            setBorder(ref styleMax, BorderStyle.None, BorderStyle.None, BorderStyle.None, BorderStyle.Thin);
            styleMax.SetFont(fontSmallBlack);

            styleMin = book.CreateCellStyle();
            setBorder(ref styleMin, BorderStyle.None, BorderStyle.None, BorderStyle.Thin, BorderStyle.None);
            styleMin.SetFont(fontSmallBlack);

            styleAve = book.CreateCellStyle();
            setBorder(ref styleAve, BorderStyle.None, BorderStyle.None, BorderStyle.None, BorderStyle.Thin);
            styleAve.SetFont(fontSmallBlack);

            styleTekiyou = book.CreateCellStyle();
            setBorder(ref styleTekiyou, BorderStyle.None, BorderStyle.None, BorderStyle.None, BorderStyle.None);
            styleTekiyou.SetFont(fontSmallBlack);

            stylePlainSmallString = book.CreateCellStyle();
            stylePlainSmallString.SetFont(fontSmallBlack);

            stylePlainSmallNumber = book.CreateCellStyle();
            stylePlainSmallNumber.SetFont(fontSmallBlack);
            stylePlainSmallNumber.Alignment = HorizontalAlignment.Right;
        }

        /// <summary>
        /// The arguments are bottom, top, left, right, so styleMin gets a left border and styleMax
        /// a right border, framing the range columns G and H.
        /// </summary>
        private void setBorder(ref ICellStyle style, BorderStyle btm, BorderStyle top, BorderStyle left, BorderStyle right)
        {
            style.BorderBottom = btm;
            style.BorderTop = top;
            style.BorderLeft = left;
            style.BorderRight = right;
        }

        /// <summary>
        /// The fonts are created in book, the same workbook whose styles use them.
        /// </summary>
        private void prepareFont(HSSFWorkbook book)
        {
            fontSmallSmallBlack = book.CreateFont();
            fontSmallSmallBlack.Color = HSSFColor.Black.Index;
            fontSmallSmallBlack.FontHeightInPoints = 8;
            fontSmallSmallBlack.FontName = "ＭＳ Ｐゴシック";

            fontSmallBlack = book.CreateFont();
            fontSmallBlack.Color = HSSFColor.Black.Index;
            fontSmallBlack.FontHeightInPoints = 9;
            fontSmallBlack.FontName = "ＭＳ Ｐゴシック";

            fontBlack = book.CreateFont();
            fontBlack.Color = HSSFColor.Black.Index;
            fontBlack.FontHeightInPoints = 11;
            fontBlack.FontName = "ＭＳ Ｐゴシック";

            fontBigBlack = book.CreateFont();
            fontBigBlack.Color = HSSFColor.Black.Index;
            fontBigBlack.FontHeightInPoints = 16;
            fontBigBlack.FontName = "ＭＳ Ｐゴシック";
        }

        /// <summary>
        /// An existing file is read fully into memory, and its stream is closed before write later
        /// recreates the file. isNewSheet is set for a new file, or when an existing file has no
        /// sheet with this name.
        /// </summary>
        private void prepareBook(out HSSFWorkbook book, out HSSFSheet sheet, string bankUniqeName)
        {
            if (isAppendExistBook)
            {
                file = new FileStream(bookPath, FileMode.Open);
                book = new HSSFWorkbook(file);
                file.Close();
                file = null;
            }
            else
            {
                book = new HSSFWorkbook();
                DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
                SummaryInformation si = PropertySetFactory.CreateSummaryInformation();

                dsi.Company = "mivalia";
                si.Subject = "会計颯太";

                book.DocumentSummaryInformation = dsi;
                book.SummaryInformation = si;
                book.CreateSheet(bankUniqeName);
            }

            sheet = book.GetSheet(bankUniqeName) as HSSFSheet;

            if (isAppendExistBook == false)
            {
                isNewSheet = true;
            }

            if (sheet == null)
            {
                isNewSheet = true;
                sheet = book.CreateSheet(bankUniqeName) as HSSFSheet;
                Log.u("新しく[" + bankUniqeName + "]シートを作成します。");
            }
            sheet.AlternativeFormula = false;
            sheet.AlternativeExpression = false;
        }
    }
}
