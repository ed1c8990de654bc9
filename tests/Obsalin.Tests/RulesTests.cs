/*
 * Pins small text rules: GetBetween extraction, phone formatting over a #-pattern, per-tool code
 * lookup, and how Split and ReplaceByEmpty treat an empty separator.
 */
using Obsalin;
using System;
using Xunit;

namespace Obsalin.Tests
{
    public class RulesTests
    {
        [Fact]
        public void PhoneIsCutToItsDigitsFilteredAndLaidOverTheFormat()
        {
            var format = StringHelper.GetBetween("[+62 ###-####-####]", "[", "]");
            Assert.Equal("+62 ###-####-####", format);
            Assert.Equal("", StringHelper.GetBetween("+62 ###", "[", "]"));
            // Digits 081234567890 lose the leading "0" to give 81234567890, which fills the #'s to
            // make 812-3456-7890.
            Assert.Equal("+62 812-3456-7890", StringHelper.FormatPhone("0812-3456-7890", format, "0"));
            // Digits 081234 become 81234, and formatting stops after the last digit, so the rest
            // of the pattern is dropped.
            Assert.Equal("+62 812-34", StringHelper.FormatPhone("(0812) 34", format, "0"));
            // The 13 digits overflow the 11 #'s, and the leftover "12" is appended to the last
            // group.
            Assert.Equal("+62 812-3456-789012", StringHelper.FormatPhone("812 3456 789012", format, "0"));
            Assert.Equal("08123", StringHelper.FormatPhone("08-123", "", ""));
        }

        [Fact]
        public void CodeListGivesTheValueRegisteredForTheTool()
        {
            App.IsiListKode(7001, 301, "div.item", "code-a");
            Assert.Equal("div.item", App.ProsesCode(7001, "code-a"));
            // The registration is keyed by tool, so another tool id, or an unregistered code, gets
            // the code itself back.
            Assert.Equal("code-a", App.ProsesCode(7002, "code-a"));
            Assert.Equal("code-b", App.ProsesCode(7001, "code-b"));
        }

        [Fact]
        public void SplitWithAnEmptySeparatorSplitsNothing()
        {
            Assert.Equal(new[] { "a/b" }, "a/b".Split("", StringSplitOptions.None));
            Assert.Equal(new[] { "a", "b" }, "a--b".Split("--", StringSplitOptions.None));
            Assert.Equal("ab", "a·b·".ReplaceByEmpty("", "·"));
        }
    }
}
