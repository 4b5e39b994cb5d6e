using Sytazo.EasiNote.Utils;
using Xunit;

namespace Sytazo.Foundation.Tests
{
    public class MathCompilerUnitTests
    {
        /// <summary>
        /// The expressions the function keyboard builds: MathCompute functions of X, Math.PI and operators.
        /// </summary>
        [Theory]
        [InlineData("MathCompute.LogTwo(2,X)", 8, 3)]
        [InlineData("MathCompute.Pow(2,X)+Math.PI*0", 10, 1024)]
        [InlineData("2*X", 4, 8)]
        public void AnExpressionOfXBecomesAFunctionOfX(string expression, double x, double y)
        {
            Assert.True(expression.CanCompile());
            Assert.Equal(y, (double)MathCompilerUnit.GetMethod(expression).Invoke(null, new object[] { x }), 9);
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
