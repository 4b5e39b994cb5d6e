/*
 * Checks that Generation8Helper sorts product names into Generation8 models and recognises
 * Generation8 devices by their USB vendor and product ids.
 */
using Sytazo.Mcu;
using Xunit;

namespace Sytazo.Mcu.Tests
{
    public class McuTests
    {
        [Theory]
        [InlineData("FH65EC", Generation8ProductModel.Basic)]
        [InlineData("BH86ED-2", Generation8ProductModel.Classic)]
        [InlineData("XFH75EB", Generation8ProductModel.Flagship)]
        [InlineData("FH65EX", Generation8ProductModel.Unknown)]
        [InlineData("XFH65EX", Generation8ProductModel.NonGeneration8)]
        public void ProductModelIsToldFromTheName(string name, Generation8ProductModel model)
        {
            Assert.Equal(model, Generation8Helper.GetGeneration8ProductModel(name));
        }

        [Fact]
        public void Generation8DeviceIsToldByVendorAndProductId()
        {
            Assert.True(Generation8Helper.IsGeneration8Device(new UsbId(0x1FF7, 0x0F50, "vid_1ff7&pid_0f50&mi_00&col03", @"\\?\hid#x")));
            // A different product id is refused, and so are the right two ids swapped, so each id
            // is checked in its own role.
            Assert.False(Generation8Helper.IsGeneration8Device(new UsbId(0x1FF7, 0x0F26)));
            Assert.False(Generation8Helper.IsGeneration8Device(new UsbId(0x0F50, 0x1FF7)));
        }
    }
}
