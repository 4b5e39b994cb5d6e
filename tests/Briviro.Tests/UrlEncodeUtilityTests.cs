using Xunit;

namespace Briviro.Tests
{
    public class UrlEncodeUtilityTests
    {
        [Fact]
        public void ACharacterOutsideTheBasicPlaneIsEncodedAsOneCharacter()
        {
            // The entry URL-encodes its string properties while it is signed.
            var entry = new ChannelEntry("app", "1.2.0", 1111005, "store \U0001F600");

            Assert.Equal("store%20%F0%9F%98%80", entry.ChannelName);
        }
    }
}
