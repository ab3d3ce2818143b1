/*
 * Runs a real crawl against an HttpListener on loopback that serves a fixed set of pages, then
 * checks which keyword matches were reported, which URLs were requested, and that completion was
 * signalled once before Start returned. The second test checks that SetUrlEncoding percent-encodes
 * non-ASCII path and query text in the given encoding, leaves ASCII text alone and keeps escapes
 * already present, in lower case.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WebCrawler;
using WebCrawler.Common;
using Xunit;

public class WebCrawlerTests
{
    private static int[] FreePorts()
    {
        // Port 0 lets the system pick; both listeners are held at once so the two ports differ,
        // then freed for HttpListener.
        TcpListener a = new TcpListener(IPAddress.Loopback, 0), b = new TcpListener(IPAddress.Loopback, 0);
        a.Start();
        b.Start();
        int[] ports = { ((IPEndPoint)a.LocalEndpoint).Port, ((IPEndPoint)b.LocalEndpoint).Port };
        a.Stop();
        b.Stop();
        return ports;
    }

    [Fact]
    public void CrawlReportsMatchesWithinDepthAndHost()
    {
        int[] ports = FreePorts();
        int port = ports[0], otherPort = ports[1];
        string site = "http://127.0.0.1:" + port + "/";
        Dictionary<string, string> pages = new Dictionary<string, string>();
        // The root links a relative page, another port, a javascript link and a query URL, to test
        // which are followed.
        pages["/"] = "<a href=\"/news/\">今日 新闻 快报</a> <a href=\"page1.html\">第一页</a>"
            + " <a href=\"http://127.0.0.1:" + otherPort + "/x.html\">外站新闻快报</a>"
            + " <a href=\"javascript:void(0)\">新闻快报</a> <a href=\"list?page=2\">第二页</a>";
        pages["/news/"] = "<a href=\"deep/\">更深</a>";
        pages["/page1.html"] = "<p>nothing</p>";
        pages["/news/deep/"] = "<p>秘密</p><a href=\"deeper.html\">最深</a>";
        pages["/news/deep/deeper.html"] = "<p>秘密</p>";

        List<string> requested = new List<string>();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(site);
        listener.Prefixes.Add("http://127.0.0.1:" + otherPort + "/");
        listener.Start();
        Thread server = new Thread(delegate()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    lock (requested) requested.Add(c.Request.Url.ToString());
                    string html;
                    // Unknown paths answer 404 with an empty body.
                    c.Response.StatusCode = pages.TryGetValue(c.Request.Url.AbsolutePath, out html) ? 200 : 404;
                    c.Response.ContentType = "text/html; charset=utf-8";
                    byte[] body = Encoding.UTF8.GetBytes("<html><body>" + (html ?? "") + "</body></html>");
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            }
            catch (Exception) { }
        });
        server.IsBackground = true;
        server.Start();

        List<ParserUrl.FetchingData> found = new List<ParserUrl.FetchingData>();
        int done = 0;
        // Depth 2 with three keywords; the last appears on no page.
        MyWebCrawler crawler = new MyWebCrawler(site, new List<string> { "新闻*快报", "秘密", "不存在" }, 2);
        crawler.SetHandlers(
            delegate(object sender, ParserUrl.FetchingData fd) { lock (found) found.Add(fd); },
            delegate(object sender) { done++; },
            delegate(string s) { });
        // Start blocks until the crawl ends, so the asserts need no waiting.
        crawler.Start();
        listener.Stop();

        Assert.Equal(1, done);
        found.Sort((x, y) => string.CompareOrdinal(x.Keyword, y.Keyword));
        Assert.Equal(2, found.Count);
        Assert.Equal("新闻*快报", found[0].Keyword);
        // A match in link text reports the page in Url and the link in LinkUrl and LinkTitle.
        Assert.Equal(site, found[0].Url);
        Assert.Equal(site + "news/", found[0].LinkUrl);
        Assert.Equal("今日 新闻 快报", found[0].LinkTitle);
        Assert.Equal("秘密", found[1].Keyword);
        Assert.Equal(site + "news/deep/", found[1].Url);
        // A match in page text leaves the link fields empty.
        Assert.Equal("", found[1].LinkUrl);
        Assert.Equal("", found[1].LinkTitle);

        Assert.Contains(site + "news/deep/", requested);
        // Query URLs on the same host are fetched.
        Assert.Contains(site + "list?page=2", requested);
        // Depth 2 stops at /news/deep/, so the page linked from it is never requested.
        Assert.DoesNotContain(site + "news/deep/deeper.html", requested);
        // A different port counts as another host and is never requested.
        Assert.DoesNotContain(requested, u => u.Contains(":" + otherPort + "/"));

        string https = "https://127.0.0.1:" + port + "/";
        // BaseUrl keeps the https scheme.
        Assert.Equal(https, new MyWebCrawler(https, new List<string>(), 2).BaseUrl);
    }

    [Fact]
    public void SetUrlEncodingEncodesPathAndQuery()
    {
        Encoding gb2312 = Encoding.GetEncoding("gb2312");
        Assert.Equal("http://www.example.com/%d0%c2%ce%c5/%c1%d0%b1%ed.html?key=%d6%d0%ce%c4",
            PartOfURIEncoding.SetUrlEncoding("http://www.example.com/新闻/列表.html?key=中文", gb2312));
        Assert.Equal("http://www.example.com/news/list.html?key=a",
            PartOfURIEncoding.SetUrlEncoding("http://www.example.com/news/list.html?key=a", gb2312));
        // Existing escapes and the query's & and = separators stay, with hex digits lowered.
        Assert.Equal("http://www.example.com/%d0%c2%ce%c5?q=a%26b%3dc&key=%d6%d0%ce%c4",
            PartOfURIEncoding.SetUrlEncoding("http://www.example.com/新闻?q=a%26b%3Dc&key=中文", gb2312));
    }
}
