/*
 * Checks that ChannelCounts describes ChannelLists as back-to-back runs, where run n holds only
 * entries whose cate is n.
 */
using System.Linq;
using Xunit;

namespace AlleTo.Tests
{
    public class ChannelListTests
    {
        [Fact]
        public void ChannelCountsMatchTheEntriesGroupByGroup()
        {
            ChannelList list = new ChannelList();
            int start = 0;
            for (int cate = 0; cate < list.ChannelCounts.Count; cate++)
            {
                Assert.All(list.ChannelLists.Skip(start).Take(list.ChannelCounts[cate]), c => Assert.Equal(cate, c.cate));
                start += list.ChannelCounts[cate];
            }
            // Fails if any entries remain beyond the last counted run.
            Assert.Equal(list.ChannelLists.Count, start);
        }
    }
}
