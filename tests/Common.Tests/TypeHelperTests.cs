using Common.TypeHelper;
using Xunit;

namespace Common.Tests
{
    public class TypeHelperTests
    {
        [Fact]
        public void GetSpellGivesReadingsAndInitials()
        {
            Assert.Equal("zhong,guo", StringHelper.GetSpell("中国"));
            Assert.Equal("zg", StringHelper.GetSpell("中国", true));
        }
    }
}
