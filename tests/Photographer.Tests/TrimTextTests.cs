using TrimTextToURL;
using Xunit;

namespace Photographer.Tests
{
    public class TrimTextTests
    {
        [Fact]
        public void Trim_FindsTheFirstLinkInAText()
        {
            Assert.Equal("https://www.studio.com", TrimText.trim("Visit www.studio.com for our albums"));
            Assert.Equal("http://photos.in/gallery", TrimText.trim("Gallery: http://photos.in/gallery today"));
            Assert.Equal("https://lens.org", TrimText.trim("see https://lens.org"));
            // Assert.Equal fails on null here, so text without a link must return an empty string.
            Assert.Equal("", TrimText.trim("no link in this text"));
        }

        [Fact]
        public void Trim_GivesWwwLinksOfOtherEndingsAScheme()
        {
            Assert.Equal("https://www.studio.in", TrimText.trim("Visit www.studio.in now"));
        }
    }
}
