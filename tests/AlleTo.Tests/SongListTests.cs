/*
 * Drives GetSongList against the shared server through Radio.Await, which waits for NextCompleted
 * or FailLoaded. It checks that public and theme channels play songs from their catalogue lists.
 * It checks that liking and banning in the private liked channel change later playlists and the
 * home page counts. It also checks that a signed-out request, or one that cannot reach the server,
 * raises FailLoaded.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace AlleTo.Tests
{
    [Collection("server")]
    public class SongListTests
    {
        // From stubs/RadioServer/catalogue.xml: public channel 1 and theme channel 1.
        private static readonly string[] Public1 = { "1001", "1005", "1006", "1009", "1013" };
        /// <summary>
        /// These are the expected sids for each channel; a played song must be one of them.
        /// </summary>
        private static readonly string[] Theme1 = { "1004", "1015" };

        [Fact]
        public void AChannelPlaysItsSongsOneAfterAnother()
        {
            GetSongList songs = new GetSongList();
            // currentchannel is static, so it must be set before each Next call; its cate and
            // channelNo feed the playlist request.
            GetSongList.currentchannel = new Channel(0, 1, "华语");

            Song first = Radio.Await(songs, () => songs.Next(true));
            Song second = Radio.Await(songs, () => songs.Next(false));
            // Next keeps the song it delivers in the static currentsong.
            Assert.Same(second, GetSongList.currentsong);
            GetSongList.currentchannel = new Channel(1, 1, "谁的成名曲");
            Song theme = Radio.Await(songs, () => songs.Next(true));

            Assert.Contains(first.sid, Public1);
            Assert.Contains(second.sid, Public1);
            Assert.NotEqual(first.sid, second.sid);
            Assert.Contains(theme.sid, Theme1);
        }

        /// <summary>
        /// Signs in and starts the private channel of liked songs.
        /// </summary>
        private static Song PlayLikedSongs(GetSongList songs)
        {
            Radio.SignIn("listener@example.com", "radio123");
            GetSongList.currentchannel = new Channel(2, -3, "曾经喜欢");
            return Radio.Await(songs, () => songs.Next(true));
        }

        [Fact]
        public void LikeMarksTheSongInLaterListsAndUnlikeUnmarksIt()
        {
            GetSongList songs = new GetSongList();
            Song song = PlayLikedSongs(songs);
            int liked = Radio.Count("liked");

            // Like(false) unlikes the song, so it leaves the liked channel's list and the liked
            // count drops by one.
            songs.Like(false);
            Assert.DoesNotContain(Radio.List().song, s => s.sid == song.sid);
            Assert.Equal(liked - 1, Radio.Count("liked"));

            songs.Like(true);
            // Liking it again brings it back with like set to "1" and restores the count.
            Assert.Equal("1", Radio.List().song.Single(s => s.sid == song.sid).like);
            Assert.Equal(liked, Radio.Count("liked"));
        }

        [Fact]
        public void BanPlaysAnotherSongAndKeepsTheBannedOneOut()
        {
            GetSongList songs = new GetSongList();
            Song song = PlayLikedSongs(songs);
            int banned = Radio.Count("banned");

            // Ban moves on to a new song by itself, so its result arrives through NextCompleted in
            // the same way as Next.
            Song next = Radio.Await(songs, () => songs.Ban());

            Assert.NotEqual(song.sid, next.sid);
            Assert.DoesNotContain(Radio.List().song, s => s.sid == song.sid);
            Assert.Equal(banned + 1, Radio.Count("banned"));
        }

        [Fact]
        public void FailedOrRefusedListRaisesFailLoaded()
        {
            // A fresh cookie container means nobody is signed in, so the private channel is
            // refused.
            ConnectionBase.cc = new CookieContainer(1000, 1000, 100000);
            GetSongList songs = new GetSongList();
            GetSongList.currentchannel = new Channel(2, -3, "曾经喜欢");
            Assert.Null(Radio.Await(songs, () => songs.Next(true)));

            IWebProxy server = WebRequest.DefaultWebProxy;
            // Routing requests away from the server makes the list request itself fail; finally
            // restores the server proxy so later tests still reach it.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9/");
            try
            {
                GetSongList.currentchannel = new Channel(0, 1, "华语");
                Assert.Null(Radio.Await(songs, () => songs.Next(true)));
            }
            finally
            {
                WebRequest.DefaultWebProxy = server;
            }
        }
    }
}
