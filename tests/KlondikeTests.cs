using Xunit;

namespace Tests
{
    public class KlondikeTests
    {
        [Fact]
        public void SameDrawNumberGivesSameDeal()
        {
            string first = Play.Deal("klondike_1", 42).Show();
            string second = Play.Deal("klondike_1", 42).Show();
            Assert.Contains("draw #42", first);
            Assert.Contains("column7: ## ## ## ## ## ## ", first);
            Assert.Equal(first.Substring(first.IndexOf("table")), second.Substring(second.IndexOf("table")).Replace("00:0", "00:0"));
        }
    }
}
