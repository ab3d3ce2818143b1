/*
 * Exercises AccessDBUtil against the database file beside the test binary, which the constructor
 * deletes so each test starts from a freshly created store. One test runs the watch list through
 * add, update, delete, read and flush; the other writes match records, including a duplicate, and
 * reads them back in order using the sent flag, also under changed cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using cytetor;
using WebCrawler;
using Xunit;

/// <summary>
/// Both tests share the one Data.mdb beside the program, so they stay in one class and run in turn.
/// </summary>
public class AccessDBUtilTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so the constructor's delete runs before each one.
    /// </summary>
    private AccessDBUtil _db = new AccessDBUtil();

    public AccessDBUtilTests()
    {
        // File.Delete does not throw when the file is missing, so the first run also works.
        File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data.mdb"));
    }

    private static MainForm.EditContent Item(string url, string keyWords)
    {
        MainForm.EditContent e = new MainForm.EditContent();
        e.Url = url;
        e.KeyWords = keyWords;
        return e;
    }

    [Fact]
    public void WatchListIsAddedUpdatedDeletedAndFlushed()
    {
        MainForm.EditContent a = Item("http://a.test/", "新闻*快报,天气");
        MainForm.EditContent b = Item("http://b.test/", "股票");
        // One row inserted, and the new Id comes back through the ref argument.
        Assert.Equal(1, _db.AddSettingItem(ref a));
        Assert.Equal(1, _db.AddSettingItem(ref b));
        Assert.NotEqual(a.Id, b.Id);

        a.KeyWords = "体育";
        Assert.Equal(1, _db.UpdateSettingItem(a));
        Assert.Equal(1, _db.DeleteSettingItem(b.Id));
        // The row is already gone, so zero rows are affected.
        Assert.Equal(0, _db.DeleteSettingItem(b.Id));

        List<MainForm.EditContent> list = _db.GetSetting();
        Assert.Single(list);
        Assert.Equal(a.Id, list[0].Id);
        Assert.Equal("http://a.test/", list[0].Url);
        Assert.Equal("体育", list[0].KeyWords);

        // Flush replaces the whole list, so the old Id of a is gone afterwards.
        Assert.True(_db.FlushSetting(new List<MainForm.EditContent> { Item("http://c.test/", "x"), Item("http://d.test/", "y") }));
        list = _db.GetSetting();
        Assert.Equal(new[] { "http://c.test/", "http://d.test/" }, list.ConvertAll(e => e.Url).ToArray());
        Assert.DoesNotContain(list, e => e.Id == a.Id);
    }

    private static ParserUrl.FetchingData Match(string keyword, string url, string linkUrl, string title)
    {
        ParserUrl.FetchingData fd = new ParserUrl.FetchingData();
        fd.Keyword = keyword;
        fd.Url = url;
        fd.LinkUrl = linkUrl;
        fd.LinkTitle = title;
        fd.FetchingTime = new DateTime(2026, 12, 13, 10, 30, 0);
        return fd;
    }

    [Fact]
    public void MatchesAreRecordedOnceAndReadUntilSent()
    {
        _db.WriteRecord(Match("新闻*快报", "http://a.test/", "http://a.test/news/", "今日新闻快报"));
        // The same match again is stored once, as the second read below finds the next keyword
        // instead.
        _db.WriteRecord(Match("新闻*快报", "http://a.test/", "http://a.test/news/", "今日新闻快报"));
        // The same keyword with this page found as a link elsewhere counts as recorded too.
        _db.WriteRecord(Match("新闻*快报", "http://a.test/news/", "", ""));
        _db.WriteRecord(Match("秘密", "http://a.test/deep/", "", ""));

        int id = 0;
        ParserUrl.FetchingData fd = _db.ReadRecord(ref id);
        Assert.Equal("新闻*快报", fd.Keyword);
        Assert.Equal("http://a.test/", fd.Url);
        Assert.Equal("http://a.test/news/", fd.LinkUrl);
        Assert.Equal("今日新闻快报", fd.LinkTitle);
        Assert.Equal(new DateTime(2026, 12, 13, 10, 30, 0), fd.FetchingTime);
        _db.SetSentFlag(id);

        // Starting from the first record's id, the read returns a later record.
        int second = id;
        fd = _db.ReadRecord(ref second);
        Assert.Equal("秘密", fd.Keyword);
        Assert.Equal("http://a.test/deep/", fd.Url);
        Assert.NotEqual(id, second);
        _db.SetSentFlag(second);

        // Both records are marked sent, so nothing is left to read.
        Assert.Null(_db.ReadRecord(ref id));

        // A record written under other regional settings is still read, then the next one.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // Written under one culture and read under another whose date and number formats differ.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        _db.WriteRecord(Match("天气", "http://a.test/w/", "", ""));
        _db.WriteRecord(Match("股票", "http://a.test/s/", "", ""));
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("天气", _db.ReadRecord(ref id).Keyword);
            _db.SetSentFlag(id);
            // The first record was marked sent, so the read moves on to the next.
            Assert.Equal("股票", _db.ReadRecord(ref id).Keyword);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
