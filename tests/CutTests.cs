/*
 * Tests MainForm.Cut and both tokenizers against hand-traced listings. Sequence text is written to
 * temporary files for Cut, or wrapped in an in-memory reader for the tokenizers. Each test gets
 * its own worker with progress reporting on. Listings are compared after dropping carriage
 * returns, so the expected text holds only "\n".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using Xunit;

namespace ADNCutter
{
    public class CutTests
    {
        static string Write(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Progress reporting is switched on because Cut calls ReportProgress, which
        /// BackgroundWorker rejects with an exception when reporting is off.
        /// </summary>
        static BackgroundWorker Worker()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            return worker;
        }

        [Fact]
        public void PlainSitesCutEachFileAndReportIt()
        {
            string first = Write("AAGAATTCTT\nCCGGATCCAA\n");
            string second = Write("TTGGAT\nCCTT\n");
            BackgroundWorker worker = Worker();
            List<string> reported = new List<string>();
            worker.ProgressChanged += (s, e) =>
            {
                progressUpdate update = (progressUpdate)e.UserState;
                reported.Add(update.fileIndex + " " + update.FileName);
            };

            // The empty line between the two sites is skipped, leaving two enzymes.
            string listing = MainForm.Cut("G^AATTC\n\nG^GATCC\n", false, new[] { first, second }, worker);

            // Positions count bases across line breaks. The second line starts at 11, so GGATCC at
            // 13-18 cuts after 13. In the second file GGATCC spans the break at 3-8.
            Assert.Equal(first + "\n1-3 AAG\n4-13 AATTCTTCCG\n14-20 GATCCAA\n"
                + second + "\n1-3 TTG\n4-10 GATCCTT\n", listing.Replace("\r", ""));
            Assert.Contains("0 " + first, reported);
            Assert.Contains("1 " + second, reported);
            Assert.DoesNotContain("0 " + second, reported);
        }

        [Fact]
        public void RegularExpressionSitesCutAfterTheBeforeGroup()
        {
            string file = Write("AAGAATCTTGACTCAA");

            // The pattern becomes ((G))(A[ACGT]TC) with the after-part in group 3. GAATC at 3-7
            // and GACTC at 10-14 cut after 3 and 10.
            string listing = MainForm.Cut("(G)^A[ACGT]TC", true, new[] { file }, Worker());

            Assert.Equal(file + "\n1-3 AAG\n4-10 AATCTTG\n11-16 ACTCAA\n", listing.Replace("\r", ""));
        }

        /// <summary>
        /// Both tokenizers scan the last line too, a site at the end is followed by an empty token,
        /// and an empty file gives no token.
        /// </summary>
        [Theory]
        [InlineData("AAGAATTCTT", "AA 1-2|TT 9-10|")]
        [InlineData("AAAA\nGAATTCTTTT\n", "AAAA 1-4|TTTT 11-14|")]
        [InlineData("AAGAATTCTT\nCCGAATTCGG\nAAGAATTCTT\n", "AA 1-2|TTCC 9-12|GGAA 19-22|TT 29-30|")]
        [InlineData("AAGAA\nTTCTT", "AA 1-2|TT 9-10|")]
        [InlineData("AAGAATTC\n", "AA 1-2| 9-8|")]
        [InlineData("", "")]
        public void TokenizersCutTheLastLine(string text, string expected)
        {
            StringBuilder plain = new StringBuilder();
            ZENBEREXTokenizer tokenizer = new ZENBEREXTokenizer(Reader(text), new[] { "GAATTC" }, Worker(), new progressUpdate());
            while (tokenizer.HasToken())
            {
                Token token = tokenizer.NextToken();
                // Item holds only the text between sites, as in "AA 1-2", and Cut's AppendFragment
                // widens it by the site parts.
                plain.Append(token.Item + " " + token.sIndex + "-" + token.eIndex + "|");
            }

            StringBuilder regex = new StringBuilder();
            ZENBEREXTokenizerRE tokenizerRE = new ZENBEREXTokenizerRE(Reader(text), new[] { "(G)(AATTC)" }, new[] { 2 }, Worker(), new progressUpdate());
            while (tokenizerRE.HasToken())
            {
                TokenRE token = tokenizerRE.NextToken();
                regex.Append(token.Item + " " + token.sIndex + "-" + token.eIndex + "|");
            }

            // A site ending the text leaves an empty token whose start, 9, is one past its end, 8.
            Assert.Equal(expected, plain.ToString());
            Assert.Equal(expected, regex.ToString());
        }

        static StreamReader Reader(string text)
        {
            return new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }
    }
}
