/*
 * Two string helpers for the crawler. CheckUrl turns a start address into the base URL plus the
 * prefix that decides which found links are in scope. Normalize rewrites each found link so that
 * equal pages give one key. CheckUrl runs once, in the MyWebCrawler constructor, and Normalize
 * runs for each link in ParserUrl.ParseFetchMethod.
 */
using System;

namespace WebCrawler
{
    class UrlHelper
    {
        public static void CheckUrl(ref string url, ref string domain)
        {
            // The scheme is taken off here and put back below, so an https address keeps it.
            string scheme = "http://";
            if (url.ToLower().StartsWith("http://"))
            {
                url = url.Substring(7);
            }
            else if (url.ToLower().StartsWith("https://"))
            {
                scheme = "https://";
                url = url.Substring(8);
            }

            bool hasPostfix = false;
            string postfix = string.Empty;
            // A trailing slash or backslash is removed for the tests below and added back to both
            // outputs. TrimEnd removes repeated slashes, but only one is restored.
            if (url.EndsWith("/"))
            {
                hasPostfix = true;
                url = url.TrimEnd(new char[] { '/' });

                postfix = "/";
            }
            else if (url.EndsWith(@"\"))
            {
                hasPostfix = true;
                url = url.TrimEnd(new char[] { '\\' });

                postfix = @"\";
            }

            // With no path, the host alone is the domain. A last segment containing a dot is
            // treated as a file and dropped from the domain. Otherwise the whole path counts as a
            // directory.
            if (url.IndexOf('/') == -1)
            {
                domain = url;
            }
            else if (url.Split('/')[url.Split('/').Length - 1].IndexOf('.') != -1)
            {
                int pos = url.LastIndexOf('/');

                domain = url.Substring(0, pos);
            }
            else
            {
                domain = url;
            }
            url = scheme + url;
            domain = scheme + domain;

            if (hasPostfix)
            {
                url += postfix;
                domain += postfix;
            }
        }


        public static void Normalize(string baseUri, ref string strUri)
        {
            //将&值替换掉
            strUri = strUri.Replace("&amp;", "&");

            //------------------------
            //二、统一为绝对URL
            //------------------------
            if (strUri.StartsWith("/"))
            {
                strUri = baseUri + strUri.Substring(1);
            }


            //------------------------
            //三、去掉?结尾
            //------------------------
            if (strUri.EndsWith("?"))
            {
                strUri = strUri.Substring(0, strUri.Length - 1);
            }

            //------------------------
            //四、统一为小写
            //------------------------
            strUri = strUri.ToLower();

            //------------------------
            //五、进行格式化
            //------------------------
            Uri uri = new Uri(strUri);
            // The whole address was lowered first, so paths that differ only in case give one key.
            strUri = uri.ToString();

            //可以修正一级链接，类似http:// ==>http://xx.com/这种
            int p=strUri.IndexOf("/",8);
            if (p == -1)
            {
                strUri =strUri+ '/';
            }

            //修正二级地址，类似http:// ==>http://xx.com/这种
            if(p!=-1 && strUri.EndsWith("/")==false && strUri.IndexOf(".",p)==-1 && strUri.IndexOf("?")==-1)
            {
                strUri = strUri + '/';
            }

            //忽略掉#后面的内容
            int pos = strUri.IndexOf("#");
            // The fragment names a place inside the same page, so it is dropped from the key.
            if (pos != -1)
            {
                strUri = strUri.Substring(0, pos);
            }

            //------------------------
            //六、进行多样地址处理
            //------------------------
            string[] defaultPages = { 
                                "index.html", 
                                "index.php", 
                                "index.asp",
                                "default.asp",
                                "default.aspx"
                              };

            foreach (string page in defaultPages)
            {
                if (strUri.ToLower().EndsWith("/" + page))
                {
                    // Stripping the default document makes "/index.html" and "/" the same key;
                    // only a whole file name is removed, and only the first that matches.
                    strUri = strUri.Substring(0, strUri.Length - page.Length);

                    //当检测到了文件链接，不需要再识别/结尾了
                    return ;
                }
            }
        }


    }
}
