using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace WebCrawler
{
    /// <summary>
    /// Start runs the dispatch loop on the calling thread. Each page is parsed on its own thread,
    /// with at most _maxThread at once.
    /// </summary>
    public class MyWebCrawler 
    {

        #region 外部访问方法

        /// <summary>
        /// 线程的最大数量
        /// </summary>
        private int _maxThread = 3;

        /// <summary>
        /// 代表当前工作线程数量
        /// </summary>
        public int CurrentThread;

        /// <summary>
        /// 代表爬到的链接的原始，用于筛范围
        /// </summary>
        private string _hostSigner;
        /// <summary>
        /// This is the lowered prefix a link must start with to be crawled, derived from the base
        /// URL by CheckUrl.
        /// </summary>
        public string HostSigner
        {
            get { return _hostSigner; }
        }

        /// <summary>
        /// 基础链接
        /// </summary>
        private string _baseUrl;
        public string BaseUrl
        {
            get { return _baseUrl; }
        }

        /// <summary>
        /// 线程是否应该停止
        /// </summary>
        private bool _bExit;

        /// <summary>
        /// 待爬页面的队列
        /// </summary>
        public Queue UrlQueue;

        /// <summary>
        /// 深度信息，以约定的深度上线为界限
        /// </summary>
        public int DegreeCount;

        /// <summary>
        /// 单元节点类，这个是队列的单元
        /// </summary>
        public class QueueItem
        {
            /// <summary>
            /// 代表一个链接的原始地址
            /// </summary>
            private string url;
            /// <summary>
            /// 获取链接的原始地址
            /// </summary>
            public string Url
            {
                get { return url; }
            }

            /// <summary>
            /// 网络地址的深度
            /// </summary>
            private int degree;
            /// <summary>
            /// 网络地址的深度
            /// </summary>
            public int Degree
            {
                get { return degree; }
            }

            /// <summary>
            /// 构造方法
            /// </summary>
            /// <param name="sUrl"></param>
            /// <param name="iDegree"></param>
            public QueueItem(string sUrl, int iDegree)
            {
                url = ConvertUrl(sUrl);
                degree = iDegree;
            }

            /// <summary>
            /// 对于没有结尾是/的字符串进行强制加/修正
            /// </summary>
            /// <param name="url"></param>
            /// <returns></returns>
            private string ConvertUrl(string url)
            {
                // An address with a query string is kept as it is, so no slash lands in a value.
                if (!url.EndsWith("/") && url.IndexOf('?') == -1)
                {
                    //使用很多忽略后缀的形式是不优秀写法，比如http://www.kindeditor.net这里没有/结尾，最好使用判断文件后缀的形式
                    string[] array = url.Split('/');
                    int len = array.Length;
                    
                    if (array[len - 1].StartsWith(".") || array[len - 1].EndsWith("."))
                    {
                        url += '/';
                    }
                    else if (array[len - 1].IndexOf('.') == -1)
                    {
                        url += '/';
                    }
                }
                return url;
            }
        }

        /// <summary>
        /// 以hash表的方式处理Url的方式
        /// </summary>
        public Hashtable UrlHash;

        /// <summary>
        /// 关键字list
        /// </summary>
        private List<string> _keywords;
        public List<string> KeyWords
        {
            get
            {
                return _keywords;
            }
        }

        /// <summary>
        /// 爬搜过程中，接收到信息后的行动
        /// </summary>
        private event ParserUrl.NewFetchingEventHandler NewFetching;

        /// <summary>
        /// 结束爬搜的信息
        /// </summary>
        /// <param name="sender"></param>
        public delegate void FetchingAllDoneEventHandler(object sender);
        private event FetchingAllDoneEventHandler FetchAllDone;

        /// <summary>
        /// 显示运行过程中的log信息
        /// </summary>
        /// <param name="s"></param>
        public delegate void ShowRunLogEventHandler(string s);
        private event ShowRunLogEventHandler ShowRunLog;

        #endregion


        /// <summary>
        /// 进行构造，采用不扫描email的方式进行
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="keyWords"></param>
        /// <param name="iDegreeCount"></param>
        public MyWebCrawler(string baseUrl, List<string> keyWords, int iDegreeCount)
        {
            _bExit = false;

            UrlHash = new Hashtable();
            UrlQueue = new Queue();

            _baseUrl = baseUrl;
            _keywords = keyWords;
            DegreeCount = iDegreeCount;

            //记录爬搜的链接权限，爬搜的权限Host特征值
            UrlHelper.CheckUrl(ref _baseUrl, ref _hostSigner);
        }

        /// <summary>
        /// 析构方法
        /// </summary>
        ~MyWebCrawler()
        {
            _bExit = false;
            // The finalizer runs on the finalizer thread, and the fields it clears may already
            // have been finalized.
            UrlHash.Clear();
            UrlQueue.Clear();
            UrlQueue.TrimToSize();
        }

        /// <summary>
        /// 设置响应对象
        /// </summary>
        public void SetHandlers(    ParserUrl.NewFetchingEventHandler newFetching, 
                                    FetchingAllDoneEventHandler fetchAllDone, 
                                    ShowRunLogEventHandler showRunLog
                                )
        {
            NewFetching += newFetching;
            FetchAllDone += fetchAllDone;
            ShowRunLog += showRunLog;
        }

        /// <summary>
        /// 进行爬搜起步
        /// </summary>
        public void Start()
        {
            // The root is marked as seen before it is queued, so a page that links back to the
            // base URL does not enqueue it again.
            UrlHash[_baseUrl] = "true";

            UrlQueue.Enqueue(new QueueItem(_baseUrl, 0));

            while (!_bExit)
            {
                // The loop ends only when no worker is running and nothing is queued. A running
                // worker may still enqueue links, so an empty queue alone just waits.
                if (CurrentThread == 0 && UrlQueue.Count == 0)
                {
                    break;
                }
                else if(UrlQueue.Count == 0)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                else if (CurrentThread < _maxThread)
                {
                    // The queue is read under the same lock the workers take when they enqueue.
                    QueueItem queueItem;
                    lock (UrlQueue)
                    {
                        queueItem = (QueueItem)UrlQueue.Dequeue();
                    }
                    // ShowRunLog, NewFetching and FetchAllDone are invoked without null checks, so
                    // SetHandlers must be called before Start.
                    ShowRunLog("正在处理" + queueItem.Degree + "级链接:" + queueItem.Url + "\r\n");

                    ParserUrl parserUrl = new ParserUrl(queueItem, this);
                    // Handlers are copied at the moment each worker is created, so handlers added
                    // later reach only workers created after that.
                    parserUrl.NewFetching +=NewFetching;

                    Thread newThread = new Thread(new ThreadStart(parserUrl.GetLinksFromUrl));
                    newThread.Start();
                }
                else
                {
                    Console.WriteLine("休眠主线程，当前线程数量为: " + CurrentThread);
                    // When all slots are busy, the loop waits a full TimeOut, the same value used
                    // as the request timeout.
                    Thread.Sleep(TimeOut);
                }

                Thread.Sleep(500);
            }

            //监视线程的状态
            if (CurrentThread != 0)
            {
                ShowRunLog("正在停止根链接" + _baseUrl + "的所有线程\r\n");

                // After Stop, no new workers start, but running ones are awaited until each
                // finally block has decremented the count.
                while (CurrentThread != 0)
                {
                    Thread.Sleep(500);
                }
            }
            ShowRunLog("根链接" + _baseUrl  + "的所有子链接处理完毕\r\n");
            
            FetchAllDone(this);
        }


        /// <summary>
        /// 外部调用是否需要停止
        /// </summary>
        public void Stop()
        {
            // This only sets a flag that Start reads on its next pass. The flag is not volatile,
            // and work already started is not cancelled.
            _bExit = true;
        }

        /// <summary>
        /// 线程最大等待时间
        /// </summary>
        public int TimeOut = 20000;
    }
}
