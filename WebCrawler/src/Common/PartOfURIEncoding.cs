using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace WebCrawler.Common
{
    /// <summary>
    /// 对于URI中的一部分字符串进行编码的操作类
    /// </summary>
    public static class PartOfURIEncoding
    {
        /// <summary>
        /// 判断是否需要编码
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool NeedEncoding(string url)
        {
            // True when some character takes more than one byte in GB2312, so a plain ASCII URL
            // is returned unchanged.
            return Encoding.GetEncoding("gb2312").GetByteCount(url) != url.Length;
        }

        /// <summary>
        /// 进行相应的编码
        /// </summary>
        /// <param name="url"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string SetUrlEncoding(string url, Encoding encoding)
        {
            if (!NeedEncoding(url))
            {
                return url;
            }

            Uri _Uri = new Uri(url);
            StringBuilder uriStr = new StringBuilder();

            //获取目录信息
            string[] Segments = _Uri.Segments;  //获取目录信息        

            uriStr.Append(_Uri.Scheme);   //提取模式, 如：http   
            uriStr.Append("://");
            uriStr.Append(_Uri.Host);    //提取主机名  

            // The port is written only when it is not 80, so an https URL on 443 gets an explicit
            // ":443".
            if (_Uri.Port != 80)
            {
                uriStr.Append(":");
                uriStr.Append(_Uri.Port);
            }    //提取端口号  

            //编码
            for (int i = 0; i < Segments.Length; i++)
            {
                string item = Segments[i];
                bool isEndsWith = item.EndsWith("/");

                if (isEndsWith)
                {
                    item = item.Remove(item.Length - 1, 1);
                }

                // Segments come already escaped as UTF-8, so each is decoded before it is encoded.
                // Each segment is encoded without its trailing slash, then the slash is restored,
                // so separators are not percent-escaped. The root segment "/" becomes an empty
                // string plus "/".
                uriStr.Append(HttpUtility.UrlEncode(HttpUtility.UrlDecode(item), encoding));

                if (isEndsWith)
                {
                    uriStr.Append('/');
                }
            }

            //取参数
            string query = _Uri.Query;
            if (!string.IsNullOrEmpty(query))
            {
                query = query.Remove(0, 1);
                // The query is split first and each key and value decoded after, so an encoded "&"
                // or "=" inside a value stays part of it.
                string[] queryArray = query.Split('&');
                if (queryArray.Length > 0)
                {
                    uriStr.Append('?');

                    for (int i = 0; i < queryArray.Length; i++)
                    {
                        string item = queryArray[i];
                        int index = item.IndexOf('=');
                        if (index > -1)
                        {

                            string key = HttpUtility.UrlDecode(item.Substring(0, index));
                            string value = HttpUtility.UrlDecode(item.Substring(index + 1));

                            uriStr.Append(HttpUtility.UrlEncode(key, encoding));
                            uriStr.Append('=');
                            uriStr.Append(HttpUtility.UrlEncode(value, encoding));

                        }
                        else
                        {
                            // An item with no "=", such as a flag, is kept as it is.
                            uriStr.Append(HttpUtility.UrlEncode(HttpUtility.UrlDecode(item), encoding));
                        }

                        if (i < queryArray.Length - 1)
                        {
                            uriStr.Append('&');
                        }
                    }
                }
            }

            return uriStr.ToString();
        }
    }
}
