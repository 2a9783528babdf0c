/*
 * Tests the text helpers. E-mail addresses are trimmed, split and compared without case, HTML
 * bodies are cut out and their image paths rewritten, and version numbers compare part by part.
 * Byte counts print with units through a format provider, enum members map to and from description
 * attributes, and stream extension methods copy data to files, streams and arrays. The two nested
 * MemoryStream subclasses imitate streams that cannot seek or that return short reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C2Common.EnumExtensions;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// J9 e-mail addresses, J10 HTML text, J11 version numbers, J12 byte counts, J13 enum
    /// descriptions, J14 stream copying.
    /// </summary>
    public class TextHelperTests
    {
        [Fact]
        public void EmailAddressSplitsChecksAndComparesIgnoringCase()
        {
            // Surrounding spaces are trimmed; UserName and Domain are the parts before and after
            // the @, with their case kept.
            CEmailAddress email = new CEmailAddress("  John.Smith@Example.com ");
            Assert.Equal("John.Smith@Example.com", email.Value);
            Assert.Equal("John.Smith", email.UserName);
            Assert.Equal("Example.com", email.Domain);
            Assert.True(email.IsValidFormat());

            // == and Equals against a string ignore case, and the two instances in the HashSet
            // collapse to one, so hashing must ignore case too.
            Assert.True(email == "john.smith@example.com");
            Assert.True(email.Equals("JOHN.SMITH@EXAMPLE.COM"));
            Assert.True(email != new CEmailAddress("jane@example.com"));
            Assert.Single(new HashSet<CEmailAddress> { email, new CEmailAddress("john.smith@example.com") });
            // A null CEmailAddress compared with a string gives false from either side instead of
            // throwing.
            CEmailAddress none = null;
            Assert.False(none == "john.smith@example.com" || "john.smith@example.com" == none);

            // The rejected inputs are an empty string, a missing domain, a missing user, a double
            // dot, a domain without a dot and an unquoted space; the accepted ones are a quoted
            // local part with a space, a bracketed IP literal and a non-ASCII domain.
            string[] aInvalid = { "", "john@", "@example.com", "a..b@example.com", "john@example", "john smith@example.com" };
            Assert.All(aInvalid, s => Assert.False(new CEmailAddress(s).IsValidFormat(), s));
            string[] aValid = { "\"john smith\"@example.com", "john@[10.0.0.1]", "jan@bücher.de" };
            Assert.All(aValid, s => Assert.True(new CEmailAddress(s).IsValidFormat(), s));
        }

        [Fact]
        public void HtmlBodyIsExtractedAndTextEncoded()
        {
            string strHtml = "<html><head></head><BODY style=\"color:red\" id=x>Hi <img src=\"http://web/a.png\"><img src=\"C:\\img\\b.png\"></body></html>";
            // The result is the text between the opening BODY tag, matched in any case and with
            // attributes, and the closing tag.
            Assert.Equal("Hi <img src=\"http://web/a.png\"><img src=\"C:\\img\\b.png\">", CHtmlHelpers.ExtractHtmlBody(strHtml));
            // Passing true wraps the body in a DIV that keeps the style attribute but drops the
            // id.
            Assert.StartsWith("<DIV style=\"color:red\">Hi", CHtmlHelpers.ExtractHtmlBody(strHtml, true));
            string strTop, strBottom;
            // This overload also returns what lies before and after the body, and the BODY tag
            // itself belongs to the top part.
            CHtmlHelpers.ExtractHtmlBody(strHtml, out strTop, out strBottom);
            Assert.Equal("<html><head></head><BODY style=\"color:red\" id=x>", strTop);
            Assert.Equal("</body></html>", strBottom);
            // Text without a body tag is returned unchanged.
            Assert.Equal("no body", CHtmlHelpers.ExtractHtmlBody("no body"));

            Assert.Equal(new[] { "http://web/a.png", "C:\\img\\b.png" }, CHtmlHelpers.ExtractAllImagesPath(strHtml));
            // Backslashes are turned into slashes first, and the relative form drops the folder's
            // leading slash, giving images/b.png.
            Assert.Contains("<img src=\"images/b.png\">", CHtmlHelpers.ReplaceImagesPathToRelative(strHtml.Replace('\\', '/'), "/images/"));
            // Every src is cut down to its file name and prefixed with the folder, whether the
            // name repeats or sits in a subfolder; the absolute form instead resolves each src
            // against the page's folder /web/, so x/b.png keeps its subfolder.
            string strSameTwice = "<img src=\"b.png\"><img src=\"b.png\"><img src=\"x/b.png\">";
            Assert.Equal("<img src=\"images/b.png\"><img src=\"images/b.png\"><img src=\"images/b.png\">", CHtmlHelpers.ReplaceImagesPathToRelative(strSameTwice, "images"));
            Assert.Equal("<img src=\"/web/b.png\"><img src=\"/web/b.png\"><img src=\"/web/x/b.png\">", CHtmlHelpers.ReplaceImagesPathToAbsolute(strSameTwice, "/web/page.html"));
            // Images loaded over http are removed.
            Assert.DoesNotContain("http://", CHtmlHelpers.RemoveWebImage(strHtml));

            // < and > become entities, and the & of an existing entity is escaped again, so &lt;
            // becomes &amp;lt;.
            Assert.Equal("a &amp;lt; &lt;b&gt;", CHtmlHelpers.EscapeHtmlEntities("a &lt; <b>"));
            // With true the angle brackets stay and é becomes the hex form &#xE9;; with false it
            // becomes the decimal form &#233;.
            Assert.Equal("<&#xE9;>", CHtmlHelpers.EncodeHtmlEntities("<é>", true));
            Assert.Equal("caf&#233;", CHtmlHelpers.EncodeHtmlEntities("café", false));
            // Only the unquoted id=C2Field_ form counts as a placeholder.
            Assert.True(CHtmlHelpers.IsPlaceholderTag("<span id=C2Field_12>"));
            Assert.False(CHtmlHelpers.IsPlaceholderTag("<span id=\"C2Field_12\">"));
        }

        [Fact]
        public void VersionNumbersCompareByParts()
        {
            // Parts may be separated by dots or commas and are compared as numbers, so 2.10 ranks
            // above 2.9.15 even though it would sort lower as text.
            CVersionNumber installed = new CVersionNumber("2.10");
            CVersionNumber offered = new CVersionNumber("2,9,15");
            Assert.True(installed > offered);
            Assert.True(offered < installed);
            Assert.True(offered <= installed && installed >= offered);
            // Missing trailing parts count as zero, so 1.0, 1.0.0 and 1 are all equal; ToString
            // always joins the parts with dots.
            Assert.True(new CVersionNumber("1.0") == new CVersionNumber("1.0.0"));
            Assert.False(new CVersionNumber("1.0") != new CVersionNumber("1"));
            Assert.Equal("2.9.15", offered.ToString());

            installed.Length = 4;
            Assert.Equal("2.10.0.0", installed.ToString());
            installed.Length = 1;
            Assert.Equal("2", installed.ToString());
            Assert.Throws<FormatException>(() => new CVersionNumber("1.x"));
        }

        [Fact]
        public void ByteCountsAreShownInUnits()
        {
            // The expected strings come from decimal ToString under the current culture, so the
            // test passes whatever the separators are. 1536 becoming 1.5 kB shows steps of 1024,
            // and the digit after fs sets the number of decimals, two when it is absent. With true
            // the unit is appended, with a space before B only.
            CFileSizeFormatProvider provider = new CFileSizeFormatProvider(true);
            Func<string, object, string> format = (f, v) => string.Format(provider, "{0:" + f + "}", v);
            Assert.Equal(512m.ToString("N2") + " B", format("fs", 512));
            Assert.Equal(1.5m.ToString("N2") + "kB", format("fs", 1536L));
            Assert.Equal(1m.ToString("N0") + "MB", format("fs0", 1048576));
            Assert.Equal(3m.ToString("N1") + "GB", format("fs1", 3.0 * 1024 * 1024 * 1024));
            // Passing false leaves out the unit.
            Assert.Equal(1.5m.ToString("N2"), string.Format(new CFileSizeFormatProvider(false), "{0:fs}", 1536));
            // Other format strings, and values that are not numbers such as the string "1536", are
            // formatted the ordinary way.
            Assert.Equal("FF", format("X", 255));
            Assert.Equal("1536", format("fs", "1536"));
        }

        /// <summary>
        /// Red has two descriptions: ToDescription gives the first, and FromDescription matches
        /// either; Green has none.
        /// </summary>
        enum EColor
        {
            [EnumDescription("Bright red"), EnumDescription("red")] Red,
            [EnumDescription("Deep blue")] Blue,
            Green,
        }

        [Fact]
        public void EnumMembersAreShownAndParsedByDescription()
        {
            Assert.Equal("Bright red", EColor.Red.ToDescription());
            // A member without a description gives an empty string.
            Assert.Equal("", EColor.Green.ToDescription());
            // The member the method is called on only fixes the enum type; case is ignored only
            // when true is passed, and a miss throws plain Exception.
            Assert.Equal(EColor.Blue, EColor.Red.FromDescription("Deep blue"));
            Assert.Equal(EColor.Red, EColor.Blue.FromDescription("red"));
            Assert.Equal(EColor.Blue, EColor.Red.FromDescription("DEEP BLUE", true));
            Assert.Throws<Exception>(() => EColor.Red.FromDescription("DEEP BLUE"));
        }

        /// <summary>
        /// A stream that cannot seek, as a network stream.
        /// </summary>
        class CForwardOnlyStream : MemoryStream
        {
            public CForwardOnlyStream(byte[] data) : base(data) { }
            /// <summary>
            /// Only CanSeek is overridden, so the test checks that GetAsArray works when CanSeek is
            /// false.
            /// </summary>
            public override bool CanSeek { get { return false; } }
        }

        /// <summary>
        /// A stream whose reads return at most 100 bytes, as a network stream's may.
        /// </summary>
        class CShortReadStream : MemoryStream
        {
            public CShortReadStream(byte[] data) : base(data) { }
            /// <summary>
            /// Caps each read at 100 bytes, so the 2990 bytes after position 10 take 30 reads, and
            /// a copier that stopped after one read would return only 100 bytes.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 100)); }
        }

        [Fact]
        public void StreamsAreCopiedToAndFromFiles()
        {
            // 3000 bytes, enough to need many reads; the byte cast wraps the values through 0 to
            // 255.
            byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            using (TestFolder folder = new TestFolder())
            {
                string strPath = folder.Combine("data.bin");
                // The whole stream is written to the file, and ReadFromFile then fills an empty
                // MemoryStream with the file's contents.
                new MemoryStream(data).WriteToFile(strPath, 7);
                Assert.Equal(data, File.ReadAllBytes(strPath));

                MemoryStream read = new MemoryStream();
                read.ReadFromFile(strPath);
                Assert.Equal(data, read.ToArray());
            }

            MemoryStream target = new MemoryStream();
            new MemoryStream(data).WriteToStream(target);
            Assert.Equal(data, target.ToArray());
            Assert.Equal(data, new MemoryStream(data).GetAsArray());
            Assert.Equal(data, new CForwardOnlyStream(data).GetAsArray());
            // GetAsArray reads from the current position, so starting at 10 yields the last 2990
            // bytes.
            Assert.Equal(data.Skip(10), new CShortReadStream(data) { Position = 10 }.GetAsArray());
        }
    }
}
