using Xunit;

namespace JaldeMexETL.Tests
{
    public class DataUtilitiesTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
