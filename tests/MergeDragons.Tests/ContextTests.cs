using BrataRen.Framework.Context;
using Xunit;

namespace MergeDragons.Tests
{
    public class ContextTests
    {
        [Fact]
        public void BuilderPutsKeepsReplacesAndRemovesContextData()
        {
            ContextBuilder.Create()
                .BeginContext("test/s0").PutData("a", 1).PutData("b", "two").EndContext()
                .BeginContext("test/s0").PutData("a", 9).PutData("b", "three", true).RemoveData("missing").EndContext();
            Context context = Context.GetInstance();
            Assert.True(context.HasContext("test/s0"));
            Assert.Equal(1, context.GetData("test/s0", "a"));
            Assert.Equal("three", context.GetData("test/s0", "b"));

            ContextBuilder.Create().BeginContext("test/s0").RemoveData("a").EndContext();
            Assert.False(context.ContainsData("test/s0", "a"));
            Assert.Null(context.GetData("test/s0", "a"));
        }
    }
}
