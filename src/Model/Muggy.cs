/*
 * Fills MuggyList with gene profiles from two sources. The popular and recent gene lists arrive as
 * JSON arrays and are read with DataContractJsonSerializer. The user's own gene page arrives as
 * HTML and is read card by card with regular expressions. Both methods only append, so loading
 * further pages extends the list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace AlleTo.Model
{
    /// <summary>
    /// 音乐基因列表，保存已经读取的基因档案
    /// </summary>
    public class Muggy
    {
        /// <summary>
        /// 已读取的基因档案，按读取顺序排列
        /// </summary>
        public List<GeneInfo> MuggyList = new List<GeneInfo>();

        /// <summary>
        /// 添加热门或最新基因列表中一页的档案，回复是基因档案的JSON数组，无法解析时不添加
        /// </summary>
        /// <param name="reply">j_popular_gene或j_recent_gene的回复</param>
        public void AddNewMuggy(string reply)
        {
            try
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer s = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(List<GeneInfo>));
                // The reply is encoded as UTF-16, which the serializer detects from the bytes. Any
                // failure, a null reply included, is swallowed, and the list stays unchanged
                // because AddRange runs only after a full parse.
                using (System.IO.MemoryStream m = new System.IO.MemoryStream(System.Text.Encoding.Unicode.GetBytes(reply)))
                    MuggyList.AddRange((List<GeneInfo>)s.ReadObject(m));
            }
            catch
            {
            }
        }

        /// <summary>
        /// 添加个人基因页面（/muggy/mine）中的档案，每个档案是一个gene-card
        /// </summary>
        /// <param name="page">页面的HTML</param>
        public void AddPrivateMuggy(string page)
        {
            // Singleline lets the dot cross line breaks inside a card, and the lazy .*? ends each
            // match at the first </li> after the opening tag. A null page gives no matches.
            foreach (Match card in Regex.Matches(page ?? "", "<li id=[^>]*class=\"gene-card\">.*?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string gene = card.Value;
                GeneInfo info = new GeneInfo();
                // When a pattern does not match, Groups[1].Value is an empty string, so the card
                // is still added with that field empty.
                info.GeneID = Regex.Match(gene, "id=\"gid\" value=\"([^\"]+)\"").Groups[1].Value;
                info.NickName = Regex.Match(gene, "alt=\"([^\"]+)\"").Groups[1].Value;
                // The picture address is stored percent-escaped; for example, a ':' becomes %3A.
                info.Photo = Uri.EscapeDataString(Regex.Match(gene, "src=\"([^\"]+)\"").Groups[1].Value);
                info.UserID = Regex.Match(gene, "<a class=\"user-info-name\" href=\"/muggy/([^\"]+)\">").Groups[1].Value;
                foreach (Match singer in Regex.Matches(gene, "<a class=\"singer\"[^>]*>([^<]+)</a>"))
                    info.SingerName.Add(singer.Groups[1].Value);
                // Keeps the text after muggy: up to the closing quote. For example, a link ending
                // in context=channel:0|muggy:abc" gives abc.
                info.RadioID = Regex.Match(gene, "context=channel:0\\|muggy:([^\"]+)\"").Groups[1].Value;
                MuggyList.Add(info);
            }
        }
    }
}
