/*
 * Fetches one queued page on its own worker thread, pulls the anchors out of its HTML, queues
 * in-scope links one level deeper on the shared crawler, and raises NewFetching for each keyword
 * hit. The constructor raises the crawler's CurrentThread count and GetLinksFromUrl lowers it in
 * its finally block, which is how MyWebCrawler.Start knows when its workers are done. Each link is
 * resolved against the page URL, passed through UrlHelper.Normalize, and kept only when it begins
 * with HostSigner, and UrlHash records every queued address so it is not queued again. Keyword
 * matching runs after all links are collected: first against link titles, then, when no title
 * matched, against the whole HTML.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;
using System.Text;
using System.Collections.Generic;


namespace WebCrawler
{
    /// <summary>
    /// Http公用方法类
    /// </summary>
    public class ParserUrl
    {
        /// <summary>
        /// 传入的单元对象，包含一个url链接，和当前链接的深度
        /// </summary>
        private MyWebCrawler.QueueItem _queueItem;

        /// <summary>
        /// Shared crawler. Every worker thread reads or changes its UrlHash, UrlQueue,
        /// CurrentThread, TimeOut, BaseUrl, HostSigner, DegreeCount and KeyWords.
        /// </summary>
        private MyWebCrawler _myWebCrawler;

        #region 向外公开的事件

        public delegate void NewFetchingEventHandler(object sender, FetchingData fd);

        /// <summary>
        /// MyWebCrawler.Start attaches its own handlers here before the worker thread starts.
        /// ParseFetchMethod invokes this event without a null check.
        /// </summary>
        public event NewFetchingEventHandler NewFetching;

        /// <summary>
        /// A link found on the page, holding its anchor text and resolved URL. Because it is a
        /// struct, List.Contains compares it field by field, so the same text and URL pair is
        /// collected only once.
        /// </summary>
        public struct FetchingWord
        {
            public string Title;
            public string LinkUrl;
        }

        /// <summary>
        /// One keyword hit. Url is the page it was found on. LinkUrl and LinkTitle stay empty when
        /// the keyword matched the page text rather than a link title.
        /// </summary>
        public class FetchingData
        {
            public string Keyword;
            public string LinkUrl;
            public string LinkTitle;
            public string Url;
            public DateTime FetchingTime;

            public FetchingData()
            {
                Keyword = LinkUrl = LinkTitle = Url = string.Empty;
                FetchingTime = new DateTime();
            }
        }

        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="queueItem"></param>
        /// <param name="myWebCrawler"></param>
        public ParserUrl(MyWebCrawler.QueueItem queueItem, MyWebCrawler myWebCrawler)
        {
            // The count is raised on the dispatching thread, before the worker starts, so Start
            // sees the new worker on its next pass.
            _queueItem = queueItem;
            _myWebCrawler = myWebCrawler;

            //增加线程计数
            Interlocked.Increment(ref _myWebCrawler.CurrentThread);
        }

        /// <summary>
        /// 根据一个url获取其中的指向其他网页的链接
        /// </summary>
        public void GetLinksFromUrl()
        {
            // Declared outside the try so that finally can close the response when an exception is
            // thrown before the explicit Close.
            HttpWebResponse response = null;

            try
            {
                // 发出Web请求
                HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(_queueItem.Url);
                myReq.AllowAutoRedirect = true;
                // TimeOut is the crawler's shared value in milliseconds. Start sleeps for this
                // same amount when all worker slots are full.
                myReq.Timeout = _myWebCrawler.TimeOut;
                myReq.KeepAlive = true;
                myReq.Headers.Set("Pragma", "no-cache");

                response = (HttpWebResponse)myReq.GetResponse();
                // Non-HTML responses return here. The finally block still closes the response and
                // lowers the thread count.
                string contentType = response.ContentType;

                //只处理text/html类型的网页
                if (contentType.ToLower().Contains("text/html") == false) return;
                
                //尝试从http头中得到网页编码
                Encoding encoding = GetEncoding(response);


                // 从指定网站的响应流中获取整个响应信息，并用提取出的编码转换为string
                Stream stream = response.GetResponseStream();
                // The whole body is read into memory before decoding, because the charset applies
                // to the full byte sequence.
                byte[] datas = ReadInstreamIntoMemory(stream);
                response.Close();
                string strHtml = encoding.GetString(datas);
                
                //下面开始获取网页上的链接,按照正则表达式分析页面中所有超链接
                ParseFetchMethod(strHtml);
            }
            catch (IOException ee)
            {
                //常见错误
                if (ee.InnerException != null)
                {
                    if (ee.InnerException is System.Net.Sockets.SocketException)
                    {
                        System.Net.Sockets.SocketException se = (System.Net.Sockets.SocketException)ee.InnerException;
                        if (se.SocketErrorCode == System.Net.Sockets.SocketError.ConnectionReset)
                        {
                        }
                    }
                    else
                    {
                        //下面是反射处理方法
                        int hr = (int)ee.GetType().GetProperty("HResult", 
                            System.Reflection.BindingFlags.Public | 
                            System.Reflection.BindingFlags.NonPublic | 
                            System.Reflection.BindingFlags.Instance
                            ).GetValue(ee, null);
                    }
                }
            }
            catch (NotSupportedException ee)
            {
                //忽略居多
                Console.WriteLine(ee.Message);
            }
            catch (Exception ee)
            {
                //忽略居多
                Console.WriteLine(ee.Message);
            }
            finally
            {
                // The finally block also runs on the early return for non-HTML content, so
                // CurrentThread drops back. Without the decrement, Start would keep waiting in its
                // final loop.
                if (response != null) response.Close();
                //减少线程计数
                Interlocked.Decrement(ref _myWebCrawler.CurrentThread);
            }
        }



        /// <summary>
        /// 分析用爬虫之后返回的网页 
        /// </summary>
        /// <param name="html">html原始数据</param>
        private void ParseFetchMethod(string html)
        {
            // Unique in-scope links gathered for the keyword pass that follows.
            List<FetchingWord> fetchWords = new List<FetchingWord>();

            // Matches an a tag that has whitespace after its name and an href attribute. The href
            // value, quoted or bare, is captured as url and stops at a quote, a '>' or whitespace.
            // The text up to the closing tag is captured as title. (?s) lets the title span line
            // breaks, and IgnoreCase also accepts upper-case tags.
            Regex regLink = new Regex("(?s)<a[\\s][^>]*href\\s*=\\s*[\\\"\\']?(?<url>([^\\\"\\'>\\s]*))[\\\"\\']?[^>]*>(?<title>([^<]+|.*?)?)</a\\s*>", RegexOptions.IgnoreCase);
            MatchCollection matchCollection = regLink.Matches(html);
            string url1 = string.Empty;
            string title1 = string.Empty;

            foreach (Match match in matchCollection)
            {
                url1 = match.Groups["url"].Value;
                if (url1 == null || url1 == string.Empty) continue;
                try
                {
                    if (IsGoodUri(url1))
                    {
                        Uri baseUri = new Uri(_queueItem.Url);
                        Uri uri;

                        if (Uri.TryCreate(baseUri, url1, out uri))
                        {
                            url1 = uri.AbsoluteUri;

                            title1 = match.Groups["title"].Value;
                            // Normalize lower-cases the address, drops fragments and default
                            // documents, and may append a slash, so one page reached by different
                            // spellings gives one UrlHash key.
                            UrlHelper.Normalize(_myWebCrawler.BaseUrl, ref url1);


                            if (url1.ToLower().StartsWith(_myWebCrawler.HostSigner.ToLower()))
                            {

                                FetchingWord wordItem = new FetchingWord();
                                wordItem.Title = title1;
                                wordItem.LinkUrl = url1;
                                // The link is recorded for keyword matching even when its URL was
                                // queued earlier, so titles on this page are still searched.
                                if (!fetchWords.Contains(wordItem))
                                {
                                    fetchWords.Add(wordItem);
                                }

                                // A URL already in UrlHash, including the base URL that Start
                                // adds, is not queued again.
                                if (!_myWebCrawler.UrlHash.ContainsKey(url1))
                                {
                                    // Depth limit: a page at degree d queues children at d+1 only
                                    // while d < DegreeCount. With DegreeCount 2, pages at depth 2
                                    // are still searched for keywords but add nothing to the
                                    // queue.
                                    if (_queueItem.Degree < _myWebCrawler.DegreeCount)
                                    {
                                        try
                                        {
                                            MyWebCrawler.QueueItem queueItem = new MyWebCrawler.QueueItem(url1, (_queueItem.Degree + 1));

                                            // UrlHash is locked before UrlQueue. Start takes the
                                            // UrlQueue lock when it dequeues, so the queue is not
                                            // changed while the main thread reads it.
                                            Monitor.Enter(_myWebCrawler.UrlHash);
                                            _myWebCrawler.UrlHash[url1] = "true";

                                            Monitor.Enter(_myWebCrawler.UrlQueue);
                                            _myWebCrawler.UrlQueue.Enqueue(queueItem);
                                        }
                                        catch (Exception ee)
                                        {
                                            Console.WriteLine(ee.Message);
                                        }
                                        finally
                                        {
                                            Monitor.Exit(_myWebCrawler.UrlHash);
                                            Monitor.Exit(_myWebCrawler.UrlQueue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ee)
                {
                    // A link that fails to resolve or normalize, such as one Uri cannot parse, is
                    // logged and skipped, and the remaining matches are still processed.
                    Console.WriteLine(ee.Message);
                }
            
            }

            #region 全局匹配

            //当进行完所有的收集结束后，进行全局遍历，凡是存在的，爬出来

            foreach (string key in _myWebCrawler.KeyWords)
            {
                // Set when any collected link title matches this keyword. When none does, the page
                // HTML is searched instead.
                bool bFound=false;

                foreach (FetchingWord word in fetchWords)
                {
                    // The keyword is split on '*', and every non-blank part must appear in the
                    // title, case-sensitively and in any order. For example, "foo*bar" matches a
                    // title containing "bar then foo". A keyword made only of '*' and blanks
                    // matches every title.
                    bool bMatch = true;

                    //严格按照keyword的格式进行检索，所有的*都替换为空格
                    foreach(string part in  key.Split('*'))
                    {
                        //这个是一个定语部分
                        if( part.Trim() == string.Empty )
                        {
                            continue;
                        }

                        //当匹配结果中不包含其中某个关键字的时候，匹配失败
                        if( word.Title.Contains(part) == false )
                        {
                            bMatch = false;
                            break;
                        }
                    }

                    //收录已经找到的链接
                    if (bMatch)
                    {
                        // One event is raised per matching link, so a keyword can be reported
                        // several times for one page.
                        FetchingData fd = new FetchingData();
                        fd.FetchingTime = DateTime.Now;
                        fd.Keyword = key;
                        fd.Url = _queueItem.Url;
                        fd.LinkUrl = word.LinkUrl;
                        fd.LinkTitle = word.Title;

                        
                        // Raised on this worker thread, so handlers can run at the same time as
                        // handlers raised by other workers.
                        NewFetching(this, fd);
                        bFound = true;
                    }
                }

                //进行title中寻找
                if (bFound == false)
                {
                    // The same part test runs against the raw HTML, markup included, so a part can
                    // match inside a tag or an attribute.
                    bool bMatch = true;

                    //严格按照keyword的格式进行检索，所有的*都替换为空格
                    foreach (string part in key.Split('*'))
                    {
                        //这个是一个定语部分
                        if (part.Trim() == string.Empty)
                        {
                            continue;
                        }

                        //当匹配结果中不包含其中某个关键字的时候，匹配失败
                        if (html.Contains(part) == false)
                        {
                            bMatch = false;
                            break;
                        }
                    }

                    //收录已经找到的链接
                    if (bMatch)
                    {
                        FetchingData fd = new FetchingData();
                        fd.FetchingTime = DateTime.Now;
                        fd.Keyword = key;
                        fd.Url = _queueItem.Url;
                        // Empty link fields mark a hit in the page text rather than in a link
                        // title.
                        fd.LinkUrl = string.Empty;
                        fd.LinkTitle = string.Empty;

                        NewFetching(this, fd);
                    }
                }
            }

            #endregion

        }

        /// <summary>
        /// URL过滤
        /// </summary>
        /// <param name="strUri">原始URL</param>
        /// <returns>是否为可用的URL</returns>
        private bool IsGoodUri(string strUri)
        {
            // Only javascript: links are rejected here. Other schemes, such as mailto:, go on to
            // Uri.TryCreate and the HostSigner prefix test.
            if (strUri.ToLower().StartsWith("javascript:"))
            {
                return false;
            }

            return true;
        }

        /// <summary> 
        /// 从HttpWebResponse中取出encoding 
        /// </summary> 
        /// <param name="response">HttpWebResponse对象</param> 
        /// <returns>encoding</returns> 
        private static System.Text.Encoding GetEncoding(HttpWebResponse response)
        {
            //默认本地encoding
            System.Text.Encoding encoding = System.Text.Encoding.Default;

            //键值
            string charSet = null;

            #region 从header中提取
            string contentType1 = response.Headers["content-type"];
            string contentType2 = response.Headers["Content-Type"];

            // merge ends up holding the content-type header value. The second lookup wins when
            // both are non-empty.
            string merge = "";
            if (!contentType1.Equals(""))
            {
                merge = contentType1;
            }
            if (!contentType2.Equals(""))
            {
                merge = contentType2;
            }

            //确定Encoding值
            if (merge != null)
            {
                // The offset and the substring both come from the lowered copy, so "Charset="
                // is found in any case.
                int strIndex = merge.ToLower().IndexOf("charset=");
                if (strIndex != -1)
                {
                    // Everything after "charset=" is taken and lowered. For example, "text/html;
                    // charset=UTF-8" gives "utf-8", which is upper-cased to "UTF-8" for
                    // GetEncoding.
                    charSet = merge.ToLower().Substring(strIndex + 8);
                }
            }

            //进行剪枝处理
            if (charSet != "" && charSet != null)
            {
                try
                {
                    // An unknown charset name throws. The exception is logged and the default
                    // encoding is kept.
                    encoding = System.Text.Encoding.GetEncoding(charSet.ToUpper());
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                }
            }
            #endregion

            // Falls back to Encoding.Default when the header names no charset or an unknown one. A
            // charset given only in a meta tag is not read.
            return encoding;
        }


        #region 通过响应流输出结果

        /// <summary>
        /// 将响应流全部读入内存
        /// </summary>
        /// <param name="stream"></param>
        static byte[] ReadInstreamIntoMemory(Stream stream)
        {
            // Reads in 16 KB chunks until Read returns 0. Only readCount bytes are copied each
            // time, because Read may fill less than the whole buffer.
            int bufferSize = 16384; //16KB
            byte[] buffer = new byte[bufferSize];
            int readCount; //实际读取的字节数
            MemoryStream output = new MemoryStream();

            while (true)
            {
                readCount = stream.Read(buffer, 0, bufferSize);
                if (readCount <= 0)
                {
                    break;
                }
                output.Write(buffer, 0, readCount);
            }
            // ToArray copies just the written bytes, so the array length equals the body length.
            return output.ToArray();
        }


        #endregion

    }
}
