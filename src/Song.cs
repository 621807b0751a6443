/*
 * Defines the shapes that the playlist JSON is read into: Song for each track and PlayListResult
 * for the whole reply. PlayListResult's FromJson parses with DataContractJsonSerializer and gives
 * null on any failure. A key missing from the JSON leaves its field at the default value.
 */
using System.Collections.Generic;

namespace AlleTo
{
    /// <summary>
    /// 表示一首歌曲的类型，字段名与服务器返回的JSON键一致
    /// </summary>
    public class Song
    {
        public string sid;
        public string ssid;
        public string title;
        public string artist;
        public string albumtitle;
        public string public_time;
        public string picture;
        public string url;
        /// <summary>
        /// 为"1"时表示已加红心
        /// </summary>
        public string like;
    }

    /// <summary>
    /// 表示获取播放列表的结果的类型
    /// </summary>
    public class PlayListResult
    {
        /// <summary>
        /// 返回代码，0表示成功
        /// </summary>
        public int r;
        /// <summary>
        /// 歌曲列表
        /// </summary>
        public List<Song> song;

        /// <summary>
        /// 从JSON数据解析PlayListResult类型，解析失败时返回null
        /// </summary>
        public static PlayListResult FromJson(string json)
        {
            // A reply without r leaves it at 0, which Keep treats as success, and a reply without
            // song leaves the list null. A null json throws inside the try block and also gives
            // null.
            try
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer s = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(PlayListResult));
                using (System.IO.MemoryStream m = new System.IO.MemoryStream(System.Text.Encoding.Unicode.GetBytes(json)))
                    return (PlayListResult)s.ReadObject(m);
            }
            catch
            {
                return null;
            }
        }
    }
}
