/*
 * Fetches text from a web server on a worker thread and hands it line by line to a polling thread.
 * get, post and downloadLock each set the shared state to WAIT, queue response lines or error
 * messages into a locked list, then set CONNECTION_CLOSED. getResultAsync removes one queued line
 * per call and moves the state to END once the queue is empty after the request has finished.
 * getStatus exposes that state, which is volatile because the two threads both read and write it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using System.Collections;
using System.Reflection;

namespace NetbankSorter {
    class HttpClient {
        List<string> listHtml = new List<string>();
        string userAgent = "";
        public const int INIT = 0;
        public const int WAIT = 1;
        public const int CONNECTION_CLOSED = 2;
        public const int END = 3;

        public HttpClient(){

            // The User-Agent is the executing assembly's title, a slash, and the entry assembly's
            // version. It is sent with get and post, but not with downloadLock.
            System.Reflection.AssemblyTitleAttribute myTitle =(AssemblyTitleAttribute) Attribute.GetCustomAttribute(
                Assembly.GetExecutingAssembly() , typeof( AssemblyTitleAttribute));
            userAgent = myTitle.Title  + "/" + Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Blocking GET that reads a Shift_JIS response line by line into the queue. The state
        /// moves WAIT then CONNECTION_CLOSED, even on web errors or a connection lost while reading,
        /// so a polling thread can tell when it is done.
        /// </summary>
        public void get(string url) {
            stat = WAIT ;
            try {

                WebClient wc;
                wc = new WebClient();

                wc.Headers.Add("User-Agent", userAgent);
                st = wc.OpenRead(url);
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                StreamReader sr = new StreamReader(st, enc);
                // Lines left over from an earlier request are discarded here. post does not clear
                // the queue, so its lines follow anything still queued.
                listHtml.Clear();
                while (sr.EndOfStream == false) {
                    string str = sr.ReadLine();
                    _locked_add(str);
                    Log.d("ht:" + str);
                }
                sr.Close();
                st.Close();
                wc.Dispose();
            } catch (WebException wcex) {
                Log.d("get exception");
                onWebException(wcex );
            } catch (IOException ioex) {
                Log.d("get io exception:" + ioex.ToString());
            } finally {
                if (st != null) {
                    st.Close();
                }
                st = null;
            }
            stat = CONNECTION_CLOSED;

        }

        public void post(string url, Dictionary<string, string> data) {
            stat = WAIT;
            try {

                System.Collections.Specialized.NameValueCollection postData;
                postData = new System.Collections.Specialized.NameValueCollection();
                foreach (string key in data.Keys) {
                    postData.Add(key, data[key]);

                }
                WebClient wc;
                wc = new WebClient();
                wc.Headers.Add("User-Agent", userAgent);
                byte[] responseData = wc.UploadValues(url , postData);
                wc.Dispose();
                string returnValu = Encoding.UTF8.GetString(responseData);
                // The response is decoded as UTF-8, not Shift_JIS as in get, and empty lines are
                // not queued.
                foreach (string str in returnValu.Split('\n')) {
                    if (str.Length == 0) {
                        continue;
                    }
                    _locked_add(str);
                }
            } catch (WebException wcex) {
                Log.d("get exception");
                onWebException(wcex);
            } finally {
                if (st != null) {
                    st.Close();
                }
                st = null;
            }
            stat = CONNECTION_CLOSED;
        }

        public void downloadLock(string url, string localpath) {
            stat = WAIT;
            try {
                Log.d("dl:" + url  + " :: " + localpath);
                WebClient wc;
                wc = new WebClient();
                wc.DownloadFile(url, localpath );
                FileInfo fi = new FileInfo(localpath);
                // After the download, waits until the file is seen, checking every 100 ms at most
                // 100 times, which is about 10 seconds.
                for(int i =0 ; i < 100 ; i++ ){
                    if(fi.Exists){
                        Log.d("fi exitst");
                        break ;
                    }
                    Thread.Sleep(100);
                }
                Log.d("donwload done");
            } catch (WebException wcex) {
                Log.d("downloadLock web exception");
                onWebException(wcex);
            }catch(Exception ex){
                Log.d("downloadLock exception:" 
                    + ex .ToString () );
            }
            // Reached on success and after any caught exception, so the poller sees the request
            // end.
            stat = CONNECTION_CLOSED ;
        }

        void onWebException(WebException ex) {
            if (ex.Status == WebExceptionStatus.ProtocolError) {
                // For HTTP error statuses, the queue gets the line %enable=0 and a message that
                // the software can't be used now. A reason follows: a busy server for 408, a check
                // for a newer release for other 4xx codes, and maintenance for 5xx codes.
                HttpWebResponse res = (HttpWebResponse)ex.Response;
                int iResult = (int)res.StatusCode;
                _locked_add("%enable=0");
                _locked_add("現在このソフトはご利用頂けません。");


                if (iResult >= 400 && iResult < 500) {
                    if (iResult == 408) {
                        _locked_add("サーバのアクセスが集中しています。");
                        _locked_add("しばらく経ってから再度お試し下さい。");
                        
                    } else {
                        _locked_add("情報の取得に失敗しました。");
                        _locked_add("最新版のソフトがリリースされていないか、ご確認下さい。");
                    }

                }

                if (iResult >= 500) {
                    _locked_add("サーバメンテナンス中です。");
                    _locked_add("しばらく経ってから再度お試し下さい。");
                }


            }
            // DNS or connection failures add a message asking the user to restart while online. No
            // status code is read for these statuses.
            if (ex.Status == WebExceptionStatus.NameResolutionFailure
                || ex.Status == WebExceptionStatus.ConnectFailure) {
                _locked_add("インターネットに接続可能な状態で再度、起動して下さい。");
            }
            Log.d("ht:" + ex.ToString());

        }

        private void _locked_add(string str) {
            // Uses the same SyncRoot lock as the removal in getResultAsync.
            lock (((ICollection)listHtml).SyncRoot) {
                listHtml.Add(str);
            }

        }

        public string getResultAsync() {
            // Count is read outside the lock. Removal is locked, so only one thread should drain
            // the queue. The state is read before the count: the request thread sets
            // CONNECTION_CLOSED only after queueing its last line.
            int statBefore = stat;
            // Null means either that no line has arrived yet or that the request has ended. A
            // caller tells the two apart with getStatus, which returns END only after the last
            // line has been taken.
            if (listHtml.Count == 0) {
                if( statBefore==CONNECTION_CLOSED ){
                    stat = END ;
                }
                return null;
            }


            string str = "";
            lock (((ICollection)listHtml).SyncRoot) {
                str = listHtml[0];
                listHtml.RemoveAt(0);
            }
            return str;
        }

        Stream st;
        volatile int stat = INIT;
        public int getStatus(){
            return stat ;
        }
    }
}
