/*
 * Checks the add-in's rules that need no host: the status line text, tooltip line breaking, which
 * feed items count as new since the last use, and the layer enumerator. The "host" collection
 * keeps these tests from running in parallel with other tests in that collection, which matters
 * because the new-items test writes to the current user's registry.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using Microsoft.Win32;
using Rss;
using Xunit;

namespace EGISGatewayAddIn.Tests
{
    /// <summary>
    /// The rules that the jobs rest on and that need no host.
    /// </summary>
    [Collection("host")]
    public class RuleTests
    {
        /// <summary>
        /// Gives the enumeration test distinct objects so it can check identity with Assert.Same.
        /// </summary>
        private class Layer : ILayer
        {
            public string Name { get; set; }
        }

        [Fact]
        public void StatusLineJoinsActionsInStartOrderAndIsReadyWithNone()
        {
            ComplexStatus status = new ComplexStatus();
            Assert.Equal("Loading...", status.StartAction("Loading"));
            // Starting "Loading" a second time adds no second entry, so one EndAction call later
            // removes it.
            status.StartAction("Loading");
            Assert.Equal("Loading and Saving...", status.StartAction("Saving"));
            Assert.Equal("Saving...", status.EndAction("Loading"));
            Assert.Equal("Ready", status.EndAction("Saving"));
        }

        [Fact]
        public void TooltipBreaksOnlyAtWhitespaceOnceALineIsLongEnough()
        {
            // 180 five-character words joined by spaces give 899 characters.
            string text = string.Join(" ", Enumerable.Repeat("abcd", 180));
            // A 99-character text is returned unchanged because no line gets long enough to break.
            Assert.Equal(text.Substring(0, 99), GenUtil.AddNewLinesForTooltip(text.Substring(0, 99)));

            // Two leading spaces move where breaks fall, and the lines that come back start
            // without them.
            string[] lines = GenUtil.AddNewLinesForTooltip("  " + text).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // Each full line holds 21 words: 21 × 5 − 1 = 104 characters.
            Assert.All(lines.Take(lines.Length - 1), line => Assert.Equal(104, line.Length));
            Assert.Equal(text, string.Join(" ", lines));
        }

        [Fact]
        public void OnlyItemsStrictlyLaterThanTheLastUseAreNew()
        {
            const string key = @"Software\\PRIVONOR\SELLANO EGIS Gateway\Used";
            Registry.CurrentUser.CreateSubKey(key).SetValue("LastUsedDate", Host.LastUsed.ToString());
            // Afterwards the registry holds a later date, but GetDateOfLastUsed still returns the
            // seeded one.
            NewItems.SetUsedOnDates();
            Assert.Equal(Host.LastUsed, NewItems.GetDateOfLastUsed());
            Assert.True(DateTime.Parse((string)Registry.CurrentUser.OpenSubKey(key).GetValue("LastUsedDate")) > Host.LastUsed);

            string feed = Path.Combine(Path.GetTempPath(), "egis-new-items-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(feed, "<rss version=\"2.0\"><channel><title>t</title><link>http://localhost/</link><description>d</description>"
                + Item("at the last use", Host.LastUsed) + Item("a second later", Host.LastUsed.AddSeconds(1))
                + "<item><title>undated</title></item></channel></rss>");
            RssChannel channel = RssFeed.Read(feed).Channels[0];

            // The item dated exactly at the last use and the undated item are both left out.
            Assert.Equal(new[] { "a second later" }, NewItems.GetNewItemsFromChannel(channel).Cast<RssItem>().Select(item => item.Title));
        }

        private static string Item(string title, DateTime date)
        {
            // The "r" format writes an RFC 1123 date in UTC, which suits the RSS pubDate field.
            return "<item><title>" + title + "</title><pubDate>" + date.ToUniversalTime().ToString("r") + "</pubDate></item>";
        }

        [Fact]
        public void LayerEnumerationRewindsOnAddAndEndsWithSFalse()
        {
            Layer first = new Layer { Name = "first" }, second = new Layer { Name = "second" };
            MyEnumLayer layers = new MyEnumLayer();
            layers.Add(first);
            Assert.Same(first, layers.Next());

            // Adding a layer rewinds the enumerator, so the next Next call returns the first layer
            // again.
            layers.Add(second);
            Assert.Same(first, layers.Next());
            Assert.Same(second, layers.Next());
            // An ErrorCode of 1 is S_FALSE, which signals the end of the list.
            Assert.Equal(1, Assert.Throws<COMException>(() => layers.Next()).ErrorCode);
        }
    }
}
