/*
 * Holds plain data carriers for singer play counters, log-on replies and channels, each exposing
 * get/set properties over private backing fields with no validation. LogOnResult is filled from a
 * JSON string by FromJson, which returns null instead of throwing. ChannelList builds its whole
 * catalogue in the constructor, pairing a flat channel list with a list of group sizes that must
 * be read together to split the flat list into groups.
 */
using System.Collections.Generic;
using System.Text;

namespace AlleTo
{
    /// <summary>
    /// 表示歌手播放记录的类型
    /// </summary>
    public class PlayRecord
    {
        /// <summary>
        /// The three counters start at zero and accept any int, including negatives; nothing here
        /// increments them.
        /// </summary>
        private int __banned;

        /// <summary>
        /// 跳过次数
        /// </summary>
        public int banned
        {
            get { return __banned; }
            set { __banned = value; }
        }
        private int __liked;

        /// <summary>
        /// 喜欢次数
        /// </summary>
        public int liked
        {
            get { return __liked; }
            set { __liked = value; }
        }
        private int __played;

        /// <summary>
        /// 播放次数
        /// </summary>
        public int played
        {
            get { return __played; }
            set { __played = value; }
        }
    }

    /// <summary>
    /// 表示登陆操作的结果的类型
    /// </summary>
    public class LogOnResult
    {
        private int __r;

        /// <summary>
        /// 返回代码
        /// </summary>
        public int r
        {
            get { return __r; }
            set { __r = value; }
        }
        private int __err_no;

        /// <summary>
        /// 登陆失败时的错误代码
        /// </summary>
        public int err_no
        {
            get { return __err_no; }
            set { __err_no = value; }
        }
        private string __err_msg;

        /// <summary>
        /// 登陆失败时的错误信息
        /// </summary>
        public string err_msg
        {
            get { return __err_msg; }
            set { __err_msg = value; }
        }
        private UserInfo __user_info;

        /// <summary>
        /// 用户信息
        /// </summary>
        public UserInfo user_info
        {
            get { return __user_info; }
            set { __user_info = value; }
        }

        /// <summary>
        /// 从JSON数据解析LogOnResult类型
        /// </summary>
        /// <param name="json">JSON数据</param>
        public static LogOnResult FromJson(string json)
        {
            try
            {
                // With no data-contract attributes on the type, the serializer matches JSON member
                // names to the public read/write properties, so keys such as r, err_no and
                // user_info must match these names exactly; absent keys leave 0 or null.
                System.Runtime.Serialization.Json.DataContractJsonSerializer s = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(LogOnResult));
                // Encoding.Unicode yields UTF-16 little-endian bytes, an encoding the JSON reader
                // detects by itself, so the string's characters reach the parser unchanged.
                using(System.IO.MemoryStream m = new System.IO.MemoryStream(System.Text.Encoding.Unicode.GetBytes(json)))
                    return (LogOnResult)s.ReadObject(m);
            }
            catch
            {
                // Any failure, including a null argument or malformed JSON, becomes null here, so
                // callers must null-check before reading user_info or err_msg.
                return null;
            }
        }
    }

    /// <summary>
    /// 表示频道的类型
    /// </summary>
    public class Channel
    {
        private int __cate;

        /// <summary>
        /// 频道类型
        /// </summary>
        public int cate
        {
            get { return __cate; }
            set { __cate = value; }
        }
        private int __channelNo;

        /// <summary>
        /// 频道ID
        /// </summary>
        public int channelNo
        {
            get { return __channelNo; }
            set { __channelNo = value; }
        }
        private string __channelName;

        /// <summary>
        /// 频道名称
        /// </summary>
        public string channelName
        {
            get { return __channelName; }
            set { __channelName = value; }
        }

        /// <summary>
        /// 初始化Channel类型
        /// </summary>
        /// <param name="cate">频道类型</param>
        /// <param name="channelNo">频道ID</param>
        /// <param name="channelName">频道名称</param>
        public Channel(int cate, int channelNo, string channelName)
        {
            // A channel is identified by the pair of cate and channelNo, since numbers repeat
            // across categories: 1 appears under both cate 0 and cate 1.
            this.cate = cate;
            this.channelNo = channelNo;
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 表示频道列表的类型
    /// </summary>
    public class ChannelList
    {
        /// <summary>
        /// 频道列表
        /// </summary>
        public List<Channel> ChannelLists;
        /// <summary>
        /// 各组频道数量
        /// </summary>
        public List<int> ChannelCounts;

        /// <summary>
        /// 初始化ChannelList类型
        /// </summary>
        public ChannelList()
        {
            ChannelLists = new List<Channel>();
            // Each count is the length of a consecutive run in ChannelLists in insertion order: 26
            // channels with cate 0, then 3 with cate 1, then 2 with cate 2, totalling 31. Group 1
            // therefore starts at offset 26 and covers indexes 26 to 28; adding or removing a
            // channel without changing its count misaligns every later group.
            ChannelCounts = new List<int> { 26, 3, 2 };
            ChannelLists.Add(new Channel(0, 61, "新歌"));
            ChannelLists.Add(new Channel(0, 1, "华语"));
            ChannelLists.Add(new Channel(0, 2, "欧美"));
            ChannelLists.Add(new Channel(0, 3, "七零"));
            ChannelLists.Add(new Channel(0, 4, "八零"));
            ChannelLists.Add(new Channel(0, 5, "九零"));
            ChannelLists.Add(new Channel(0, 6, "粤语"));
            ChannelLists.Add(new Channel(0, 7, "摇滚"));
            ChannelLists.Add(new Channel(0, 8, "民谣"));
            ChannelLists.Add(new Channel(0, 9, "轻音乐"));
            ChannelLists.Add(new Channel(0, 10, "电影原声"));
            ChannelLists.Add(new Channel(0, 13, "爵士"));
            ChannelLists.Add(new Channel(0, 14, "电子"));
            ChannelLists.Add(new Channel(0, 15, "说唱"));
            ChannelLists.Add(new Channel(0, 16, "R&B"));
            ChannelLists.Add(new Channel(0, 17, "日语"));
            ChannelLists.Add(new Channel(0, 18, "韩语"));
            ChannelLists.Add(new Channel(0, 20, "女声"));
            ChannelLists.Add(new Channel(0, 22, "法语"));
            ChannelLists.Add(new Channel(0, 26, "豆瓣音乐人"));
            ChannelLists.Add(new Channel(0, 27, "古典"));
            ChannelLists.Add(new Channel(0, 28, "动漫"));
            ChannelLists.Add(new Channel(0, 32, "雀巢咖啡"));
            ChannelLists.Add(new Channel(0, 52, "乐混翻唱"));
            ChannelLists.Add(new Channel(0, 58, "路虎揽胜运动"));
            ChannelLists.Add(new Channel(0, 63, "凤飞飞"));
            // The second group begins at index 26, right after the 26 entries of cate 0.
            ChannelLists.Add(new Channel(1, 1, "谁的成名曲"));
            ChannelLists.Add(new Channel(1, 2, "磁带断了"));
            ChannelLists.Add(new Channel(1, 3, "Facelook"));
            // The last group holds channel numbers 0 and -3, so code reading this list must not
            // assume channelNo is positive.
            ChannelLists.Add(new Channel(2, 0, "猜你喜欢"));
            ChannelLists.Add(new Channel(2, -3, "曾经喜欢"));
        }
    }
}
