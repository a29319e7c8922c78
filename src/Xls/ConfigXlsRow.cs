using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace NetbankSorter.Xls
{
    class ConfigXlsRow
    {
        string mDebitName = "";
        string mDebitName2 = "";
        string mDebitSubName = "";
        string mDebitSubName2 = "";
        string mDebitTaxType = "";

        string mCreditName = "";
        string mCreditSubName = "";
        string mCreditTaxType = "";

        /// <summary>
        /// Share of the amount given to the first debit line, from 0 to 1; zero means the row is
        /// not split, and that includes a weighted split whose first weight is 0.
        /// </summary>
        double anbunFactor = 0;
        /// <summary>
        /// Set by putInfo and read by putInfo2, so it holds the amount of the most recent putInfo
        /// call.
        /// </summary>
        int anbunOrgPrice = 0;

        /// <summary>
        /// The bounds default to near the int extremes, so an empty cell sets no limit on that
        /// side.
        /// </summary>
        int mPriceGreaterThan = UNDEF_MIN;
        int mPriceLessThan = UNDEF_MAX;

        List<string> mArray;
        public const int UNDEF_MIN = -2147483647;
        public const int UNDEF_MAX = Int32.MaxValue-1;

        public ConfigXlsRow(HSSFRow row)
        {
            mArray = new List<string>();
            loadRow(row);
        }

        /// <summary>
        /// Numeric cells are truncated by the cast, so 1200.7 becomes "1200"; null and blank cells
        /// give "", and other types use the cell's ToString.
        /// </summary>
        private string getCell(HSSFCell cell)
        {
            if ( cell == null )
            {
                return "";
            }
            switch (cell.CellType)
            {
                case CellType.Numeric:
                    return string.Format("{0:D}", (long)cell.NumericCellValue);
                case CellType.Blank:
                    return "";
            }
            return cell.ToString();
        }

        void loadRow(HSSFRow row)
        {
            HSSFCell cell = null;
            // A row with no first cell, or a blank one, keeps every default; its keyword list
            // stays empty, so contains returns false for it.
            if ((cell = row.GetCell(0) as HSSFCell) == null)
            {
                return;
            }
            if( cell.CellType == CellType.Blank )
            {
                // 入力がないセルのほうが一般的なので。
                return;
            }

            mDebitName = getCell(row.GetCell(0) as HSSFCell);
            mDebitSubName = getCell(row.GetCell(1) as HSSFCell);
            mDebitTaxType = getCell(row.GetCell(2) as HSSFCell);

            mCreditName = getCell(row.GetCell(3) as HSSFCell);
            mCreditSubName = getCell(row.GetCell(4) as HSSFCell);
            mCreditTaxType = getCell(row.GetCell(5) as HSSFCell);

            string s1 = getCell(row.GetCell(6) as HSSFCell);
            string s2 = getCell(row.GetCell(7) as HSSFCell);

            // A bound that cannot be parsed is ignored and keeps its default.
            try
            {
                if (s1.Length > 0)
                {
                    mPriceGreaterThan = int.Parse(s1);
                }
            }
            catch (System.Exception)
            {
            }
            try
            {
                if (s2.Length > 0)
                {
                    mPriceLessThan = int.Parse(s2);
                }
            }
            catch (System.Exception)
            {
            }
            int tmp;
            // Bounds entered the wrong way round are swapped, so 5000 and 1000 become the range
            // 1000 to 5000.
            if (mPriceGreaterThan > mPriceLessThan)
            {
                tmp = mPriceGreaterThan;
                mPriceGreaterThan = mPriceLessThan;
                mPriceLessThan = tmp;
            }

            mArray.Clear();
            for (int i = 8; i < 9; i++)
            {
                if ((row.GetCell(i) as HSSFCell) != null)
                {
                    string str = getCell(row.GetCell(i) as HSSFCell);
                    if (str.Length == 0 )
                    {
                        continue;
                    }
                    mArray.Add(str);
                }
            }

            // Both patterns run on the unsplit cell text; without a newline the row stays a
            // single-account rule with factor zero.
            Match m = ptnMultiLine.Match(mDebitName);
            Match m2 = ptnAnnbunn.Match(mDebitName);
            if ( m.Success == false )
            {
                return;
            }
            if( m.Groups.Count != 3 )
            {
                return;
            }
            // Text like "A[[3]]\nB[[1]]" gives a factor of 3 / (3 + 1) = 0.75; without the
            // bracketed weights, or with weights that add up to zero, the split is half and half.
            // An empty or unreadable weight counts as zero.
            if ( m2.Success && m2.Groups.Count == 5)
            {
                double weight1, weight2;
                double.TryParse(m2.Groups[2].Value, out weight1);
                double.TryParse(m2.Groups[4].Value, out weight2);
                anbunFactor = (weight1 + weight2 > 0) ? weight1 / (weight1 + weight2) : 0.5;
                mDebitName = m2.Groups[1].Value;
                mDebitName2 = m2.Groups[3].Value;
            }
            else
            {
                anbunFactor = 0.5;
                mDebitName = m.Groups[1].Value;
                mDebitName2 = m.Groups[2].Value;
            }

            // The sub-account is split only after the debit account was. When it has no newline,
            // putInfo2 falls back to mDebitSubName.
            m = ptnMultiLine.Match(mDebitSubName);
            if (m.Success == false)
            {
                return;
            }
            if (m.Groups.Count != 3)
            {
                return;
            }
            mDebitSubName = m.Groups[1].Value;
            mDebitSubName2 = m.Groups[2].Value;
        }

        public int getKeywordNum()
        {
            return mArray.Count;
        }

        static Regex ptnMultiLine = new Regex("(.*)\n(.*)", RegexOptions.Multiline);
        /// <summary>
        /// Each of the two lines must end in [[weight]] for this to match; anything after the
        /// second weight is ignored.
        /// </summary>
        static Regex ptnAnnbunn = new Regex("(.*)\\[\\[([0-9\\.]*)\\]\\]\n(.*)\\[\\[([0-9\\.]*)\\]\\].*", RegexOptions.Multiline);

        public bool isDoubleLine()
        {
            if (anbunFactor > 0)
            {
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            string str = "";

            str += " 借方勘定科目:" + mDebitName;
            if (mDebitName2.Length > 0)
            {
                str += " 借方勘定科目2:" + mDebitName2;
            }
            str += " 借方補助科目:" + mDebitSubName;
            if (mDebitSubName2.Length > 0)
            {
                str += " 借方補助科目2:" + mDebitSubName2;
            }
            if (anbunFactor > 0)
            {
                str += " 按分係数:" + string.Format("{0:F5}", anbunFactor);
            }
            str += " 借方税区分:" + mDebitTaxType;

            str += " 貸方勘定科目:" + mCreditName;
            str += " 貸方補助科目:" + mCreditSubName;
            str += " 貸方税区分:" + mCreditTaxType;

            if (mArray == null)
            {
                return str;
            }
            for (int i = 0; i < mArray.Count; i++)
            {
                if (i == 0)
                {
                    str += " key:";
                }
                str += " " + mArray[i];
            }
            return str;
        }

        /// <summary>
        /// Always writes the six account fields. Only a split rule then rewrites an amount: the
        /// credit amount when the debit amount is UNDEF, otherwise the debit amount.
        /// </summary>
        public void putInfo(Model model)
        {
            model.setKarikata_kamoku(mDebitName);
            model.setKarikata_hojyo_kamoku(mDebitSubName);
            model.setKarikata_zeikubun(mDebitTaxType);

            model.setKashikata_kamoku(mCreditName);
            model.setKashikata_hojyo_kamoku(mCreditSubName);
            model.setKashikata_zeikubun(mCreditTaxType);

            if (anbunFactor == 0)
            {
                return;
            }
            // The original amount is captured from each entry, so this row must get putInfo
            // before putInfo2 for each transaction.
            if (model.getKarikata_kingaku() == Loader.UNDEF)
            {
                anbunOrgPrice = model.getKashikata_kingaku();
            }
            else
            {
                anbunOrgPrice = model.getKarikata_kingaku();
            }
            // The share is truncated toward zero: with factor 0.75 and an amount of 1001, this
            // entry gets 750 and putInfo2 gets 251, so the two parts add back to 1001.
            int price = (int) (anbunFactor * anbunOrgPrice);
            if ( model.getKarikata_kingaku() == Loader.UNDEF )
            {
                model.setKashikata_kingaku(price);
            }
            else
            {
                model.setKarikata_kingaku(price);
            }
        }

        /// <summary>
        /// Writes the second debit account with the remainder, anbunOrgPrice minus the truncated
        /// first share, so any rounding lands on this entry. The tax type and all credit fields
        /// repeat those of the first entry.
        /// </summary>
        public void putInfo2(Model model)
        {
            model.setKarikata_kamoku(mDebitName2);
            if (mDebitSubName2.Length > 0)
            {
                model.setKarikata_hojyo_kamoku(mDebitSubName2);
            }
            else
            {
                model.setKarikata_hojyo_kamoku(mDebitSubName);
            }
            model.setKarikata_zeikubun(mDebitTaxType);

            model.setKashikata_kamoku(mCreditName);
            model.setKashikata_hojyo_kamoku(mCreditSubName);
            model.setKashikata_zeikubun(mCreditTaxType);
            int price = (int)(anbunFactor * anbunOrgPrice);
            price = anbunOrgPrice - price;
            if (model.getKarikata_kingaku() == Loader.UNDEF)
            {
                model.setKashikata_kingaku(price);
            }
            else
            {
                model.setKarikata_kingaku(price);
            }
        }

        /// <summary>
        /// A row fits when getKingaku lies within the inclusive range and the keyword is "*" or an
        /// ordinal, case-sensitive substring of line; empty keywords are skipped. With range 1000
        /// to 5000 and keyword "Fee", a line containing "Fee" fits at 1000 and does not fit at 999.
        /// </summary>
        public bool contains(string line, Model model)
        {
            if (mArray == null)
                return false;

            for(int c=0 ; c < mArray.Count ; c ++)
            {
                if( mArray[c].Length == 0 )
                {
                    continue;
                }

                int kingaku = model.getKingaku();
                if( kingaku < mPriceGreaterThan )
                {
                    return false;
                }
                if (kingaku > mPriceLessThan)
                {
                    return false;
                }

                if ( mArray[c].CompareTo("*") == 0)
                {
                    return true;
                }

                if (line.Contains(mArray[c]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
