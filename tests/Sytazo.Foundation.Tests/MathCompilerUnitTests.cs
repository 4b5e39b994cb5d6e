using Sytazo.EasiNote.Utils;
using Xunit;

namespace Sytazo.Foundation.Tests
{
    public class MathCompilerUnitTests
    {
        /// <summary>
        /// An expression of X as the function keyboard builds it: MathCompute functions, Math.PI and operators.
        /// </summary>
        [Fact]
        public void AnExpressionOfXBecomesAFunctionOfX()
        {
            Assert.True("MathCompute.Pow(2,X)+Math.PI*0".CanCompile());
            Assert.Equal(1024, (double)MathCompilerUnit.GetMethod("MathCompute.Pow(2,X)+Math.PI*0").Invoke(null, new object[] { 10.0 }), 9);
        }

        [Theory]
        [InlineData("MathCompute.Sin(")]
        [InlineData("")]
        public void AnUnfinishedOrForeignExpressionDoesNotCompile(string expression)
        {
            Assert.False(expression.CanCompile());
        }
    }
}
