/*
 * Collects parameters in the order they are added and renders them as one URL-encoded string.
 * Duplicate keys are kept and written in turn.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AlleTo
{
    /// <summary>
    /// 表示请求参数的类型，输出为key=value&amp;key=value形式，键和值经过URL编码
    /// </summary>
    public class Parameters
    {
        private List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
        private bool writeEmpty;

        /// <summary>
        /// 初始化Parameters类型
        /// </summary>
        /// <param name="writeEmpty">值为空时是否仍然输出该参数</param>
        public Parameters(bool writeEmpty = false)
        {
            this.writeEmpty = writeEmpty;
        }

        /// <summary>
        /// 添加参数
        /// </summary>
        public void Add(string key, string value)
        {
            items.Add(new KeyValuePair<string, string>(key, value));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> item in items)
            {
                // Without writeEmpty, a null or empty value drops its pair. For example,
                // Add("a","1") and Add("b",null) give "a=1", while with writeEmpty they give
                // "a=1&b=".
                if (string.IsNullOrEmpty(item.Value) && !writeEmpty) continue;
                if (sb.Length > 0) sb.Append('&');
                // EscapeDataString encodes a space as %20, not +. A null key throws here.
                sb.Append(Uri.EscapeDataString(item.Key)).Append('=').Append(Uri.EscapeDataString(item.Value ?? ""));
            }
            return sb.ToString();
        }
    }
}
