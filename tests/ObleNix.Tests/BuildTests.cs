using Torsalin.Common.Extensions;
using Xunit;

namespace ObleNix.Tests
{
    public class StringExtensionTests
    {
        [Fact]
        public void FormatsLikeStringFormat()
        {
            Assert.Equal("a-1", "{0}-{1}".f("a", 1));
        }
    }
}
