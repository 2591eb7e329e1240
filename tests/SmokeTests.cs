using Xunit;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void BuildRuns() => Assert.True(true);
    }
}
