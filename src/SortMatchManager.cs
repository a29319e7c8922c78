/*
 * Collects statistics on statement rows that matched no sort rule, grouped by their description
 * text, and records the indices of the rows that did match. Each setNoMatch call updates the
 * count, running average, maximum and minimum amount for that description. saveAsXls sorts the
 * groups and passes them, along with the matched row indices, to an Excel writer.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NetbankSorter {
    class SortMatchManager {
        Dictionary<string, NoMatchInfo> dict = new Dictionary<string, NoMatchInfo>();
        Regex splitter = new Regex(@"[ 　,\:\t\r\n\(\)\/（）／]{1,10}", RegexOptions.Compiled);
        List<int> listMatchedRow = new List<int>();
        /// <summary>
        /// Indices are stored as given, duplicates included.
        /// </summary>
        public void setMatch(int matchedRowIndex) {
            listMatchedRow.Add(matchedRowIndex);

        }

        /// <summary>
        /// Sorts by count, highest first; equal counts are sorted by average amount, highest first.
        /// </summary>
        public class NoMatchCompare : IComparer<NoMatchInfo> {
            #region IComparer<NoMatchInfo> Members

            public int Compare(NoMatchInfo x, NoMatchInfo y) {
                if (y.n == x.n) {
                    return y.ave - x.ave;
                }
                return y.n - x.n;
            }
            #endregion
        }

        public class NoMatchInfo {
            public int max = -2147483646;
            /// <summary>
            /// Starts at int.MaxValue, so the first amount becomes the minimum.
            /// </summary>
            public int min = int.MaxValue;
            public int ave = 0;
            public string key = "";
            public int n = 0;

            public static void set(ref Model model, ref NoMatchInfo info, string key) {
                int i = model.getKingaku();
                info.key = key;
                // An integer running average, truncated at each step: with ave 100 and n 2, an
                // amount of 131 gives (200 + 131) / 3 = 110.
                info.ave = (info.ave * info.n + i) / (info.n + 1);
                info.n++;

                if (i > info.max) {
                    info.max = i;
                }
                if (i < info.min) {
                    info.min = i;
                }

            }
            public override string ToString() {
                return "key:" + key
                    + " ave:" + ave
                    + " max:" + max 
                    + " min:" + min
                    + " n:" + n
                    ;
            }
        }


        public void setNoMatch(Model model) {
            string key = model.getTekiyou();
            putDict(ref model, key);
        }
        void putDict(ref Model model, string key) {
            NoMatchInfo info = null ;
            // One entry exists for each distinct description; identical descriptions share it.
            if(dict.ContainsKey(key)){
                info = dict[key];
            }else {
                info = new NoMatchInfo();
                dict[key] = info;
            }
            NoMatchInfo.set(ref model , ref info, key );
        }

        public override string ToString() {
            string strRet = "";
            strRet += "size:" + dict.Count + " \n";
            List<NoMatchInfo> list = getSortInfo();
            foreach (NoMatchInfo info in list) {
                // Entries are joined with no separator between them.
                strRet += info.ToString();
            }
            return strRet;
        }

        List<NoMatchInfo> getSortInfo() {
            List<NoMatchInfo> list = new List<NoMatchInfo>();
            foreach (NoMatchInfo i in dict.Values) {
                list.Add(i);

            }
            list.Sort(new NoMatchCompare());
            return list;
        }

        public void saveAsXls(string path, string bankUniqename) {
            NetbankSorter.Xls.SortMatchInfoWriter writer = new NetbankSorter.Xls.SortMatchInfoWriter();
            // Groups are written in the same order that ToString lists them.
            writer.write(path, getSortInfo(), bankUniqename, listMatchedRow);
        }
        public int getNoMatchCount(){
            return dict.Count;
        }
    }

}
