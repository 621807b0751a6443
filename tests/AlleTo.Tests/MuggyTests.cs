/*
 * Fetches pages of popular gene profiles through the shared server collection and checks what
 * Muggy.AddNewMuggy keeps from each reply. Each valid page adds four distinct profiles, and a
 * reply that is not JSON adds none.
 */
using System;
using System.Linq;
using System.Text;
using AlleTo.Model;
using Xunit;

namespace AlleTo.Tests
{
    [Collection("server")]
    public class MuggyTests
    {
        private static string Page(int page)
        {
            Parameters p = new Parameters();
            // The offset is four per page, so page 1 asks from s=4 and must not repeat page 0, as
            // the count of eight distinct GeneIDs requires.
            p.Add("s", (page * 4).ToString());
            p.Add("ck", "null");
            return new ConnectionBase().Post("http://labs.douban.com/j/muggy/j_popular_gene", Encoding.UTF8.GetBytes(p.ToString()));
        }

        [Fact]
        public void EachPageAddsFourPlayableProfiles()
        {
            Muggy muggy = new Muggy();

            muggy.AddNewMuggy(Page(0));
            Assert.Equal(4, muggy.MuggyList.Count);
            muggy.AddNewMuggy(Page(1));

            Assert.Equal(8, muggy.MuggyList.Select(g => g.GeneID).Distinct().Count());
            Assert.All(muggy.MuggyList, g =>
            {
                Assert.True(g.SingerName.Count >= 7);
                // Photo is kept escaped, so no raw slash may appear; only after unescaping must it
                // be an absolute URI.
                Assert.DoesNotContain("/", g.Photo);
                Assert.True(Uri.IsWellFormedUriString(Uri.UnescapeDataString(g.Photo), UriKind.Absolute));
                Assert.False(string.IsNullOrEmpty(g.RadioID));
            });
        }

        [Fact]
        public void UnreadableReplyAddsNothing()
        {
            Muggy muggy = new Muggy();

            muggy.AddNewMuggy("<html>busy</html>");

            Assert.Empty(muggy.MuggyList);
        }
    }
}
