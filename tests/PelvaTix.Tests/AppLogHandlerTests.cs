using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PelvaTix.Tests
{
    /// <summary>
    /// The activity log through AppLogHandler with no stage, in a temp working directory that
    /// holds its AppLog.sdf and the exported CSV.
    /// </summary>
    public class AppLogHandlerTests : WorkingDirectoryTest
    {
        string[] Export(AppLogHandler log)
        {
            log.ExportLogReport();
            return File.ReadAllLines(Directory.GetFiles(directory, "AppLog*.csv").Single());
        }

        /// <summary>
        /// A logged interval is exported as one row whose values sit under the header names of
        /// their columns.
        /// </summary>
        [Fact]
        public void LoggedIntervalIsOneRowUnderItsHeaders()
        {
            AppLogHandler log = new AppLogHandler(null);
            log.currentSegment = "2";
            log.ActiveTime = 42;
            log.AddLogEvent();

            string[] lines = Export(log);

            Assert.Equal(2, lines.Length);
            string[] headers = lines[0].Split(',').Select(h => h.Trim()).ToArray();
            string[] values = Regex.Matches(lines[1], "\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(headers.Length, values.Length);
            var row = headers.Zip(values, (h, v) => new { h, v }).ToDictionary(p => p.h, p => p.v);
            Assert.InRange(DateTime.Parse(row["TimeStamp"]), DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Equal("2", row["Segment"]);
            Assert.Equal("10000", row["LogInterval"]);
            Assert.Equal("42", row["TotalActiveTime"]);
        }

        /// <summary>
        /// With no segment set, an interval writes no row and the export holds only the header.
        /// </summary>
        [Fact]
        public void NoRowWithoutSegment()
        {
            AppLogHandler log = new AppLogHandler(null);
            log.ActiveTime = 42;
            log.AddLogEvent();

            Assert.Single(Export(log));
        }
    }
}
