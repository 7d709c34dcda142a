/*
 * Checks that ScreenResolution.GetResolution maps codes 0, 7 and 101 to their mode names and gives
 * an empty string for 102; the assembly attribute runs all test classes one at a time.
 */
using BrightAuthorZoneConverter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZoneConverter.Tests
{
    public class ScreenResolutionTests
    {
        [Fact]
        public void CodeGivesItsModeAndACodePastTheTableGivesEmpty()
        {
            Assert.Equal("Undefined", ScreenResolution.GetResolution(0));
            Assert.Equal("1920x1080x60p", ScreenResolution.GetResolution(7));
            Assert.Equal("PAL-M", ScreenResolution.GetResolution(101));
            Assert.Equal(string.Empty, ScreenResolution.GetResolution(102));
        }
    }
}
