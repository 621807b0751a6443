/*
 * Keeps a queue of songs from the douban.fm playlist service for the selected channel and hands
 * them out one at a time through NextCompleted. Each request sends a one-letter type chosen by the
 * situation, along with the current sid and the channel, and every successful reply replaces the
 * whole queue. currentchannel and currentsong are static, so all instances share them.
 * currentchannel must be set before any request, because Request and Radio read it unguarded. The
 * Next overloads queue their work on the thread pool, while Like and Ban run on the caller's
 * thread, all under lock(this).
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace AlleTo
{
    /// <summary>
    /// 获取播放列表并提供下一首歌曲的类型
    /// </summary>
    public class GetSongList
    {
        public static Channel currentchannel;
        public static Channel lastchannel;
        public static Song currentsong;

        public delegate void NextCompletedEventHandler(object sender, Song song);
        public delegate void FailLoadedEventHandler();

        /// <summary>
        /// 下一首歌曲准备完成时触发，在后台线程上触发
        /// </summary>
        public event NextCompletedEventHandler NextCompleted;
        /// <summary>
        /// 获取播放列表失败时触发
        /// </summary>
        public event FailLoadedEventHandler FailLoaded;

        private const string PlayListUrl = "http://douban.fm/j/mine/playlist";
        /// <summary>
        /// Keep replaces the queue as a whole and never merges into it. Every read or write of the
        /// queue happens inside lock(this).
        /// </summary>
        private Queue<Song> songs = new Queue<Song>();
        /// <summary>
        /// 当前列表所属的电台（频道类型、频道ID和context），电台改变时须重新获取列表
        /// </summary>
        private string listRadio;

        /// <summary>
        /// 选择了新频道，获取新的播放列表
        /// </summary>
        public void Next()
        {
            // Always asks for a fresh list with type n, whatever the current song is.
            ThreadPool.QueueUserWorkItem(state => Load("n"));
        }

        /// <summary>
        /// 播放下一首
        /// </summary>
        /// <param name="skip">true为开始、跳过或切换电台，false为当前歌曲播放完毕</param>
        public void Next(bool skip)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                lock (this)
                {
                    // A list fetched for cate 0, channel 1 has listRadio "0|1". If currentchannel
                    // is now channel 2, Radio() gives "0|2", so a new list is loaded instead of
                    // playing on from the old queue.
                    if (currentsong == null || listRadio != Radio()) Load("n");
                    else if (skip) Load("s");
                    else if (songs.Count == 0) Load("p");
                    else
                    {
                        // The server is only told that the song ended. Its reply is not read, and
                        // the next song comes from the local queue.
                        Request("e");
                        PlayNext();
                    }
                }
            });
        }

        /// <summary>
        /// 对当前歌曲加红心（true）或取消红心（false）
        /// </summary>
        public void Like(bool like)
        {
            lock (this)
            {
                PlayListResult result = Request(like ? "r" : "u");
                // A like reply that carries songs replaces the queue just as a new list would. A
                // failed or empty reply leaves the queue alone and raises no event.
                if (result != null) Keep(result);
            }
        }

        /// <summary>
        /// 不再播放当前歌曲，并播放下一首
        /// </summary>
        public void Ban()
        {
            // Unlike Next, this blocks the caller's thread for the request. The reply list
            // replaces the queue and its first song is played.
            Load("b");
        }

        private void Load(string type)
        {
            lock (this)
            {
                PlayListResult result = Request(type);
                // A null result means the request or the JSON parse failed. Keep also rejects a
                // non-zero r or an empty list, and in either case the old queue and currentsong
                // stay as they were.
                if (result == null || !Keep(result))
                {
                    if (FailLoaded != null) FailLoaded();
                    return;
                }
                PlayNext();
            }
        }

        /// <summary>
        /// 保存返回的列表，列表无效或为空时返回false
        /// </summary>
        private bool Keep(PlayListResult result)
        {
            // listRadio changes only on success, so after a failure the next Next(bool) still sees
            // a changed radio and asks for a new list again.
            if (result.r != 0 || result.song == null || result.song.Count == 0) return false;
            songs = new Queue<Song>(result.song);
            listRadio = Radio();
            return true;
        }

        private void PlayNext()
        {
            // After a successful Keep the queue holds at least one song. On the song-ended path,
            // Next(bool) has already checked Count, so Dequeue does not meet an empty queue.
            currentsong = songs.Dequeue();
            if (NextCompleted != null) NextCompleted(this, currentsong);
        }

        private PlayListResult Request(string type)
        {
            Parameters p = new Parameters();
            p.Add("type", type);
            // Before the first song there is no sid to send. Parameters also drops it when the sid
            // is null or empty.
            if (currentsong != null) p.Add("sid", currentsong.sid);
            p.Add("channel", currentchannel.channelNo.ToString());
            p.Add("cate", currentchannel.cate.ToString());
            // Only channel 0 sends a context, matching Radio(), so the request and listRadio
            // describe the same radio.
            if (currentchannel.channelNo == 0) p.Add("context", Context());
            p.Add("from", "radio");
            // A ConnectionBase without throwException returns null on failure. FromJson then fails
            // inside its try block and returns null as well.
            string reply = new ConnectionBase().Get(ConnectionBase.ConstructUrlWithParameters(PlayListUrl, p));
            return PlayListResult.FromJson(reply);
        }

        private static string Radio()
        {
            // For example, cate 0, channel 0 with context c gives "0|0|c", while cate 1, channel 5
            // gives "1|5".
            return currentchannel.cate + "|" + currentchannel.channelNo + (currentchannel.channelNo == 0 ? "|" + Context() : "");
        }

        /// <summary>
        /// 0号频道（私人、搜索和基因电台）的context由GenePanel保存
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Context()
        {
            return GenePanel.context;
        }
    }
}
