using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace C2Common
{
    /// <summary>
    /// 常用的用于处理 Html 文档的工具方法。
    /// </summary>
    public class CHtmlHelpers
    {
        #region 判断输入的字符串是否为 Word 模板编辑器的标签
        /// <summary>Word 模板编辑器里正文域的正则表达式对象。</summary>
        private static volatile Regex m_fieldsDetectorRegex = null;

        /// <summary>
        /// 判断输入的标签值是否是正文域、循环开始节、循环结束节标签。
        /// </summary>
        public static bool IsPlaceholderTag(string strTagValue)
        {
            // Two threads may both see null here and each build a Regex; the last write wins, and
            // either object gives the same result, so no lock is used.
            if (null == m_fieldsDetectorRegex)
            {
                string strPattern = @"(?<groupField>id=C2Field[^<>]*?)|(?<groupRtOpen>id=C2RTOpen[^<>]*?)|(?<groupRtClose>id=C2RTClose[^<>]*?)";
                m_fieldsDetectorRegex = new Regex(strPattern, RegexOptions.IgnoreCase);
            }
            Match matchFields = m_fieldsDetectorRegex.Match(strTagValue);
            if (matchFields != null && matchFields.Success)
            {
                Group groupField = matchFields.Groups["groupField"];
                Group groupRtOpen = matchFields.Groups["groupRtOpen"];
                Group groupRtClose = matchFields.Groups["groupRtClose"];
                // One successful match means one of the three alternatives matched, so any of the
                // groups succeeding is enough. The id value must follow "id=" directly, with no
                // quotes or spaces.
                if ((groupField != null && groupField.Success)
                    || (groupRtOpen != null && groupRtOpen.Success)
                    || (groupRtClose != null && groupRtClose.Success))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 提取 Html 里面的内容
        /// <summary>从 Html 字符串里提取出 &lt;Body&gt; ~ &lt;/Body&gt; 之间的字符串。</summary>
        public static string ExtractHtmlBody(string strHtml)
        {
            Group groupHeadEndTag, bodyEndTag;
            // This matches the first "<body ...>" tag, so the body text starts right after its
            // closing '>'. For example, "<html><body>hi</body>" gives a start of 6 + 6 = 12, an
            // end of 14, and the result "hi".
            groupHeadEndTag = FindHtmlTag("body", strHtml);
            bodyEndTag = FindHtmlTag("/body", strHtml);

            int iTextFrom = -1;
            int iTextEnd = -1;
            if (null != groupHeadEndTag)
                iTextFrom = groupHeadEndTag.Index + groupHeadEndTag.Length;
            if (null != bodyEndTag)
                iTextEnd = bodyEndTag.Index;

            // Covers a missing start tag, a missing end tag, or "</body>" appearing before
            // "<body>". In each case the whole input comes back unchanged, so callers cannot tell
            // a failed extraction from a successful one by the result alone.
            if (-1 == iTextFrom || -1 == iTextEnd || iTextEnd < iTextFrom)
            {
                // 计算失败，返回原始文本。
                return strHtml;
            }

            string strHtmlBody = strHtml.Substring(iTextFrom, iTextEnd - iTextFrom);
            return strHtmlBody;
        }

        /// <summary>从 Html 字符串里提取出 &lt;Body&gt; ~ &lt;/Body&gt; 之间的字符串。</summary>
        /// <param name="bKeepBodyStyle">是否保留 &lt;body&gt; 标签里的 style。
        /// 由于提取出来的正文一般会在其他环境里显示，所以对于在 body 标签里定义的 style 需要做特殊处理：
        /// 用一个带有该 style 的 DIV 包住正文。
        /// </param>
        public static string ExtractHtmlBody(string strHtml, bool bKeepBodyStyle)
        {
            // The tag is found again here because the one-argument overload returns only the text,
            // not where the tag was.
            Group groupHeadStartTag = FindHtmlTag("body", strHtml);
            string extractResult = ExtractHtmlBody(strHtml);

            if (bKeepBodyStyle
                && false == string.IsNullOrEmpty(extractResult)
                && null != groupHeadStartTag)
            {
                // 获取 body 标签里的 style 属性
                Match m = Regex.Match(groupHeadStartTag.Value, @"style\s*=\s*['""]{1}[^'""<>]*?['""]{1}");
                if (m.Success)
                {
                    extractResult = "<DIV " + m.Value + ">" + extractResult + "</DIV>";
                }
            }
            return extractResult;
        }

        /// <summary>
        /// 从 Html 字符串里提取出 &lt;Body&gt; ~ &lt;/Body&gt; 之间的字符串。
        /// 同时提取出正文之前的字符串（Top Reminder）和正文之后的字符串（Bottom Reminder）。
        /// </summary>
        /// <param name="strTopReminder">传出。提取出的 头部 字符串。</param>
        /// <param name="strBottomReminder">传出。提取出的 尾部 字符串。</param>
        /// <returns>如果无法定位正文部分，会直接返回 strHtml 原始文本。</returns>
        public static string ExtractHtmlBody(string strHtml, out string strTopReminder, out string strBottomReminder)
        {
            Group groupHeadEndTag, bodyEndTag;
            groupHeadEndTag = FindHtmlTag("body", strHtml);
            bodyEndTag = FindHtmlTag("/body", strHtml);

            int iTextFrom = -1;
            int iTextEnd = -1;
            if (null != groupHeadEndTag)
                iTextFrom = groupHeadEndTag.Index + groupHeadEndTag.Length;
            if (null != bodyEndTag)
                iTextEnd = bodyEndTag.Index;

            if (-1 == iTextFrom || -1 == iTextEnd || iTextEnd < iTextFrom)
            {
                // 计算失败，返回原始文本。
                strTopReminder = "";
                strBottomReminder = "";
                return strHtml;
            }

            // 保存反馈结果
            strTopReminder = strHtml.Substring(0, iTextFrom);
            strBottomReminder = strHtml.Substring(iTextEnd);
            string strHtmlBody = strHtml.Substring(iTextFrom, iTextEnd - iTextFrom);
            return strHtmlBody;
        }

        /// <summary>
        /// 提取指定的 Html 标签的 Group 对象实例。
        /// 可用其 Index、Length 来获得该标签在整个字符串中的位置。
        /// </summary>
        public static Group FindHtmlTag(string strTag, string strHtml)
        {
            try
            {
                // 定义 HTML 表达式
                string strRegex = string.Format(@"<\s*{0}[^<>]*?>", strTag);
                Regex reg = new Regex(strRegex, RegexOptions.IgnoreCase);
                // 匹配 HTML 标签
                Match m = reg.Match(strHtml);
                if (false == m.Success)
                {
                    return null;
                }
                else
                {
                    if (m.Groups.Count > 0)
                    {
                        return m.Groups[0];
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion

        #region 编码、解码 Html
        /// <summary>
        /// 把指定的字符串里,"&amp;"、 &lt;、 &gt; 这三个符号编码成可以在 HTML 文档里显示的实体字符。
        /// </summary>
        public static string EscapeHtmlEntities(string strSourceText)
        {
            // '&' must be replaced first. Otherwise the '&' in the "&lt;" and "&gt;" produced
            // below would be escaped again into "&amp;lt;".
            strSourceText = strSourceText.Replace("&", "&amp;");
            strSourceText = strSourceText.Replace("<", "&lt;");
            strSourceText = strSourceText.Replace(">", "&gt;");
            return strSourceText;
        }

        /// <summary>
        /// 把指定的字符串里大于 '~' 的字符都编码成 HTML 实体符号
        /// </summary>
        public static string EncodeHtmlEntities(string strHtml, bool bHexHtmlEntities)
        {
            StringBuilder bufSb = new StringBuilder();
            for (int i = 0; i < strHtml.Length; i++)
            {
                char chrText = strHtml[i];
                // Every character up to '~' (0x7E), including control characters and '<', passes
                // through unchanged. Each character above it is encoded on its own, a surrogate
                // pair as one. For example, 'é' (233) becomes "&#xE9;" or "&#233;".
                if (chrText <= '~')
                    bufSb.Append(chrText);
                else
                {
                    int iCodeChar = char.IsSurrogatePair(strHtml, i) ? char.ConvertToUtf32(strHtml, i++) : chrText;
                    if (bHexHtmlEntities)
                        bufSb.AppendFormat("&#x{0};", iCodeChar.ToString("X"));
                    else
                        bufSb.AppendFormat("&#{0};", iCodeChar.ToString());
                }
            }
            return bufSb.ToString();
        }
        #endregion

        #region 处理 Html 图片路径
        /// <summary>
        /// 提取出指定的 Html 文本里所有 src 属性里的路径。
        /// </summary>
        public static IList<string> ExtractAllImagesPath(string strHtml)
        {
            IList<string> retList = new List<string>();
            // Only double-quoted src values are found, on any tag, not just img. The lookbehind
            // and lookahead keep the quotes out of the match value.
            string regexImgSrc = @"(?<=src\s*=\s*"")[^""]*?(?="")";
            Regex rx = new Regex(regexImgSrc, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);  //匹配img的Src的相对路径
            MatchCollection mc = rx.Matches(strHtml);
            if (null == mc || mc.Count == 0)
                return retList;

            foreach (Match m in mc)
            {
                retList.Add(m.Value);
            }
            return retList;
        }

        /// <summary>
        /// 把路径数组转换为绝对路径。
        /// </summary>
        /// <param name="paths">要转换的路径数组。</param>
        /// <param name="strBasePath">基础路径。</param>
        /// <returns>返回一个字典表，键值是原本的路径，值是绝对路径。</returns>
        public static IDictionary<string, string> ChangePathsToAbsolute(IEnumerable<string> paths, string strBasePath)
        {
            IDictionary<string, string> retDictionary = new Dictionary<string, string>();
            foreach (string p in paths)
            {
                // A rooted path maps to itself. If paths repeats an entry, it collapses into one
                // dictionary key.
                if (Path.IsPathRooted(p))
                {
                    retDictionary[p] = p;
                }
                else
                {
                    retDictionary[p] = Path.Combine(strBasePath, p);
                }
            }
            return retDictionary;
        }

        /// <summary>
        /// 遍历 Html 显示文本里的 img 标签的 src 路径（绝对路径），把这个路径改成相对路径。
        /// </summary>
        public static String ReplaceImagesPathToRelative(string strHtml, string strRelativePath)
        {
            string regexImgSrc = @"(?<=src\s*=\s*"")[^""]*?(?="")";
            Regex rx = new Regex(regexImgSrc, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);  //匹配img的Src的相对路径
            MatchCollection mc = rx.Matches(strHtml);
            if (null == mc || mc.Count <= 0)
                return strHtml;

            // How far the text has moved since the matches were found.
            int iShift = 0;
            foreach (Match m in mc)
            {
                string strSrc = m.Value;
                // Only the file name is kept. Any folder in the original src is dropped before the
                // new relative folder is put in front.
                string strFileName = Path.GetFileName(strSrc);
                // Leading and trailing slashes are trimmed, so Path.Combine never treats the
                // folder as rooted. Trimming again on each pass leaves the value unchanged after
                // the first time.
                strRelativePath = strRelativePath.Trim('\\', '/');
                string strNewPath = Path.Combine(strRelativePath, strFileName);
                // Only the matched attribute is replaced, so a path that is already rewritten or
                // that holds this one is left alone.
                strHtml = strHtml.Remove(m.Index + iShift, m.Length).Insert(m.Index + iShift, strNewPath);
                iShift += strNewPath.Length - m.Length;
            }
            return strHtml;
        }

        /// <summary>
        /// 遍历 Html 显示文本里的 img 标签的 src 路径（相对路径），把这个路径改成绝对路径。
        /// </summary>
        public static String ReplaceImagesPathToAbsolute(string strHtml, string strBaseUrl)
        {
            string regexImgSrc = @"(?<=src\s*=\s*"")[^""]*?(?="")";
            Regex rx = new Regex(regexImgSrc, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);  //匹配img的Src的相对路径
            MatchCollection mc = rx.Matches(strHtml);
            if (null == mc || mc.Count <= 0)
                return strHtml;

            // How far the text has moved since the matches were found.
            int iShift = 0;
            foreach (Match m in mc)
            {
                string strSrc = m.Value;
                if (strSrc.StartsWith(@"file:///"))
                {
                    Uri uriSrc = new Uri(strSrc);
                    strSrc = uriSrc.LocalPath;
                }
                // strBaseUrl is taken as a file path, and its directory part is used as the base.
                string strBasePath = Path.GetDirectoryName(strBaseUrl);
                string strAbsolutePath = Path.Combine(strBasePath, strSrc);
                strHtml = strHtml.Remove(m.Index + iShift, m.Length).Insert(m.Index + iShift, strAbsolutePath);
                iShift += strAbsolutePath.Length - m.Length;
            }
            return strHtml;
        }

        /// <summary>
        /// 把 Html 文本里的外部图片删除，如，网站图片
        /// </summary>
        public static String RemoveWebImage(string strHtml)
        {
            // This matches the whole img tag whose quoted src begins with "http", which also
            // covers "https". The empty string replaces the full tag.
            string regexImgSrc = @"(<img[^<>]*?src\s*?=\s*?[""']http[^<>]*?>)";
            Regex rx = new Regex(regexImgSrc, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);  //匹配src为http开头的img标签
            MatchCollection mc = rx.Matches(strHtml);
            if (null == mc || mc.Count <= 0)
                return strHtml;

            foreach (Match m in mc)
            {
                string strSrc = m.Value;
                if (strSrc.Length == 0)
                    continue;

                if (strSrc.StartsWith(@"file:///"))
                {
                    Uri uriSrc = new Uri(strSrc);
                    strSrc = uriSrc.LocalPath;
                }
                strHtml = strHtml.Replace(strSrc, "");
            }
            return strHtml;
        }
        #endregion
    }
}
