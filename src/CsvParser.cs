/*
 * Splits one line of CSV text into its cells, and here it is used once for each line of a bank
 * statement file. Fields may be quoted, with doubled quotes inside. Blanks before a field are
 * skipped, and unquoted fields lose their trailing blanks.
 */
using System;
using System.Collections;
namespace NetbankSorter {
    class CsvParser{
		/// <summary>
		/// Returns only the first row's cells, and every comma is removed from each cell, so a
		/// quoted "1,000" comes back as 1000. Input that trims to empty yields null. Example: a,
		/// "b""c" ,d gives a, b"c and d.
		/// </summary>
		public static string[] parse(string str) {
			string s = str;

			do {
				s = s.Trim('\r', '\n');

				// 分割結果を格納するArrayList
				ArrayList rows = new ArrayList();
				ArrayList cells = new ArrayList();
				int len = s.Length;	// 解析する文字列の長さ
				int i = 0;			// カレント位置
				int index = 0;		// 一時的なインデックス値
				String temp;		// 切り出した文字列
                
				while (i < len) {
					// スペースやタブなどは読み飛ばす
					while (i < len && (s[i] == ' ' || s[i] == '\t')) {
						i++;
					}

					// ダブルクォーテーションで囲まれた文字列
					if (i < len && s[i] == '"') {
						index = i;

						// 閉じのダブルクォーテーションを探す
						while ((index = s.IndexOf('"', index + 1)) >= 0) {
							// 次の文字を調べる
							if (index + 1 == len || s[index + 1] != '"') {
								break;
							}

							// 次の文字もダブルクォーテーションだったら
							// インデックスを進めて、ループ継続
							index++;
						}

						// ダブルクォーテーションが見つからなかったら・・・
						if (index < 0) {
                            // Thrown when an opening quote has no closing one.
                            throw new System.ApplicationException("\"が不正");
						}

						// 文字列を切り出し開始と終了のダブルクォーテーションを取り除く
						temp = s.Substring(i, index - i + 1);
						temp = temp.Substring(1, temp.Length - 2).Replace("\"\"", "\"");

						// カレント位置を進める
						i = index + 1;

						// 次の区切り文字を検索
						while (i < len && s[i] != ',' && s[i] != '\n') {
							i++;
						}
					} else {
						// 次の区切り文字を検索
						index = i;
						while (index < len && s[index] != ',' && s[index] != '\n') {
							index++;
						}

						// 切り出す
						temp = s.Substring(i, index - i);

						// 行末の空白を削除（本当は良くないけど・・・）
						temp = temp.TrimEnd();

						// カレント位置を進める
						i = index;
					}

					cells.Add(temp);

					if (i >= len || s[i] == '\n') {
						// 行終了・・・
						cells.TrimToSize();

						// 行に追加
						rows.Add(cells);

						cells = new ArrayList(cells.Count);

						if (i >= len) {
							// 終了
							break;
						}
					}

					// カンマなので、カレント位置を進める
					i = i + 1;
				}
				// A line ending in a comma leaves its last, empty cell and the row still open.
				if (cells.Count > 0) {
					cells.Add("");
					rows.Add(cells);
				}

				// 最後にTrimToSize()で、ArrayListの使用領域を最小化
				rows.TrimToSize();

				// 作った結果を返す
				string[] ret = null;
				for (int ri = 0; ri < rows.Count; ri++) {
					ArrayList cl = (ArrayList)rows[ri];
					ret = new string[cl.Count];
					for (int cj = 0; cj < cl.Count; cj++) {
                        ret [cj] = ((string)cl[cj]).Replace(",","");
					}
                    break;
				}


                return ret ;
			} while (false);
		}
    }

}
