/*
 * Checks ProgressForm's label and bar. With a null format the label keeps the caption, otherwise
 * it shows the format filled with the current count. Text passed to Increment replaces the label.
 */
using System;
using Xunit;

namespace DrateNor.Tests
{
    public class ProgressFormTests
    {
        [Fact]
        public void ProgressFormShowsTheCaptionOrTheFormattedCount()
        {
            using (var plain = new ProgressForm(Models.Open(Models.Project), "Caption", null, 1))
            {
                plain.Increment();
                Assert.Equal("Caption", plain.label1.Text);
            }
            using (var counted = new ProgressForm(Models.Open(Models.Project), "Caption", "{0} of 2", 2))
            {
                Assert.Equal("0 of 2", counted.label1.Text);
                counted.Increment();
                Assert.Equal("1 of 2", counted.label1.Text);
                counted.Increment("Last");
                Assert.Equal("Last", counted.label1.Text);
                Assert.Equal(2, counted.progressBar1.Value);
            }
        }

        [Fact]
        public void IncrementPastTheMaximumThrowsOnlyWithText()
        {
            // With a maximum of 1, a plain Increment past the end is tolerated and leaves the
            // label at "1", but Increment with text past the maximum throws an ArgumentException.
            using (var form = new ProgressForm(Models.Open(Models.Project), "Caption", "{0}", 1))
            {
                form.Increment();
                form.Increment();
                Assert.Equal("1", form.label1.Text);
                Assert.ThrowsAny<ArgumentException>(() => form.Increment("more"));
            }
        }
    }
}
