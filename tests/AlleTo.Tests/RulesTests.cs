/*
 * Checks the offline rules of Parameters and the JSON readers. Through the shared server
 * collection, it also checks how ConnectionBase reports a failed request.
 */
using System.Net;
using Xunit;

namespace AlleTo.Tests
{
    public class RulesTests
    {
        [Fact]
        public void ParametersEscapeValuesAndLeaveOutEmptyOnesUnlessAsked()
        {
            Parameters p = new Parameters();
            p.Add("search_text", "风 & 雨");
            // Null and empty values are dropped from the query unless the Parameters was built
            // with true, as the source= in all shows.
            p.Add("captcha_id", null);
            p.Add("source", "");
            Parameters all = new Parameters(true);
            all.Add("a", "1");
            all.Add("source", "");

            // Values are percent-encoded as UTF-8, so a space becomes %20 and & becomes %26.
            Assert.Equal("search_text=%E9%A3%8E%20%26%20%E9%9B%A8", p.ToString());
            Assert.Equal("a=1&source=", all.ToString());
            Assert.Equal("http://x/s?search_text=%E9%A3%8E%20%26%20%E9%9B%A8", ConnectionBase.ConstructUrlWithParameters("http://x/s", p));
            // An empty parameter set adds no question mark to the URL.
            Assert.Equal("http://x/s", ConnectionBase.ConstructUrlWithParameters("http://x/s", new Parameters()));
        }

        [Fact]
        public void MalformedJsonGivesNull()
        {
            Assert.Null(LogOnResult.FromJson("<html>502 Bad Gateway</html>"));
            Assert.Null(LogOnResult.FromJson(null));
            Assert.Null(PlayListResult.FromJson("<html>"));
        }
    }

    [Collection("server")]
    public class ConnectionBaseTests
    {
        [Fact]
        public void FailedRequestGivesNullUnlessAskedToThrow()
        {
            // By default a failed request returns null; built with true, ConnectionBase throws
            // WebException instead.
            Assert.Null(new ConnectionBase().Get("http://douban.fm/no/such/page"));
            Assert.Throws<WebException>(() => new ConnectionBase(true).Get("http://douban.fm/no/such/page"));
        }
    }
}
