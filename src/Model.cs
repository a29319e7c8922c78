/*
 * Represents one accounting journal row and converts it between CSV layouts. The string
 * constructor reads 25 cells in a fixed column order and parses numeric cells only when they are
 * non-empty, and toYayoiCsv writes the same order back out. toMiroku writes a shorter row with a
 * slash-separated date, mapped tax labels and fixed columns, and getExportBegin and getExportEnd
 * supply that format's opening and closing strings. getExportCsvLine picks the layout from a
 * ComboBoxItem id. A debit or credit amount equal to Loader.UNDEF marks that side as missing: both
 * exporters copy the other side's amount into it, and getKingaku signs the amount by side.
 */
using System;
using System.Text.RegularExpressions;
namespace NetbankSorter
{
    public class Model
    {
        /// <summary>
        /// Default first column for the parameterless constructor; the CSV constructor always
        /// overwrites it.
        /// </summary>
        private String shikibetsu_flg = "2000";
        /// <summary>
        /// -1 means no slip number: it stays -1 when the CSV cell is empty, and toYayoiCsv exports
        /// any negative value as an empty column.
        /// </summary>
        private int denpyou_no = -1;
        private String kessan = "";
        private String torihiki_hiduke = "";
        private String karikata_kamoku = "";
        private String karikata_hojyo_kamoku = "";
        private String karikata_bumon = "";
        private String karikata_zeikubun = "";
        private int karikata_kingaku;
        private int karikata_zeikingaku;
        private String kashikata_kamoku = "";
        private String kashikata_hojyo_kamoku = "";
        private String kashikata_bumon = "";
        private String kashikata_zeikubun = "";
        private int kashikata_kingaku;
        private int kashikata_zeikingaku;
        private String tekiyou = "";
        private String bangou = "";
        private String kijitsu = "";
        private int type;
        private String seiseimoto = "";
        private String shiwake_memo = "";
        private int fusen1;
        private int fusen2;
        /// <summary>
        /// Last of the 25 columns; the CSV constructor replaces this default with cell 24, and
        /// toYayoiCsv writes it quoted.
        /// </summary>
        private String tyousei = "no";

        public Model()
        {
        }

        /// <summary>
        /// Expects at least 25 cells: with fewer, the indexing throws IndexOutOfRangeException, and
        /// cells after index 24 are ignored.
        /// </summary>
        public Model(String csvLine)
        {
            String[] cells = CsvParser.parse(csvLine);
            // i is the running column index. On the lines below, ++i follows the if statement
            // rather than belonging to it, so the index advances for every column whether or not
            // an empty numeric cell was skipped.
            int i = 0;
            this.shikibetsu_flg = cells[i]; ++i;
            // An empty numeric cell keeps the field's default, which is -1 here and 0 for the
            // amounts, type and fusen fields. A non-numeric value makes int.Parse throw
            // FormatException.
            if (isNotEmpty(cells[i]))
                this.denpyou_no = int.Parse(cells[i]); ++i;
            this.kessan = cells[i]; ++i;
            this.torihiki_hiduke = cells[i]; ++i;
            this.karikata_kamoku = cells[i]; ++i;
            this.karikata_hojyo_kamoku = cells[i]; ++i;
            this.karikata_bumon = cells[i]; ++i;
            this.karikata_zeikubun = cells[i]; ++i;
            if (isNotEmpty(cells[i]))
                this.karikata_kingaku = int.Parse(cells[i]); ++i;
            if (isNotEmpty(cells[i]))
                this.karikata_zeikingaku = int.Parse(cells[i]); ++i;
            this.kashikata_kamoku = cells[i]; ++i;
            this.kashikata_hojyo_kamoku = cells[i]; ++i;
            this.kashikata_bumon = cells[i]; ++i;
            this.kashikata_zeikubun = cells[i]; ++i;
            if (isNotEmpty(cells[i]))
                this.kashikata_kingaku = int.Parse(cells[i]); ++i;
            if (isNotEmpty(cells[i]))
                this.kashikata_zeikingaku = int.Parse(cells[i]); ++i;
            this.tekiyou = cells[i]; ++i;
            this.bangou = cells[i]; ++i;
            this.kijitsu = cells[i]; ++i;
            if (isNotEmpty(cells[i]))
                type = int.Parse(cells[i]); ++i;
            this.seiseimoto = cells[i]; ++i;
            this.shiwake_memo = cells[i]; ++i;
            if (isNotEmpty(cells[i]))
                this.fusen1 = int.Parse(cells[i]); ++i;
            if (isNotEmpty(cells[i]))
                this.fusen2 = int.Parse(cells[i]); ++i;
            this.tyousei = cells[i]; ++i;
        }

        /// <summary>値が空でないかを判定する</summary>
        private static bool isNotEmpty(String str)
        {
            // A cell holding only spaces counts as non-empty here and is passed on to int.Parse.
            if (str == null)
                return false;
            if (str.Length == 0)
                return false;
            return true;
        }

        public String getShikibetsu_flg()
        {
            return shikibetsu_flg;
        }

        public void setShikibetsu_flg(String shikibetsu_flg)
        {
            this.shikibetsu_flg = shikibetsu_flg;
        }

        public int getDenpyou_no()
        {
            return denpyou_no;
        }

        public void setDenpyou_no(int denpyou_no)
        {
            this.denpyou_no = denpyou_no;
        }

        public String getKessan()
        {
            return kessan;
        }

        public void setKessan(String kessan)
        {
            this.kessan = kessan;
        }

        public String getTorihiki_hiduke()
        {
            return torihiki_hiduke;
        }

        public void setTorihiki_hiduke(String torihiki_hiduke)
        {
            this.torihiki_hiduke = torihiki_hiduke;
        }

        public String getKarikata_kamoku()
        {
            return karikata_kamoku;
        }

        public void setKarikata_kamoku(String karikata_kamoku)
        {
            this.karikata_kamoku = karikata_kamoku;
        }

        public String getKarikata_hojyo_kamoku()
        {
            return karikata_hojyo_kamoku;
        }

        public void setKarikata_hojyo_kamoku(String karikata_hojyo_kamoku)
        {
            this.karikata_hojyo_kamoku = karikata_hojyo_kamoku;
        }

        public String getKarikata_bumon()
        {
            return karikata_bumon;
        }

        public void setKarikata_bumon(String karikata_bumon)
        {
            this.karikata_bumon = karikata_bumon;
        }

        public String getKarikata_zeikubun()
        {
            return karikata_zeikubun;
        }

        public void setKarikata_zeikubun(String karikata_zeikubun)
        {
            this.karikata_zeikubun = karikata_zeikubun;
        }

        public int getKarikata_kingaku()
        {
            return karikata_kingaku;
        }

        public void setKarikata_kingaku(int karikata_kingaku)
        {
            this.karikata_kingaku = karikata_kingaku;
        }

        public int getKarikata_zeikingaku()
        {
            return karikata_zeikingaku;
        }

        public void setKarikata_zeikingaku(int karikata_zeikingaku)
        {
            this.karikata_zeikingaku = karikata_zeikingaku;
        }

        public String getKashikata_kamoku()
        {
            return kashikata_kamoku;
        }

        public void setKashikata_kamoku(String kashikata_kamoku)
        {
            this.kashikata_kamoku = kashikata_kamoku;
        }

        public String getKashikata_hojyo_kamoku()
        {
            return kashikata_hojyo_kamoku;
        }

        public void setKashikata_hojyo_kamoku(String kashikata_hojyo_kamoku)
        {
            this.kashikata_hojyo_kamoku = kashikata_hojyo_kamoku;
        }

        public String getKashikata_bumon()
        {
            return kashikata_bumon;
        }

        public void setKashikata_bumon(String kashikata_bumon)
        {
            this.kashikata_bumon = kashikata_bumon;
        }

        public String getKashikata_zeikubun()
        {
            return kashikata_zeikubun;
        }

        public void setKashikata_zeikubun(String kashikata_zeikubun)
        {
            this.kashikata_zeikubun = kashikata_zeikubun;
        }

        public int getKashikata_kingaku()
        {
            return kashikata_kingaku;
        }

        public void setKashikata_kingaku(int kashikata_kingaku)
        {
            this.kashikata_kingaku = kashikata_kingaku;
        }

        public int getKashikata_zeikingaku()
        {
            return kashikata_zeikingaku;
        }

        public void setKashikata_zeikingaku(int kashikata_zeikingaku)
        {
            this.kashikata_zeikingaku = kashikata_zeikingaku;
        }

        public String getTekiyou()
        {
            return tekiyou;
        }

        public void setTekiyou(String tekiyou)
        {
            this.tekiyou = tekiyou;
        }

        public String getBangou()
        {
            return bangou;
        }

        public void setBangou(String bangou)
        {
            this.bangou = bangou;
        }

        public String getKijitsu()
        {
            return kijitsu;
        }

        public void setKijitsu(String kijitsu)
        {
            this.kijitsu = kijitsu;
        }

        public int getType()
        {
            return type;
        }

        public void setType(int type)
        {
            this.type = type;
        }

        public String getSeiseimoto()
        {
            return seiseimoto;
        }

        public void setSeiseimoto(String seiseimoto)
        {
            this.seiseimoto = seiseimoto;
        }

        public String getShiwake_memo()
        {
            return shiwake_memo;
        }

        public void setShiwake_memo(String shiwake_memo)
        {
            this.shiwake_memo = shiwake_memo;
        }

        public int getFusen1()
        {
            return fusen1;
        }

        public void setFusen1(int fusen1)
        {
            this.fusen1 = fusen1;
        }

        public int getFusen2()
        {
            return fusen2;
        }

        public void setFusen2(int fusen2)
        {
            this.fusen2 = fusen2;
        }

        public String getTyousei()
        {
            return tyousei;
        }

        public void setTyousei(String tyousei)
        {
            this.tyousei = tyousei;
        }

        /// <summary>
        /// Loader.UNDEF marks a missing debit amount. An empty cell parses to 0, not this
        /// marker, so the marker comes only from a setter or from the literal "-2147483647" in the
        /// input.
        /// </summary>
        public bool isInCome()
        {
            // Every other debit value, 0 included, counts as income; getKingaku uses this to
            // choose the side.
            if (karikata_kingaku != Loader.UNDEF)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int getKingaku()
        {
            // Signed amount by side: a debit of 1500 returns 1500, and a row whose debit is UNDEF
            // and whose credit is 1500 returns -1500.
            if (isInCome())
            {
                return getKarikata_kingaku();
            }
            return -1 * getKashikata_kingaku();
        }

        /// <summary>エクスポート用のCSV行を作る</summary>
        public String getExportCsvLine(String id)
        {
            // Formats are matched by CompareTo returning 0. An unrecognised id yields an empty
            // string, and a null id throws before any comparison.
            if (id.CompareTo(ComboBoxItem.YAYOI_07) == 0)
            {
                return toYayoiCsv();
            }
            else if (id.CompareTo(ComboBoxItem.MIROKU_12) == 0)
            {
                return toMiroku(id);
            }
            return "";
        }

        public String getExportBegin(String id)
        {
            // Only the Miroku format has an opening marker; other ids get an empty string, as they
            // also do in getExportEnd.
            if (id.CompareTo(ComboBoxItem.MIROKU_12) == 0)
            {
                return "[Journal-1],";
            }
            return "";
        }

        public String getExportEnd(String id)
        {
            if (id.CompareTo(ComboBoxItem.MIROKU_12) == 0)
            {
                return "-end-,";
            }
            return "";
        }

        /// <summary>
        /// Maps tax-category labels into the target format's wording. Yayoi keeps the value, while
        /// Miroku replaces each occurrence of the two long labels with its short form, e.g. 課税売上込
        /// becomes 売課. Any other id puts the text convert-err into the output column.
        /// </summary>
        private String convert(String id, String value)
        {
            if (id.CompareTo(ComboBoxItem.YAYOI_07) == 0)
            {
                return value;
            }
            else if (id.CompareTo(ComboBoxItem.MIROKU_12) == 0)
            {
                String res = value;
                res = res.Replace("課対仕入込", "仕課");
                res = res.Replace("課税売上込", "売課");
                return res;
            }
            return "convert-err";
        }
        /// <summary>
        /// Takes the first run of eight digits as 4-2-2 groups. The pattern is not anchored, so
        /// extra text around the digits is ignored, but a date written with separators between its
        /// parts fails to match.
        /// </summary>
        static Regex ptnMirokuDate = new Regex(@"(\d{4})(\d{2})(\d{2})", RegexOptions.Compiled);
        public String toMiroku(String id)
        {
            String str = "";
            Match m = ptnMirokuDate.Match(torihiki_hiduke);
            // Instead of throwing, an unmatched date returns an error text in place of the row,
            // and the caller receives it as an ordinary string.
            if (!m.Success)
            {
                return "#error! unkown date format:" + torihiki_hiduke;
            }
            // For example, a date of 12345678 is written as 1234/56/78 followed by a comma.
            str += m.Groups[1].Value + "/" + m.Groups[2].Value + "/" + m.Groups[3].Value + ",";
            str += karikata_kamoku + ",";
            str += karikata_hojyo_kamoku + ",";
            // Each tax category is followed by a fixed 内税 column.
            str += convert(id, karikata_zeikubun) + ",内税,";
            // A one-sided row borrows the opposite amount, so a debit of UNDEF with a credit of
            // 800 writes 800 in both amount columns. The same swap is done for the credit side
            // below.
            if (karikata_kingaku == Loader.UNDEF)
            {
                str += "" + kashikata_kingaku + ",";
            }
            else
            {
                str += "" + karikata_kingaku + ",";
            }
            str += "" + karikata_zeikingaku + ",";
            str += kashikata_kamoku + ",";
            str += kashikata_hojyo_kamoku + ",";
            str += convert(id, kashikata_zeikubun) + ",内税,";
            if (kashikata_kingaku == Loader.UNDEF)
            {
                str += "" + karikata_kingaku + ",";
            }
            else
            {
                str += "" + kashikata_kingaku + ",";
            }
            str += "" + kashikata_zeikingaku + ",";
            // The row ends with the summary text and a constant 0 column, without a trailing
            // comma.
            str += tekiyou + ",0";
            return str;
        }

        /// <summary>行をエクスポートする</summary>
        public String toYayoiCsv()
        {
            // Writes the same 25 columns in the order the CSV constructor reads them, with text
            // fields wrapped in double quotes and numbers left bare.
            String str = "";
            str += "\"" + shikibetsu_flg + "\",";
            // A negative slip number, including the -1 default, becomes an empty unquoted column.
            if (denpyou_no < 0)
            {
                str += ",";
            }
            else
            {
                str += "" + denpyou_no + ",";
            }
            str += "\"" + kessan + "\",";
            str += "\"" + torihiki_hiduke + "\",";
            str += "\"" + karikata_kamoku + "\",";
            str += "\"" + karikata_hojyo_kamoku + "\",";
            str += "\"" + karikata_bumon + "\",";
            str += "\"" + karikata_zeikubun + "\",";
            // Same one-sided substitution as in toMiroku, so the missing side repeats the other
            // side's amount.
            if (karikata_kingaku == Loader.UNDEF)
            {
                str += "" + kashikata_kingaku + ",";
            }
            else
            {
                str += "" + karikata_kingaku + ",";
            }
            str += "" + karikata_zeikingaku + ",";
            str += "\"" + kashikata_kamoku + "\",";
            str += "\"" + kashikata_hojyo_kamoku + "\",";
            str += "\"" + kashikata_bumon + "\",";
            str += "\"" + kashikata_zeikubun + "\",";
            if (kashikata_kingaku == Loader.UNDEF)
            {
                str += "" + karikata_kingaku + ",";
            }
            else
            {
                str += "" + kashikata_kingaku + ",";
            }
            str += "" + kashikata_zeikingaku + ",";
            str += "\"" + tekiyou + "\",";
            str += "\"" + bangou + "\",";
            str += "\"" + kijitsu + "\",";
            // type, fusen1 and fusen2 are written as plain numbers, which are 0 when their cells
            // were empty.
            str += "" + type + ",";
            str += "\"" + seiseimoto + "\",";
            str += "\"" + shiwake_memo + "\",";
            str += "" + fusen1 + ",";
            str += "" + fusen2 + ",";
            str += "\"" + tyousei + "\"";
            return str;
        }
    }
}
