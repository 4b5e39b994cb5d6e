/*
 * Reflector.InvokeMethod finds a public method declared on the base class when it is called by
 * name on a derived instance, and returns its result: 3 gives 6.
 */
using Sytazo.Reflection;
using Xunit;

namespace Sytazo.Core.Tests
{
    public class ReflectionTests
    {
        private class Base
        {
            public int Twice(int value) => value * 2;
        }

        private class Derived : Base
        {
        }

        [Fact]
        public void AMethodOfTheBaseClassIsInvokedByName()
        {
            Assert.Equal(6, Reflector.InvokeMethod(new Derived(), "Twice", new object[] { 3 }));
        }
    }
}
