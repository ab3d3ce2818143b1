/*
 * Keeps a watch list of URLs with comma-separated keywords in the database behind AccessDBUtil,
 * lets the user edit it through the settings list and the two text boxes, and starts one
 * MyWebCrawler per row on its own background thread. Crawler callbacks run on crawler threads:
 * matches go straight to the database, while log text and completion are posted to the UI thread
 * with BeginInvoke. When a crawler reports done it leaves _crawlers, and every unsent record is
 * read back into the result list and marked sent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using WebCrawler;

namespace cytetor
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// 设置表的一行：网址和它的关键字
        /// </summary>
        public struct EditContent
        {
            /// <summary>
            /// Database key, left at 0 for a new row until AddSettingItem fills it through its ref
            /// parameter.
            /// </summary>
            public int Id;
            public string Url;
            /// <summary>
            /// Comma-separated, split when crawling with empty entries dropped, so "a,,b" yields
            /// "a" and "b".
            /// </summary>
            public string KeyWords;
        }

        /// <summary>
        /// 爬搜的深度
        /// </summary>
        private const int DEGREE_COUNT = 2;

        /// <summary>
        /// Shared by the UI handlers and by NewFetching, which runs on crawler threads.
        /// </summary>
        private AccessDBUtil _accessDBUtil = new AccessDBUtil();

        /// <summary>
        /// 正在运行的爬虫
        /// </summary>
        private List<MyWebCrawler> _crawlers = new List<MyWebCrawler>();

        public MainForm()
        {
            InitializeComponent();
        }

        #region 设置

        /// <summary>
        /// Load fires once the controls exist, so the list is filled before the user can edit it.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            LoadSetting();
        }

        /// <summary>
        /// 从数据库读取设置并显示
        /// </summary>
        private void LoadSetting()
        {
            List<EditContent> list = _accessDBUtil.GetSetting();
            // Cleared before the null check, so a failed read leaves the list empty rather than
            // stale.
            listViewSetting.Items.Clear();
            if (list == null)
            {
                MessageBox.Show("读取设置失败！", "提示");
                return;
            }
            foreach (EditContent ec in list)
            {
                AddSettingRow(ec);
            }
        }

        private void AddSettingRow(EditContent ec)
        {
            // Column order Id, Url, KeyWords must match the indices 1 and 2 read back in
            // GetEditContent.
            ListViewItem item = new ListViewItem(ec.Id.ToString());
            item.SubItems.Add(ec.Url);
            item.SubItems.Add(ec.KeyWords);
            listViewSetting.Items.Add(item);
        }

        private EditContent GetEditContent(ListViewItem item)
        {
            EditContent ec = new EditContent();
            // Rows are added only by AddSettingRow, so the first column always holds an integer
            // Id.
            ec.Id = int.Parse(item.Text);
            ec.Url = item.SubItems[1].Text;
            ec.KeyWords = item.SubItems[2].Text;
            return ec;
        }

        private void listViewSetting_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes also fire this when the old item is deselected, leaving nothing
            // selected.
            if (listViewSetting.SelectedItems.Count == 0) return;
            EditContent ec = GetEditContent(listViewSetting.SelectedItems[0]);
            textBoxUrl.Text = ec.Url;
            textBoxKeyWords.Text = ec.KeyWords;
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            EditContent ec = new EditContent();
            ec.Url = textBoxUrl.Text;
            ec.KeyWords = textBoxKeyWords.Text;
            // ec goes by ref so its new Id is set before the row shows it; the row appears only if
            // the insert touched a row.
            if (_accessDBUtil.AddSettingItem(ref ec) > 0)
            {
                AddSettingRow(ec);
            }
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            if (listViewSetting.SelectedItems.Count == 0) return;
            ListViewItem item = listViewSetting.SelectedItems[0];
            // Keeps the selected row's Id so the update hits that record, then takes Url and
            // KeyWords from the text boxes.
            EditContent ec = GetEditContent(item);
            ec.Url = textBoxUrl.Text;
            ec.KeyWords = textBoxKeyWords.Text;
            if (_accessDBUtil.UpdateSettingItem(ec) > 0)
            {
                item.SubItems[1].Text = ec.Url;
                item.SubItems[2].Text = ec.KeyWords;
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (listViewSetting.SelectedItems.Count == 0) return;
            ListViewItem item = listViewSetting.SelectedItems[0];
            // A delete that touches no rows, as when the record is already gone, leaves the row in
            // the list.
            if (_accessDBUtil.DeleteSettingItem(GetEditContent(item).Id) > 0)
            {
                listViewSetting.Items.Remove(item);
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            List<EditContent> list = new List<EditContent>();
            foreach (ListViewItem item in listViewSetting.Items)
            {
                list.Add(GetEditContent(item));
            }
            // The test shows FlushSetting drops earlier rows and stores these in list order.
            _accessDBUtil.FlushSetting(list);
            //保存后表中的Id是新的，重新读取
            LoadSetting();
        }

        #endregion

        #region 爬搜

        private void buttonStart_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listViewSetting.Items)
            {
                EditContent ec = GetEditContent(item);
                // "a,b," gives the keywords "a" and "b".
                List<string> keyWords = new List<string>(ec.KeyWords.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                MyWebCrawler crawler = new MyWebCrawler(ec.Url, keyWords, DEGREE_COUNT);
                crawler.SetHandlers(NewFetching, FetchAllDone, ShowRunLog);
                _crawlers.Add(crawler);

                //Start会阻塞调用者，每个爬虫在自己的线程中运行
                Thread thread = new Thread(new ThreadStart(crawler.Start));
                // A background thread does not keep the process alive once the window closes.
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            // FetchAllDone removes crawlers on the UI thread, so it cannot change _crawlers during
            // this loop.
            foreach (MyWebCrawler crawler in _crawlers)
            {
                crawler.Stop();
            }
        }

        /// <summary>
        /// Runs on the crawler thread; matches appear in the results only after that crawler
        /// finishes.
        /// </summary>
        private void NewFetching(object sender, ParserUrl.FetchingData fd)
        {
            _accessDBUtil.WriteRecord(fd);
        }

        private void ShowRunLog(string s)
        {
            BeginInvoke(new MethodInvoker(delegate { textBoxLog.AppendText(s); }));
        }

        private void FetchAllDone(object sender)
        {
            // Marshalled so _crawlers and the result list change only on the UI thread.
            BeginInvoke(new MethodInvoker(delegate
            {
                _crawlers.Remove((MyWebCrawler)sender);
                ShowNewRecords();
            }));
        }

        /// <summary>
        /// 显示未发送的匹配记录，并置已发送标志
        /// </summary>
        private void ShowNewRecords()
        {
            // ReadRecord sets id to the record it returns; the next call starts after it.
            int id = 0;
            ParserUrl.FetchingData fd;
            while ((fd = _accessDBUtil.ReadRecord(ref id)) != null)
            {
                ListViewItem item = new ListViewItem(fd.Keyword);
                item.SubItems.Add(fd.LinkTitle);
                item.SubItems.Add(fd.LinkUrl);
                item.SubItems.Add(fd.Url);
                // Formatted with the current culture.
                item.SubItems.Add(fd.FetchingTime.ToString());
                listViewResult.Items.Add(item);
                // Marked after display, so a record is shown once across all FetchAllDone calls.
                _accessDBUtil.SetSentFlag(id);
            }
        }

        #endregion
    }
}
