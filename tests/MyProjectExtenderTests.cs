/*
 * xUnit checks of MyProjectExtender's rule functions: memory reporting and release around a
 * started SLDWORKS process, and the FindEx and FindBetweenEx text searches with their optional
 * position, instance and marker-inclusion arguments. Tests that need the process wrap their body
 * in a SolidWorksStandIn, whose disposal ends it; the rest expect no such process.
 */
using Xunit;

namespace SWMemReleaseDW.Tests
{
    /// <summary>
    /// MyProjectExtender's rule functions, called as the rules engine calls them.
    /// </summary>
    public class MyProjectExtenderTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own extender.
        /// </summary>
        private readonly MyProjectExtender extender = new MyProjectExtender();

        [Fact]
        public void GetSolidWorksCurrentMemoryUsageGivesKilobytesWhileSolidWorksRuns()
        {
            using (new SolidWorksStandIn())
            {
                long kilobytes;
                // Only the shape of the result is checked: a string that parses as a whole number.
                Assert.True(long.TryParse(this.extender.GetSolidWorksCurrentMemoryUsage(), out kilobytes));
            }
        }

        [Fact]
        public void ReleaseSolidWorksMemoryTellsThatSolidWorksIsNotRunning()
        {
            Assert.Equal("SolidWorks is not running!", this.extender.ReleaseSolidWorksMemory(1000));
            // The one-argument and parameterless overloads both report the absent process with the
            // same text.
            Assert.Equal("SolidWorks is not running!", this.extender.ReleaseSolidWorksMemory());
        }

        [Fact]
        public void ReleaseSolidWorksMemoryReleasesNothingBelowTheLimit()
        {
            using (new SolidWorksStandIn())
            {
                // int.MaxValue as the limit is above any usage the process reaches, so nothing is
                // released.
                Assert.Equal("Current SW_Mem < SW_Mem to release!", this.extender.ReleaseSolidWorksMemory(int.MaxValue));
            }
        }

        [Fact]
        public void FindExGivesTheFirstIndexFromTheStartOrAGivenPosition()
        {
            Assert.Equal(1, this.extender.FindEx("b", "abcb"));
            // Indexes are zero-based, so starting at 2 skips the b at index 1 and finds the one at
            // 3.
            Assert.Equal(3, this.extender.FindEx("b", "abcb", 2));
        }

        [Fact]
        public void FindBetweenExGivesTheTextBetweenTheMarkers()
        {
            Assert.Equal("b", this.extender.FindBetweenEx("a[b]c", "[", "]"));
        }

        [Fact]
        public void FindBetweenExGivesEmptyTextWhenAMarkerIsMissing()
        {
            // Without the closing marker this overload gives empty text, while the flagged
            // overload below gives exception text.
            Assert.Equal("", this.extender.FindBetweenEx("a[b c", "[", "]"));
        }

        [Fact]
        public void FindBetweenExWithFlagsIncludesTheMarkersAsked()
        {
            Assert.Equal("[b]", this.extender.FindBetweenEx("a[b]c", "[", "]", true, true));
            // The flags include the start and end markers respectively, so false, true keeps only
            // the "]".
            Assert.Equal("b]", this.extender.FindBetweenEx("a[b]c", "[", "]", false, true));
        }

        [Fact]
        public void FindBetweenEx2GivesTheTextBetweenTheGivenInstances()
        {
            Assert.Equal("<d>", this.extender.FindBetweenEx2("<a>b<d>e<f>", "<", ">", 0, 2, 1, true, true));
            // The result runs from after the "<" at index 4 to before the ">" at index 10, passing
            // the ">" at index 6.
            Assert.Equal("d>e<f", this.extender.FindBetweenEx2("<a>b<d>e<f>", "<", ">", 1, 1, 2));
        }

        [Fact]
        public void FlaggedOverloadsGiveTheExceptionsTextOnFailure()
        {
            // Flagged overloads return the caught exception's text: a missing end marker yields
            // ArgumentOutOfRangeException, a missing start marker yields a message of its own, and
            // a start of 9 past the five-character text is out of range.
            Assert.Contains("ArgumentOutOfRangeException", this.extender.FindBetweenEx("a[b c", "[", "]", false, false));
            Assert.Contains("The START text was not found.", this.extender.FindBetweenEx("ab]c", "[", "]", false, false));
            Assert.Contains("ArgumentOutOfRangeException", this.extender.FindBetweenEx2("a[b]c", "[", "]", 9, 1, 1));
        }
    }
}
