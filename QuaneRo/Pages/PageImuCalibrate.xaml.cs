/*
 * Lets the user view and edit 24 IMU calibration numbers in text boxes, fill them from the first
 * line of a CSV file, send them to a device over the shared serial port, and read them back. The
 * accelerometer and gyroscope values follow one fixed order in the CSV columns, the outgoing
 * payload and the decoded reply, so all three must change together: three biases, then nine scale
 * and rotation terms, per sensor. Every outgoing frame is frame.Head, Id, Len, an optional body,
 * then a CRC32 over all bytes before it. Writing sends the parameter frame, waits 300 ms, then
 * sends a frame with Id 5. Reading sends Id 263, and a reply that reaches DecodeParameter with
 * msgid 263 is unpacked by DecodeCalibrate into the same boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Base.SerialCom;
using Base.Helper;
using System.IO.Compression;
using System.Data;
using ScottPlot;
using Base.BLL;

using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace QuaneRo.Pages
{
    /// <summary>
    /// PageImuCalibrate.xaml 的交互逻辑
    /// </summary>
    public partial class PageImuCalibrate : Page, IParentWin
    {
        private MainWindow _parentWin;
        /// <summary>
        /// Plain get/set over _parentWin, satisfying IParentWin.
        /// </summary>
        public MainWindow ParentWindow
        {
            get { return _parentWin; }
            set { _parentWin = value; }
        }
        //定义消息码
       
        const ushort msgCalibrateId = 100, msgCalibratePayLoadLen = 192;
        /// <summary>
        /// Shared serial connection from ComServer's singleton accessor; every send and every
        /// open-state check on this page goes through it.
        /// </summary>
        private ComServer com = ComServer.GetInstence();
        
        /// <summary>
        /// Reads the CSV chosen in BT_loadfile_Click; exceptions from its ReadFile are turned into
        /// a message box in OpenCalibrateFile.
        /// </summary>
        FileHelper calibratefile = new FileHelper();

        /// <summary>
        /// Path from the file dialog, set just before OpenCalibrateFile reads it; it keeps the last
        /// chosen path between loads.
        /// </summary>
        string m_strFileName;
        Task openfiletask;
       
       
        /// <summary>
        /// Fixes the page, its border and its viewer at 650 units high; InitializeComponent must
        /// run first, because the named XAML elements are only assigned there.
        /// </summary>
        public PageImuCalibrate()
        {
            InitializeComponent();
            page.Height = 650;
            border.Height = 650;
            viewer.Height = 650;
        }

        /// <summary>
        /// Lets the user pick a .CSV file and loads it synchronously on the UI thread, with the
        /// button disabled only for the length of that call. The load's bool result is dropped
        /// here, since any failure has already been reported in a message box.
        /// </summary>
        private void BT_loadfile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "CSV文件|*.CSV";
            // Cancelling the dialog leaves m_strFileName and every box unchanged.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                m_strFileName = openFileDialog.FileName;
                BT_loadfile.IsEnabled = false;
                CalibrateFile();
                BT_loadfile.IsEnabled = true;
            }
        }
        /// <summary>
        /// Returns OpenCalibrateFile's result unchanged.
        /// </summary>
        private bool CalibrateFile()
        {
            return OpenCalibrateFile();
        }

        /// <summary>
        /// Fills the 24 parameter boxes from the first line of the file, which must hold at least
        /// 24 comma-separated numbers; extra columns and all later lines are ignored. Fields are
        /// checked in order and the method stops at the first non-numeric one, so boxes before it
        /// already show the new values while the rest keep their old text. Example: a first line
        /// "0.1,0.2,x,..." sets tb_bias_accx and tb_bias_accy, then reports "tb_bias_accz=x" and
        /// returns false.
        /// </summary>
        private bool OpenCalibrateFile()
        {
            string data;
            try
            {
                 // A read failure is shown as its exception text and returns false before any box
                 // is touched.
                 data = calibratefile.ReadFile(m_strFileName);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
            // Splitting on '\n' alone leaves a trailing '\r' on each line of a CRLF file.
            // Double.TryParse tolerates that whitespace, but the box then receives the raw field
            // text including it.
            string[] lines = data.Split('\n');
            int len = lines.Length;

            string[] linedata0 = lines[0].Split(',');
            // Fewer than 24 fields rejects the whole file before any box changes. An empty file
            // splits into one empty field and also lands here.
            if (linedata0.Length < 24)
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误!");
                return false;
            }
            Double val;

            if (Double.TryParse(linedata0[0], out val))
            {
                tb_bias_accx.Text = linedata0[0].ToString();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,bias_accx=" + linedata0[0]);
                return false;
            }
            if (Double.TryParse(linedata0[1], out val))
            {
                tb_bias_accy.Text = linedata0[1];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_bias_accy=" + linedata0[1]);
                return false;
            }
            if (Double.TryParse(linedata0[2], out val))
            {
                tb_bias_accz.Text = linedata0[2];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_bias_accz=" + linedata0[2]);
                return false;
            }
            // Columns 3 to 11 hold the nine accelerometer scale and rotation terms, with the scale
            // terms at columns 3, 7 and 11, matching the order BT_writepara_Click packs them.
            if (Double.TryParse(linedata0[3], out val))
            {
                tb_scale_accx.Text = linedata0[3];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_scale_accx=" + linedata0[3]);
                return false;
            }
            if (Double.TryParse(linedata0[4], out val))
            {
                tb_rotation_accxy.Text = linedata0[4];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_accxy=" + linedata0[4]);
                return false;
            }
            if (Double.TryParse(linedata0[5], out val))
            {
                tb_rotation_accxz.Text = linedata0[5];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_accxz=" + linedata0[5]);
                return false;
            }
            if (Double.TryParse(linedata0[6], out val))
            {
                tb_rotation_accyx.Text = linedata0[6];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_accyx=" + linedata0[6]);
                return false;
            }
            if (Double.TryParse(linedata0[7], out val))
            {
                tb_scale_accy.Text = linedata0[7];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_scale_accy=" + linedata0[7]);
                return false;
            }
            if (Double.TryParse(linedata0[8], out val))
            {
                tb_rotation_accyz.Text = linedata0[8];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_accyz=" + linedata0[8]);
                return false;
            }
            if (Double.TryParse(linedata0[9], out val))
            {
                tb_rotation_acczx.Text = linedata0[9];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_acczx=" + linedata0[9]);
                return false;
            }
            if (Double.TryParse(linedata0[10], out val))
            {
                tb_rotation_acczy.Text = linedata0[10];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_acczy=" + linedata0[10]);
                return false;
            }
            if (Double.TryParse(linedata0[11], out val))
            {
                tb_scale_accz.Text = linedata0[11];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_scale_accz=" + linedata0[11]);
                return false;
            }
            // Columns 12 to 23 repeat the accelerometer layout for the gyroscope: three biases,
            // then nine scale and rotation terms with scales at 15, 19 and 23.
            if (Double.TryParse(linedata0[12], out val))
            {
                tb_bias_gyrx.Text = linedata0[12];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_bias_gyrx=" + linedata0[12]);
                return false;
            }
            if (Double.TryParse(linedata0[13], out val))
            {
                tb_bias_gyry.Text = linedata0[13];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_bias_gyry=" + linedata0[13]);
                return false;
            }
            if (Double.TryParse(linedata0[14], out val))
            {
                tb_bias_gyrz.Text = linedata0[14];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_bias_gyrz=" + linedata0[14]);
                return false;
            }
            if (Double.TryParse(linedata0[15], out val))
            {
                tb_scale_gyrx.Text = linedata0[15];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_scale_gyrx=" + linedata0[15]);
                return false;
            }
            if (Double.TryParse(linedata0[16], out val))
            {
                tb_rotation_gyrxy.Text = linedata0[16];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_gyrxy=" + linedata0[16]);
                return false;
            }
            if (Double.TryParse(linedata0[17], out val))
            {
                tb_rotation_gyrxz.Text = linedata0[17];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_gyrxz=" + linedata0[17]);
                return false;
            }
            if (Double.TryParse(linedata0[18], out val))
            {
                tb_rotation_gyryx.Text = linedata0[18];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_gyryx=" + linedata0[18]);
                return false;
            }
            if (Double.TryParse(linedata0[19], out val))
            {
                tb_scale_gyry.Text = linedata0[19];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_scale_gyry=" + linedata0[19]);
                return false;
            }
            if (Double.TryParse(linedata0[20], out val))
            {
                tb_rotation_gyryz.Text = linedata0[20];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_gyryz=" + linedata0[20]);
                return false;
            }
            if (Double.TryParse(linedata0[21], out val))
            {
                tb_rotation_gyrzx.Text = linedata0[21];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_gyrzx=" + linedata0[21]);
                return false;
            }
            if (Double.TryParse(linedata0[22], out val))
            {
                tb_rotation_gyrzy.Text = linedata0[22];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_rotation_gyrzy=" + linedata0[22]);
                return false;
            }
            if (Double.TryParse(linedata0[23], out val))
            {
                tb_scale_gyrz.Text = linedata0[23];
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("文件数据格式错误,tb_scale_gyrz=" + linedata0[23]);
                return false;
            }

            // Reached only when all 24 fields parsed and every box was updated.
            return true;
        }
        /// <summary>
        /// Has no body, so typing in a box changes nothing until BT_writepara_Click reads the
        /// boxes.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        /// <summary>
        /// Builds and sends the calibration frame from the 24 boxes, then requests a flash write.
        /// The frame is frame.Head, frame.Id and frame.Len as ImuCalibrate sets them, the 24
        /// doubles in box order, a UTC timestamp, then a CRC32 of everything before it. Every
        /// multi-byte value goes through BitConverter, so it uses the machine's byte order.
        /// </summary>
        private void BT_writepara_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImuCalibrate frame = new ImuCalibrate(); //组合标定帧

                ImuCalibratePayLoad payload;    //数据体数据
                // Whole seconds since 1970-01-01 UTC, truncated by the cast to uint; for example,
                // a clock 90.7 s past the epoch gives 90. DecodeCalibrate turns a received value
                // of this form back into local time.
                uint iset_time = (uint)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                DateTime datetimer = DateTime.Now.ToUniversalTime();
                // The port check runs before any box is parsed, so a closed port reports only
                // that, even if some boxes hold bad text.
                if (com.State != SeralState.Open)
                {
                    MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Parsed with the current culture, like the CSV loader, so both accept the same
                // decimal separator; a bad value throws into the catch below.
                payload.bias_accx = Convert.ToDouble(tb_bias_accx.Text);
                payload.bias_accy = Convert.ToDouble(tb_bias_accy.Text);
                payload.bias_accz = Convert.ToDouble(tb_bias_accz.Text);
                payload.scale_accx = Convert.ToDouble(tb_scale_accx.Text);
                payload.rotation_accxy = Convert.ToDouble(tb_rotation_accxy.Text);
                payload.rotation_accxz = Convert.ToDouble(tb_rotation_accxz.Text);
                payload.rotation_accyx = Convert.ToDouble(tb_rotation_accyx.Text);
                payload.scale_accy = Convert.ToDouble(tb_scale_accy.Text);
                payload.rotation_accyz = Convert.ToDouble(tb_rotation_accyz.Text);
                payload.rotation_acczx = Convert.ToDouble(tb_rotation_acczx.Text);
                payload.rotation_acczy = Convert.ToDouble(tb_rotation_acczy.Text);
                payload.scale_accz = Convert.ToDouble(tb_scale_accz.Text);
                payload.bias_gyrx = Convert.ToDouble(tb_bias_gyrx.Text);
                payload.bias_gyry = Convert.ToDouble(tb_bias_gyry.Text);
                payload.bias_gyrz = Convert.ToDouble(tb_bias_gyrz.Text);
                payload.scale_gyrx = Convert.ToDouble(tb_scale_gyrx.Text);
                payload.rotation_gyrxy = Convert.ToDouble(tb_rotation_gyrxy.Text);
                payload.rotation_gyrxz = Convert.ToDouble(tb_rotation_gyrxz.Text);
                payload.rotation_gyryx = Convert.ToDouble(tb_rotation_gyryx.Text);
                payload.scale_gyry = Convert.ToDouble(tb_scale_gyry.Text);
                payload.rotation_gyryz = Convert.ToDouble(tb_rotation_gyryz.Text);
                payload.rotation_gyrzx = Convert.ToDouble(tb_rotation_gyrzx.Text);
                payload.rotation_gyrzy = Convert.ToDouble(tb_rotation_gyrzy.Text);
                payload.scale_gyrz = Convert.ToDouble(tb_scale_gyrz.Text);

                // Each AddRange appends in wire order, so reordering these calls changes the frame
                // layout the receiver sees.
                List<byte> bytes = new List<byte>();

                bytes.AddRange(frame.Head);     //写入帧头
                bytes.AddRange(BitConverter.GetBytes(frame.Id));    //写入Id
                bytes.AddRange(BitConverter.GetBytes(frame.Len));       //写入数据体长度

                // Payload of 24 doubles at 8 bytes each, 192 bytes in all, in the same order as
                // the CSV columns and the decoded reply.
                bytes.AddRange(BitConverter.GetBytes(payload.bias_accx));
                bytes.AddRange(BitConverter.GetBytes(payload.bias_accy));
                bytes.AddRange(BitConverter.GetBytes(payload.bias_accz));
                bytes.AddRange(BitConverter.GetBytes(payload.scale_accx));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_accxy));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_accxz));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_accyx));
                bytes.AddRange(BitConverter.GetBytes(payload.scale_accy));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_accyz));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_acczx));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_acczy));
                bytes.AddRange(BitConverter.GetBytes(payload.scale_accz));
                bytes.AddRange(BitConverter.GetBytes(payload.bias_gyrx));
                bytes.AddRange(BitConverter.GetBytes(payload.bias_gyry));
                bytes.AddRange(BitConverter.GetBytes(payload.bias_gyrz));
                bytes.AddRange(BitConverter.GetBytes(payload.scale_gyrx));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_gyrxy));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_gyrxz));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_gyryx));
                bytes.AddRange(BitConverter.GetBytes(payload.scale_gyry));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_gyryz));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_gyrzx));
                bytes.AddRange(BitConverter.GetBytes(payload.rotation_gyrzy));
                bytes.AddRange(BitConverter.GetBytes(payload.scale_gyrz));

                // The timestamp follows the doubles and comes before the CRC.
                bytes.AddRange(BitConverter.GetBytes(iset_time));

                // The CRC covers every byte appended so far: head, Id, Len, payload and timestamp.
                // It is computed before being appended, so it is never part of its own input.
                frame.Crc = Safe.crc_crc32(1, bytes.ToArray(), (uint)bytes.Count);

                bytes.AddRange(BitConverter.GetBytes(frame.Crc));        //写入校验值
                com.SendMsg(bytes.ToArray());

                // Blocks the UI thread for 300 ms, so the flash command goes out as a separate,
                // later frame instead of right behind the parameters.
                System.Threading.Thread.Sleep(300);

                // Only reached once the parameter frame has gone out; a parse exception skips both
                // sends.
                WriteFlash();
            }
            catch (Exception ex)
            {
                // An empty or non-numeric box stops the write before anything is sent.
                MessageBox.Show("参数有误，请检查！" + ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Asks the device for its stored parameters with a header-only frame: Id 263, Len 0, then
        /// CRC32 over head, Id and Len. Nothing is read here; the answer is handled when
        /// DecodeParameter is called with msgid 263.
        /// </summary>
        private void BT_readpara_Click(object sender, RoutedEventArgs e)
        {
           
            ImuSetMsgHead frame = new ImuSetMsgHead();  //组合标定帧

            if (com.State != SeralState.Open)
            {
                MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            frame.Id = 263;
            frame.Len = 0;

            List<byte> bytes = new List<byte>();

            bytes.AddRange(frame.Head);     //写入帧头
            bytes.AddRange(BitConverter.GetBytes(frame.Id));    //写入Id
            bytes.AddRange(BitConverter.GetBytes(frame.Len));       //写入数据体长度
            frame.Crc = Safe.crc_crc32(1, bytes.ToArray(), (uint)bytes.Count);
            bytes.AddRange(BitConverter.GetBytes(frame.Crc));        //写入校验值
            com.SendMsg(bytes.ToArray());

        }
        /// <summary>
        /// Routes a received message by msgid and reports write results in message boxes. It
        /// returns false when an IndexOutOfRangeException escapes a branch; a branch that finishes
        /// returns true, as do unknown ids, which are ignored.
        /// </summary>
        public bool DecodeParameter(byte[] data, ushort msgid, ushort commandid=200, ushort result=1)
        {
            try
            {
                switch (msgid)
                {
                    // For id 100 the defaults matter: a caller passing only data and msgid gets
                    // commandid 200 and result 1, which shows the success message. Any other
                    // commandid goes to DecodeUserCommand.
                    case msgCalibrateId:
                        if (commandid == 200)
                        {
                            if (result == 1)
                            {
                                System.Windows.MessageBox.Show("写入标定参数成功!");
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("写入标定参数失败!");
                            }
                        }
                        else
                        {
                            DecodeUserCommand(data);
                        }
                        break;
                    // Reply to BT_readpara_Click's request. DecodeCalibrate's own bool is not
                    // passed on, so this case returns true even when the CRC check failed.
                    case 263:
                         DecodeCalibrate(data);
                         break;
                    // For id 4 the byte at index 4 is the outcome flag: any nonzero value counts
                    // as success, 0 as failure.
                    case 4:
                        byte isok = data[4];
                        UInt32 id = BitConverter.ToUInt32(data, 7);
                        if (isok > 0)
                        {
                            System.Windows.MessageBox.Show("写入标定参数成功!");
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("写入标定参数失败!");
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unpacks a 263 reply into the boxes and status labels. Id is read at offset 2; pos then
        /// jumps by 3, so byte 4 is skipped, Len is read at 5, and the body starts at 7. Only Len
        /// 199 is decoded: 24 doubles (192 bytes) + 4-byte time + 1 flag byte + 2-byte count = 199.
        /// Any other Len leaves the page unchanged and still returns true.
        /// </summary>
        public bool DecodeCalibrate(byte[] data)
        {
            try
            {
                ImuCalibrate frame = new ImuCalibrate(); //组合标定帧
                int pos = 2;        //从数据体第2位开始解析
                frame.Id = BitConverter.ToUInt16(data, pos);
                pos += 3;
                frame.Len = BitConverter.ToUInt16(data, pos);
                pos += 2;
                if (frame.Len == 199)
                {
                    // The last four bytes of the buffer are the received CRC, compared with a
                    // CRC32 over every byte before them; a mismatch returns false before any box
                    // changes.
                    UInt32 crcrecv = BitConverter.ToUInt32(data, data.Length - 4);
                    ImuCalibratePayLoad payload;    //数据体数据
                    uint iset_time;
                    byte isCalibrate;
                    ushort IsCalibratecount;

                    uint CalibrateCrc = Safe.crc_crc32(1, data, (uint)(data.Length - 4));
                    if (crcrecv != CalibrateCrc) return false;
                    // Read in the same order BT_writepara_Click writes them, each step advancing
                    // pos by 8; the last double ends at offset 7 + 192 = 199.
                    payload.bias_accx = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.bias_accy = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.bias_accz = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.scale_accx = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_accxy = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_accxz = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_accyx = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.scale_accy = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_accyz = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_acczx = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_acczy = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.scale_accz = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.bias_gyrx = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.bias_gyry = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.bias_gyrz = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.scale_gyrx = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_gyrxy = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_gyrxz = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_gyryx = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.scale_gyry = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_gyryz = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_gyrzx = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.rotation_gyrzy = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    payload.scale_gyrz = BitConverter.ToDouble(data, pos);
                    pos += 8;
                    // Trailing fields: UTC seconds at offset 199, calibrated flag at 203, and a
                    // ushort count at 204 that ends at 206.
                    iset_time = BitConverter.ToUInt32(data, pos);
                    pos += 4;
                    isCalibrate = data[pos];
                    pos += 1;
                    IsCalibratecount = BitConverter.ToUInt16(data, pos);

                   

                    // Shown with double.ToString() in the current culture, overwriting any unsent
                    // edits in the boxes.
                    tb_bias_accx.Text = payload.bias_accx.ToString();
                    tb_bias_accy.Text = payload.bias_accy.ToString();
                    tb_bias_accz.Text = payload.bias_accz.ToString();
                    tb_scale_accx.Text = payload.scale_accx.ToString();
                    tb_rotation_accxy.Text = payload.rotation_accxy.ToString();
                    tb_rotation_accxz.Text = payload.rotation_accxz.ToString();
                    tb_rotation_accyx.Text = payload.rotation_accyx.ToString();
                    tb_scale_accy.Text = payload.scale_accy.ToString();
                    tb_rotation_accyz.Text = payload.rotation_accyz.ToString();
                    tb_rotation_acczx.Text = payload.rotation_acczx.ToString();
                    tb_rotation_acczy.Text = payload.rotation_acczy.ToString();
                    tb_scale_accz.Text = payload.scale_accz.ToString();
                    tb_bias_gyrx.Text = payload.bias_gyrx.ToString();
                    tb_bias_gyry.Text = payload.bias_gyry.ToString();
                    tb_bias_gyrz.Text = payload.bias_gyrz.ToString();
                    tb_scale_gyrx.Text = payload.scale_gyrx.ToString();
                    tb_rotation_gyrxy.Text = payload.rotation_gyrxy.ToString();
                    tb_rotation_gyrxz.Text = payload.rotation_gyrxz.ToString();
                    tb_rotation_gyryx.Text = payload.rotation_gyryx.ToString();
                    tb_scale_gyry.Text = payload.scale_gyry.ToString();
                    tb_rotation_gyryz.Text = payload.rotation_gyryz.ToString();
                    tb_rotation_gyrzx.Text = payload.rotation_gyrzx.ToString();
                    tb_rotation_gyrzy.Text = payload.rotation_gyrzy.ToString();
                    tb_scale_gyrz.Text = payload.scale_gyrz.ToString();

                    // The seconds are added to the UTC epoch and the result converted to local
                    // time, with the zone offset in force at that moment; e.g. iset_time 3600
                    // shows one hour after the epoch in the local zone.
                    DateTime date_t = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    date_t = date_t.AddSeconds(iset_time).ToLocalTime();   //转换为当地时区时间：2019年11月9日 8:50:09
                 
                    lbTime.Content = string.Format("最后一次标定的时间: {0}", date_t);
                    // Only a flag value of exactly 1 shows yes; 0 or any other byte shows no.
                    lbIsCalibrate.Content = isCalibrate == 1? "是否标定: 是": "是否标定: 否";
                    lbCalibrateCount.Content = string.Format("标定次数: {0}", IsCalibratecount);
                }
                
            }
            catch (IndexOutOfRangeException e)
            {
                // An IndexOutOfRangeException, such as from data[pos] on a short buffer, is shown
                // and turns into false.
                System.Windows.MessageBox.Show(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ignores data and returns true, so id 100 messages with a commandid other than 200 have
        /// no visible effect.
        /// </summary>
        private bool DecodeUserCommand(byte[] data)
        {
            return true;
        }
        private void BT_calibrate_Click(object sender, RoutedEventArgs e)
        {
           
        }

        //写入FLASH
        private void WriteFlash()
        {

            // Sends the header-only Id 5 frame that BT_writepara_Click issues 300 ms after the
            // parameters. It makes no port check of its own, because its caller already did. With
            // Len 0 there is no body, so the CRC covers only head, Id and Len.
            ImuSetMsgHead frame = new ImuSetMsgHead();
            List<byte> bytes = new List<byte>();
            
            frame.Id =5;
            frame.Len = 0;

            bytes.AddRange(frame.Head);     //写入帧头
            bytes.AddRange(BitConverter.GetBytes(frame.Id));    //写入Id
            bytes.AddRange(BitConverter.GetBytes(frame.Len));       //写入数据体长度

            frame.Crc = Safe.crc_crc32(1, bytes.ToArray(), (uint)bytes.Count);

            bytes.AddRange(BitConverter.GetBytes(frame.Crc));        //写入校验值
            com.SendMsg(bytes.ToArray());
        }

    }
}
