/*
 * Checks three standalone parts: the CRC used for YMODEM blocks, the failure path of a multi-file
 * YMODEM upload, and the GCJ Mercator projection behind the map.
 */
using System;
using System.Text;
using GMap.NET;
using QuaneRo.GIS.MapProviders;
using QuaneRo.Pages;
using Xunit;

namespace QuaneRo.Tests
{
    public class QuaneRoPartsTests
    {
        [Fact]
        public void YmodemBlockCrcIsCrc16XmodemFromZeroAndAMissingFileListFailsTheUpdate()
        {
            var crc = new Crc16Ccitt(InitialCrcValue.Zeros);
            // 0x31C3 is the well-known CRC-16/XMODEM check value for the ASCII digits 1 to 9.
            Assert.Equal(0x31C3, crc.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));

            var ymodem = new Ymodem { PortName = "/dev/quanero-no-such-port", BaudRate = 115200 };
            object result = null;
            // The result arrives as the event's sender, a boxed bool, so the assert compares it
            // with false as an object.
            ymodem.DownloadResultEvent += (sender, e) => result = sender;
            ymodem.YmodemUploadMoreFile();
            Assert.Equal(false, result);
        }

        [Fact]
        public void MapProjectionRoundTripsAWgs84PointWithinACentimetre()
        {
            var projection = MercatorProjectionGCJ.Instance;
            const double lat = 31.2304167, lng = 121.4737012;
            GPoint pixel = projection.FromLatLngToPixel(lat, lng, 24);
            PointLatLng back = projection.FromPixelToLatLng(pixel.X, pixel.Y, 24);
            // 111320 metres per degree approximates a degree of latitude, and eastward distance is
            // scaled by the cosine of the latitude.
            double metresNorth = (back.Lat - lat) * 111320;
            double metresEast = (back.Lng - lng) * 111320 * Math.Cos(lat * Math.PI / 180);
            Assert.True(Math.Sqrt(metresNorth * metresNorth + metresEast * metresEast) < 0.01);
        }

        [Fact]
        public void OnlyPointsInChinaAreMovedByTheGcjOffset()
        {
            PointLatLng shanghai = MercatorProjectionGCJ.WgsToGcj(31.2304, 121.4737);
            // 0.545 rad is about 31.2 degrees, the latitude of the test point.
            double metres = Math.Sqrt(Math.Pow((shanghai.Lat - 31.2304) * 111320, 2) + Math.Pow((shanghai.Lng - 121.4737) * 111320 * Math.Cos(0.545), 2));
            Assert.InRange(metres, 100, 1000);

            // This point lies outside China, so its coordinates come back unchanged and compare
            // exactly.
            PointLatLng paris = MercatorProjectionGCJ.WgsToGcj(48.8566, 2.3522);
            Assert.Equal(48.8566, paris.Lat);
            Assert.Equal(2.3522, paris.Lng);
        }
    }
}
