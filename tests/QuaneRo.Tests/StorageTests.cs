/*
 * Checks FileHelper's log, CSV and config files, SysConfig's save and load, and DiffSign's code
 * table. The files live under SysLog, Data and Config below Safe.GetMapPath. Each test deletes its
 * file first or in a finally block, so a rerun starts from the same state. The Header.ini and
 * SysConfig tests remove what they wrote afterwards, because later CSV writes and SysConfig
 * instances read those files.
 */
using System.IO;
using Base.BLL;
using Base.Helper;
using Xunit;

namespace QuaneRo.Tests
{
    public class FileHelperTests
    {
        private readonly FileHelper fh = new FileHelper();

        [Fact]
        public void LogAppendsLinesUnderSysLogWithALogExtension()
        {
            // log adds ".log" to the name, writes under SysLog and appends one line per call.
            string file = Path.Combine(Safe.GetMapPath("/SysLog/"), "TestLog.log");
            File.Delete(file);
            Assert.True(fh.log("first", "TestLog"));
            Assert.True(fh.log("second", "TestLog"));
            Assert.Equal(new[] { "first", "second" }, TestFrames.ReadLines(file));
        }

        [Fact]
        public void WriteTxtAddsTheHeaderOnlyToANewFile()
        {
            string file = Path.Combine(TestFrames.DataDir, "HeaderTest.csv");
            File.Delete(file);
            // Header type 1 writes the Chinese column names as the first line of a new file; the
            // second call finds the file already there and only appends.
            fh.WriteTxt("1,2", "HeaderTest.csv", 1);
            fh.WriteTxt("3,4", "HeaderTest.csv", 1);
            string[] lines = TestFrames.ReadLines(file);
            // Three lines: the header, "1,2" and "3,4".
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("横滚角(°),俯仰角(°)", lines[0]);
            Assert.Equal("3,4", lines[2]);
        }

        [Fact]
        public void ConfigRoundTripsWithoutTheTrailingNewline()
        {
            Assert.True(fh.WriteConfig("a\r\nb\r\n", "RoundTrip"));
            // The trailing CRLF is dropped on read, and a config that does not exist reads as an
            // empty string.
            Assert.Equal("a\r\nb", fh.ReadConfig("RoundTrip"));
            Assert.Equal("", fh.ReadConfig("NoSuchConfig"));
        }

        [Fact]
        public void HeaderIniReplacesOrBlanksTheHeaders()
        {
            string headerIni = Path.Combine(Safe.GetMapPath("/Config/"), "Header.ini");
            string nav = Path.Combine(TestFrames.DataDir, "HeaderIniNav.csv");
            string gps = Path.Combine(TestFrames.DataDir, "HeaderIniGps.csv");
            File.Delete(nav);
            File.Delete(gps);
            try
            {
                fh.WriteConfig("my,own,header\r\n[null]\r\n默认", "Header.ini");
                fh.WriteTxt("1", "HeaderIniNav.csv", 1);
                fh.WriteTxt("2", "HeaderIniGps.csv", 2);
                Assert.Equal(new[] { "my,own,header", "1" }, TestFrames.ReadLines(nav));
                Assert.Equal(new[] { "2" }, TestFrames.ReadLines(gps));
            }
            finally
            {
                // Removed even when an assert fails, since FileHelper would otherwise keep
                // applying these headers to later CSV files.
                File.Delete(headerIni);
            }
        }
    }

    public class SysConfigTests
    {
        private static string StoredFile => Path.Combine(Safe.GetMapPath("/Config/"), "SysConfig.ini");

        [Fact]
        public void SavedSettingsAreLoadedByANewInstance()
        {
            try
            {
                var saved = new SysConfig { MapPointSize = 7, MapLineColor = "Blue", MapLineDashStyle3 = "2", IsFixNum = true, MapReplayInterval = 50 };
                Assert.True(saved.SaveConfig());

                // A new instance picks up the stored file when it is constructed.
                var loaded = new SysConfig();
                Assert.Equal(7, loaded.MapPointSize);
                Assert.Equal("Blue", loaded.MapLineColor);
                Assert.Equal("2", loaded.MapLineDashStyle3);
                Assert.True(loaded.IsFixNum);
                Assert.Equal(50, loaded.MapReplayInterval);
                // IsDebugMode was never set, so it keeps its default false through the round trip.
                Assert.False(loaded.IsDebugMode);
            }
            finally
            {
                File.Delete(StoredFile);
            }
        }

        [Fact]
        public void AStoredFileWithTooFewLinesLeavesTheDefaults()
        {
            try
            {
                // Only three lines are stored, too few for a load, so the new instance keeps all
                // its defaults and the 999 is not applied.
                new FileHelper().WriteConfig("1\r\n999\r\n5", "SysConfig");
                var loaded = new SysConfig();
                Assert.Equal(0, loaded.AltiType);
                Assert.Equal(200, loaded.WinRefreshInterval);
                Assert.Equal(1000, loaded.CurveMaxPoint);
            }
            finally
            {
                File.Delete(StoredFile);
            }
        }
    }

    public class DiffSignTests
    {
        [Fact]
        public void KnownCodesGiveTheirNameAndValueAndUnknownCodesGiveEmptyText()
        {
            var sign = new DiffSign();
            // Known codes map to a name and to a value with an English and a Chinese label. 99 is
            // not in the table and gives empty text for both.
            Assert.Equal("PSRDIFF", sign.GetName(17));
            Assert.Equal("NARROW_INT,窄巷固定解", sign.GetValue(50));
            Assert.Equal("", sign.GetName(99));
            Assert.Equal("", sign.GetValue(99));
        }
    }
}
