/*
 * Window that decodes one IMU calibration frame and displays its accelerometer and gyroscope bias,
 * scale and rotation terms, together with the last calibration time, a calibrated flag and a
 * calibration count. DecodeCalibrate checks the frame's length field and its CRC-32 trailer, then
 * reads every field at a fixed offset and writes it to the labels and text blocks. The exit button
 * only closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuaneRo.Pages
{
    /// <summary>
    /// CalibrateInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CalibrateInfo : Window
    {
        public CalibrateInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns false on a CRC mismatch or on any exception, such as an array too short for the
        /// offsets read, and shows the exception text in that case. Otherwise returns true,
        /// including when the length field is not 199, in which case nothing is displayed.
        /// </summary>
        public bool DecodeCalibrate(byte[] data)
        {
            try
            {
                Base.SerialCom.ImuCalibrate imuCalibrate = new Base.SerialCom.ImuCalibrate();
                // Id is read from offset 2 and Len from offset 5, each two bytes wide.
                imuCalibrate.Id = BitConverter.ToUInt16(data, 2);
                imuCalibrate.Len = BitConverter.ToUInt16(data, 5);
                // 199 is the size of the payload read below: 24 doubles from offset 7 fill bytes 7
                // to 198, then a 4-byte timestamp at 199, a flag byte at 203 and a 2-byte count at
                // 204, giving 192 + 4 + 1 + 2 = 199.
                if (imuCalibrate.Len == 199)
                {
                    // The last four bytes hold the checksum, computed over every byte before them;
                    // a mismatch returns false before any displayed value changes.
                    UInt32 sc = BitConverter.ToUInt32(data, data.Length - 4);
                    UInt32 dc = Base.Helper.Safe.crc_crc32(1, data, (uint)(data.Length - 4));
                    if (sc != dc)
                    {

                        return false;
                    }


                    Base.SerialCom.ImuCalibratePayLoad imuCalibratePayLoad;
                    UInt32 timestamp;
                    byte isCalibrate;
                    UInt16 calibrateCount;
                    
                    imuCalibratePayLoad.bias_accx = BitConverter.ToDouble(data, 7);
                    imuCalibratePayLoad.bias_accy = BitConverter.ToDouble(data, 15);
                    imuCalibratePayLoad.bias_accz = BitConverter.ToDouble(data, 23);
                    // From offset 31 the nine accelerometer terms form a 3x3 matrix read row by
                    // row, with the scales on the diagonal and the rotation terms off it; the
                    // gyroscope block from offset 127 uses the same layout.
                    imuCalibratePayLoad.scale_accx = BitConverter.ToDouble(data, 31);
                    imuCalibratePayLoad.rotation_accxy = BitConverter.ToDouble(data, 39);
                    imuCalibratePayLoad.rotation_accxz = BitConverter.ToDouble(data, 47);
                    imuCalibratePayLoad.rotation_accyx = BitConverter.ToDouble(data, 55);
                    imuCalibratePayLoad.scale_accy = BitConverter.ToDouble(data, 63);
                    imuCalibratePayLoad.rotation_accyz = BitConverter.ToDouble(data, 71);
                    imuCalibratePayLoad.rotation_acczx = BitConverter.ToDouble(data, 79);
                    imuCalibratePayLoad.rotation_acczy = BitConverter.ToDouble(data, 87);
                    imuCalibratePayLoad.scale_accz = BitConverter.ToDouble(data, 95);
                    imuCalibratePayLoad.bias_gyrx = BitConverter.ToDouble(data, 103);
                    imuCalibratePayLoad.bias_gyry = BitConverter.ToDouble(data, 111);
                    imuCalibratePayLoad.bias_gyrz = BitConverter.ToDouble(data, 119);
                    imuCalibratePayLoad.scale_gyrx = BitConverter.ToDouble(data, 127);
                    imuCalibratePayLoad.rotation_gyrxy = BitConverter.ToDouble(data, 135);
                    imuCalibratePayLoad.rotation_gyrxz = BitConverter.ToDouble(data, 143);
                    imuCalibratePayLoad.rotation_gyryx = BitConverter.ToDouble(data, 151);
                    imuCalibratePayLoad.scale_gyry = BitConverter.ToDouble(data, 159);
                    imuCalibratePayLoad.rotation_gyryz = BitConverter.ToDouble(data, 167);
                    imuCalibratePayLoad.rotation_gyrzx = BitConverter.ToDouble(data, 175);
                    imuCalibratePayLoad.rotation_gyrzy = BitConverter.ToDouble(data, 183);
                    imuCalibratePayLoad.scale_gyrz = BitConverter.ToDouble(data, 191);
                    timestamp = BitConverter.ToUInt32(data, 199);
                    isCalibrate = data[203];
                    calibrateCount = BitConverter.ToUInt16(data, 204);
                   

                    // Values are shown with default double formatting in the current culture.
                    tb_bias_accx.Text = imuCalibratePayLoad.bias_accx.ToString();
                    tb_bias_accy.Text = imuCalibratePayLoad.bias_accy.ToString();
                    tb_bias_accz.Text = imuCalibratePayLoad.bias_accz.ToString();
                    tb_scale_accx.Text = imuCalibratePayLoad.scale_accx.ToString();
                    tb_rotation_accxy.Text = imuCalibratePayLoad.rotation_accxy.ToString();
                    tb_rotation_accxz.Text = imuCalibratePayLoad.rotation_accxz.ToString();
                    tb_rotation_accyx.Text = imuCalibratePayLoad.rotation_accyx.ToString();
                    tb_scale_accy.Text = imuCalibratePayLoad.scale_accy.ToString();
                    tb_rotation_accyz.Text = imuCalibratePayLoad.rotation_accyz.ToString();
                    tb_rotation_acczx.Text = imuCalibratePayLoad.rotation_acczx.ToString();
                    tb_rotation_acczy.Text = imuCalibratePayLoad.rotation_acczy.ToString();
                    tb_scale_accz.Text = imuCalibratePayLoad.scale_accz.ToString();
                    tb_bias_gyrx.Text = imuCalibratePayLoad.bias_gyrx.ToString();
                    tb_bias_gyry.Text = imuCalibratePayLoad.bias_gyry.ToString();
                    tb_bias_gyrz.Text = imuCalibratePayLoad.bias_gyrz.ToString();
                    tb_scale_gyrx.Text = imuCalibratePayLoad.scale_gyrx.ToString();
                    tb_rotation_gyrxy.Text = imuCalibratePayLoad.rotation_gyrxy.ToString();
                    tb_rotation_gyrxz.Text = imuCalibratePayLoad.rotation_gyrxz.ToString();
                    tb_rotation_gyryx.Text = imuCalibratePayLoad.rotation_gyryx.ToString();
                    tb_scale_gyry.Text = imuCalibratePayLoad.scale_gyry.ToString();
                    tb_rotation_gyryz.Text = imuCalibratePayLoad.rotation_gyryz.ToString();
                    tb_rotation_gyrzx.Text = imuCalibratePayLoad.rotation_gyrzx.ToString();
                    tb_rotation_gyrzy.Text = imuCalibratePayLoad.rotation_gyrzy.ToString();
                    tb_scale_gyrz.Text = imuCalibratePayLoad.scale_gyrz.ToString();

                    // The timestamp is taken as seconds since the Unix epoch and shown in local
                    // time, with the zone offset in force at that moment.
                    DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    startTime = startTime.AddSeconds(timestamp).ToLocalTime();
                    lbTime.Content = string.Format("最后一次标定的时间: {0}", startTime); ;
                    // Only a flag byte of 1 reads as calibrated; any other value shows as not
                    // calibrated.
                    lbIsCalibrate.Content = isCalibrate == 1 ? "是否标定: 是" : "是否标定: 否";
                    lbCalibrateCount.Content = string.Format("标定次数: {0}", calibrateCount);

                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }

            return true;
        }

        private void btExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
