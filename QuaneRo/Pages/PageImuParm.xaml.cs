/*
 * Sends serial command frames that read and write an IMU's baud rate, output rate, mode and
 * mounting axes, and turns the replies back into combo-box values or message boxes. Each button
 * handler passes a button name to SendByteMsg, which maps the name to a message id, appends a
 * CRC32 and writes the frame through the shared ComServer. Every write sent that way is followed
 * by a save-to-Flash frame. Three DecodeParameter overloads read replies of different shapes; the
 * byte-array-only one checks the CRC before it matches the id. The combo boxes are the shared
 * state: writes read their values and decoded replies update them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Threading;


using Base.SerialCom;
using Base.Helper;

namespace QuaneRo.Pages
{
    /// <summary>
    /// PageImuParm.xaml 的交互逻辑
    /// </summary>
    public partial class PageImuParm : Page,IParentWin
    {
        private MainWindow _parentWin;
        public MainWindow ParentWindow { get => _parentWin; set => _parentWin = value; }

        // 串口通讯服务
        ComServer com = ComServer.GetInstence();

        /// <summary>
        /// The items are strings, so a write converts the selected string to a number: "921600"
        /// becomes 921600 as the 4-byte parameter.
        /// </summary>
        List<string> BaudrateList = new List<string> { "115200", "230400", "460800", "921600", "1500000" };
        /// <summary>
        /// The constructor preselects index 3, which is "100".
        /// </summary>
        List<string> RateList = new List<string> { "1", "10", "50", "100", "250", "500" };
        /// <summary>
        /// These are only display text. A mode reply of 1 shows the first entry and any other value
        /// shows the second. No write path uses this list.
        /// </summary>
        List<string> ModeList = new List<string> { "AHRS模式", "COMMAND模式" };

        /// <summary>
        /// Order matters. The position in this list plus 101 is the value sent for the mounting
        /// axes, and a read reply minus 101 selects the entry, so "-Uy,+Ux,+Uz" at index 2 travels
        /// as 103. Inserting or reordering entries changes the values the device receives.
        /// </summary>
        List<string> CoordinatesList = new List<string>
        {
            "+Ux,+Uy,+Uz",
            "-Ux,-Uy,+Uz",
            "-Uy,+Ux,+Uz",
            "+Uy,-Ux,+Uz",
            "-Ux,+Uy,-Uz",
            "+Ux,-Uy,-Uz",
            "+Uy,+Ux,-Uz",
            "-Uy,-Ux,-Uz",
            "-Uz,+Uy,+Ux",
            "+Uz,-Uy,+Ux",
            "+Uy,+Uz,+Ux",
            "-Uy,-Uz,+Ux",
            "+Uz,+Uy,-Ux",
            "-Uz,-Uy,-Ux",
            "-Uy,+Uz,-Ux",
            "+Uy,-Uz,-Ux",
            "-Ux,+Uz,+Uy",
            "+Ux,-Uz,+Uy",
            "+Uz,+Ux,+Uy",
            "-Uz,-Ux,+Uy",
            "+Ux,+Uz,-Uy",
            "-Ux,-Uz,-Uy",
            "-Uz,+Ux,-Uy",
            "+Uz,-Ux,-Uy"

        };
        public PageImuParm()
        {
            InitializeComponent();

            // InitializeComponent has to run first because it creates these named elements. Page,
            // border and scroll viewer then all get the same fixed height.
            this.page.Height = 650;
            this.border.Height = 650;
            this.viewer.Height = 650;

            CMB_BaudRate.ItemsSource = BaudrateList;
            CMB_BaudRate.SelectedIndex = 0;
            CMB_Frequency.ItemsSource = RateList;
            CMB_Frequency.SelectedIndex = 3;

            // Mode gets no initial selection, so it stays blank until a mode reply arrives.
            CMB_Mode.ItemsSource = ModeList;

            CMB_Coordinates.ItemsSource = CoordinatesList;
            CMB_Coordinates.SelectedIndex = 0;
        }

        /// <summary>
        /// Reads a fixed layout: a 16-bit id and a length at offsets 2 and 4, then six 4-byte
        /// fields from offset 6 through 29. The array therefore needs at least 30 bytes; a shorter
        /// one throws inside the try and the method returns false. Param3 picks which combo box
        /// gets Param1, and msgid is not consulted.
        /// </summary>
        public bool DecodeParameter(Byte[] data, UInt16 msgid)
        {
            try
            {
                ImuSetMsgHead head = new ImuSetMsgHead();

                ImuParameter param = new ImuParameter();

                head.Id = BitConverter.ToUInt16(data, 2);
                head.Len = BitConverter.ToUInt16(data, 4);

                param.Param1 = BitConverter.ToSingle(data, 6);
                param.Param2 = BitConverter.ToSingle(data, 10);
                param.Param3 = BitConverter.ToUInt32(data, 14);
                param.Param4 = BitConverter.ToUInt32(data, 18);
                param.Param5 = BitConverter.ToInt32(data, 22);
                param.Param6 = BitConverter.ToInt32(data, 26);


                // Param3 3 writes the float Param1 as the baud-rate text and 21 writes it as the
                // frequency text; a whole float prints without decimals, so 115200f shows
                // "115200". Codes 4, 31 and any others change nothing.
                switch (param.Param3)
                {
                    case 3:
                        this.CMB_BaudRate.Text = param.Param1.ToString();
                        break;
                    case 21:
                        this.CMB_Frequency.Text = param.Param1.ToString();
                        break;
                    case 4:
                        break;
                    case 31:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

                return false;

            }
            return true;
        }

        /// <summary>
        /// Reports the device's answer to a set or a save from the ACK and Param3 values passed in;
        /// data and msgid play no part. ACK 0x7534 with Param3 3, 4, 21 or 31 shows the matching
        /// success box. ACK 5 reports a Flash save, with Param3 1 as success and any other value as
        /// failure. Other ACK values show nothing and still return true.
        /// </summary>
        public bool DecodeParameter(Byte[] data, UInt16 msgid, UInt16 ACK, UInt16 Param3)
        {
            try
            {
                if (ACK == 0x7534)
                {
                    switch (Param3)
                    {
                        case 3:
                            MessageBox.Show("设置参数成功!");
                            break;
                        case 4:
                            MessageBox.Show("设置IMU坐标系朝向成功!");
                            break;
                        case 21:
                            MessageBox.Show("设置输出频率成功!");
                            break;
                        case 31:
                            MessageBox.Show("设置内部滤波器配置成功!");
                            break;
                        default:
                            break;
                    }
                }

                if (ACK == 5)
                {
                    if (Param3 == 1)
                    {
                        MessageBox.Show("保存当前参数到FLASH成功!");
                    }
                    else
                    {

                        MessageBox.Show("保存当前参数到FLASH失败!");
                    }
                }

            }
            catch (Exception)
            {

                return false;

            }
            return true;
        }

        /// <summary>
        /// Reply layout: id at bytes 2-3, result flag at byte 4, length at 5-6, value at 7-10, and
        /// a CRC32 in the last four bytes. Every handled id reads the value, so a frame needs at
        /// least 11 bytes. A frame whose CRC does not match, or that is too short, changes nothing
        /// and gives false.
        /// </summary>
        public bool DecodeParameter(Byte[] data)
        {
            try
            {
                // The CRC covers every byte before the trailing four and uses the same
                // Safe.crc_crc32(1, …) call that SendByteMsg uses to build frames. An array
                // shorter than four bytes throws here and the method returns false.
                UInt32 msgCrc = BitConverter.ToUInt32(data, data.Length - 4);
                UInt32 msgCrcComp = Safe.crc_crc32(1, data, (UInt32)(data.Length - 4));
                if (msgCrc != msgCrcComp)
                    return false;

                UInt16 msgID;
                UInt16 len;
                UInt32 ParamValue = 0;

                msgID = BitConverter.ToUInt16(data, 2);

                int ACK = data[4];
                len = BitConverter.ToUInt16(data, 5);


                switch (msgID)
                {
                    // Ids 257, 258, 256 and 264 are the ids SendByteMsg sends as read requests.
                    // The value at offset 7 goes back into the matching combo box.
                    case 257:
                        ParamValue = BitConverter.ToUInt32(data, 7);
                        CMB_BaudRate.Text = ParamValue.ToString();
                        break;
                    case 258:
                        ParamValue = BitConverter.ToUInt32(data, 7);
                        CMB_Frequency.Text = ParamValue.ToString();
                        break;
                    case 256:
                        ParamValue = BitConverter.ToUInt32(data, 7);
                        if (ParamValue == 1)
                        {
                            this.CMB_Mode.Text = "AHRS模式";

                        }
                        else
                        {
                            this.CMB_Mode.Text = "COMMAND模式";

                        }
                        break;
                    case 264:
                        //读取IMU安装坐标系
                        ParamValue = BitConverter.ToUInt32(data, 7);
                        // This reverses the +101 offset applied in SendByteMsg, so a value of 103
                        // selects index 2.
                        this.CMB_Coordinates.SelectedIndex = (int)ParamValue - 101;
                        break;
                    // Ids 2, 3, 5 and 9 are the ids sent for baud rate, frequency, Flash save and
                    // axes. Byte 4 above zero means success; otherwise the value at offset 7 is
                    // shown as the error code.
                    case 0x2:
                        int bResult = data[4];
                        UInt32 ErrorCode = BitConverter.ToUInt32(data, 7);
                        if (bResult > 0)
                        {
                            MessageBox.Show("设置串口波特率成功!");
                        }
                        else
                        {
                            MessageBox.Show($"设置串口波特率失败(错误码={ErrorCode})!");
                        }
                        break;
                    case 0x3:
                        int bResult1 = data[4];
                        UInt32 ErrorCode1 = BitConverter.ToUInt32(data, 7);
                        if (bResult1 > 0)
                        {
                            MessageBox.Show("设置输出数据频率成功!");
                        }
                        else
                        {
                            MessageBox.Show($"设置输出数据频率失败(错误码={ErrorCode1})!");
                        }
                        break;
                    case 0x5:
                        int bResult3 = data[4];
                        UInt32 ErrorCode3 = BitConverter.ToUInt32(data, 7);
                        if (bResult3 > 0)
                        {
                            MessageBox.Show("写入Flash成功!");
                        }
                        else
                        {
                            MessageBox.Show($"写入Flash失败(错误码={ErrorCode3})!");
                        }
                        break;
                    case 0x9:
                        int bResult4 = data[4];
                        UInt32 ErrorCode4 = BitConverter.ToUInt32(data, 7);
                        if (bResult4 > 0)
                        {
                            MessageBox.Show("设置坐标系成功!");
                        }
                        else
                        {
                            MessageBox.Show($"设置坐标系失败(错误码={ErrorCode4})!");
                        }
                        break;
                    default:
                        break;
                }

            }
            catch (Exception)
            {
                return false;
            }



            return true;
        }

        private void BTN_BaudRateWrite_Click(object sender, RoutedEventArgs e)
        {
            // The button's Name serves as the command key. A name SendByteMsg does not list falls
            // through to its default case.
            string btnName = (sender as Button).Name;
            SendByteMsg(btnName);
        }

        /// <summary>
        /// Builds one frame from Head, a 16-bit id, a 16-bit length, an optional 4-byte value and a
        /// CRC32 over all of those, then sends it. Reads carry length 0 and no value; writes carry
        /// length 4 and the value taken from a combo box. Nothing is sent for an empty name or when
        /// the port is not open.
        /// </summary>
        private void SendByteMsg(string btnName)
        {

            if (string.IsNullOrEmpty(btnName))
            {
                return;
            }
            if (com.State != SeralState.Open)
            {
                MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ImuSetMsgHead msghead = new ImuSetMsgHead();
            UInt32 param = 0;

            List<byte> ByteList = new List<byte>();

            switch (btnName)
            {
                case "BTN_BaudRateRead":
                    msghead.Id = 257;
                    msghead.Len = 0;
                    break;
                case "BTN_BaudRateWrite":
                    msghead.Id = 2;
                    msghead.Len = 4;
                    // SelectedValue is the item string. With nothing selected,
                    // Convert.ToUInt32(null) gives 0, and 0 is sent.
                    param = Convert.ToUInt32(CMB_BaudRate.SelectedValue);
                    break;
                case "BTN_FrequencyRead":
                    msghead.Id = 258;
                    msghead.Len = 0;
                    break;
                case "BTN_FrequencyWrite":
                    msghead.Id = 3;
                    msghead.Len = 4;
                    param = Convert.ToUInt32(CMB_Frequency.SelectedValue);
                    break;
                case "BTN_ModeRead":
                    msghead.Id = 256;
                    msghead.Len = 0;
                    break;
                case "BTN_CoordinatesRead":
                    msghead.Id = 264;
                    msghead.Len = 0;
                    break;
                case "BTN_CoordinatesWrite":
                    msghead.Id = 9;
                    msghead.Len = 4;
                    param = Convert.ToUInt32((this.CMB_Coordinates.SelectedIndex + 101));
                    break;
                default:
                    break;
            }

            // BitConverter writes Id and Len as two bytes each in the machine's byte order. On a
            // little-endian machine, id 264 (0x0108) goes out as 08 01.
            ByteList.AddRange(msghead.Head);
            ByteList.AddRange(BitConverter.GetBytes(msghead.Id));
            ByteList.AddRange(BitConverter.GetBytes(msghead.Len));

            // The value is appended only for the three write names, which matches the length 4 set
            // above. A new write case has to be added to this list and to the one below.
            if (btnName == "BTN_BaudRateWrite" || btnName == "BTN_FrequencyWrite" || btnName == "BTN_CoordinatesWrite")
            {
                ByteList.AddRange(BitConverter.GetBytes(param));
            }

            // The CRC is computed over the frame assembled so far and appended last, so anything
            // added to ByteList after this line would not be covered.
            msghead.Crc = Safe.crc_crc32(1, ByteList.ToArray(), (uint)ByteList.Count);
            ByteList.AddRange(BitConverter.GetBytes(msghead.Crc));

            com.SendMsg(ByteList.ToArray());

            // 写入参数并写入到Flash //
            if (btnName == "BTN_BaudRateWrite" || btnName == "BTN_FrequencyWrite" || btnName == "BTN_CoordinatesWrite")
            {
                // Waits 200 ms on the calling thread between the write and the Flash-save frame.
                // BT_SetParam's three writes add up to about 600 ms of blocking.
                Thread.Sleep(200);
                WriteFlash();
            }

        }

        /// <summary>
        /// Sends the same id-5 save frame as WriteFlash, without the open-port check that
        /// SendByteMsg makes first.
        /// </summary>
        private void BT_WriteFlash_Click(object sender, RoutedEventArgs e)
        {

            ImuSetMsgHead msghead = new ImuSetMsgHead();

            List<byte> ByteList = new List<byte>();
            msghead.Id = 5;
            msghead.Len = 0;
            ByteList.AddRange(msghead.Head);
            ByteList.AddRange(BitConverter.GetBytes(msghead.Id));
            ByteList.AddRange(BitConverter.GetBytes(msghead.Len));
            msghead.Crc = Safe.crc_crc32(1, ByteList.ToArray(), (uint)ByteList.Count);
            ByteList.AddRange(BitConverter.GetBytes(msghead.Crc));
            com.SendMsg(ByteList.ToArray());
        }

        /// <summary>
        /// The save frame has id 5, length 0 and no value. Its reply is handled by the id 5 case in
        /// DecodeParameter(byte[]).
        /// </summary>
        private void WriteFlash()
        {

            ImuSetMsgHead msghead = new ImuSetMsgHead();

            List<byte> ByteList = new List<byte>();
            msghead.Id = 5;
            msghead.Len = 0;
            ByteList.AddRange(msghead.Head);
            ByteList.AddRange(BitConverter.GetBytes(msghead.Id));
            ByteList.AddRange(BitConverter.GetBytes(msghead.Len));
            msghead.Crc = Safe.crc_crc32(1, ByteList.ToArray(), (uint)ByteList.Count);
            ByteList.AddRange(BitConverter.GetBytes(msghead.Crc));
            com.SendMsg(ByteList.ToArray());
        }

        /// <summary>
        /// Sends four read requests back to back without waiting for replies. Each call checks the
        /// port on its own, so a closed port shows the warning four times.
        /// </summary>
        private void BT_ReadPara_Click(object sender, RoutedEventArgs e)
        {
            SendByteMsg("BTN_BaudRateRead");
            SendByteMsg("BTN_FrequencyRead");
            SendByteMsg("BTN_ModeRead");
            SendByteMsg("BTN_CoordinatesRead");
        }

        /// <summary>
        /// Each write triggers its own Flash save, so the device receives six frames: write, save,
        /// write, save, write, save.
        /// </summary>
        private void BT_SetParam_Click(object sender, RoutedEventArgs e)
        {
            SendByteMsg("BTN_BaudRateWrite");
            SendByteMsg("BTN_FrequencyWrite");
            SendByteMsg("BTN_CoordinatesWrite");
        }


        /// <summary>
        /// The mode is read only through BT_ReadPara_Click.
        /// </summary>
        private void BTN_ModeRead_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BTN_CoordinatesRead_Click(object sender, RoutedEventArgs e)
        {
            SendByteMsg((sender as Button).Name);
        }

        /// <summary>
        /// Works only if the button's Name is one of the names SendByteMsg switches on.
        /// </summary>
        private void BTN_CoordinatesWrite_Click(object sender, RoutedEventArgs e)
        {
            SendByteMsg((sender as Button).Name);
        }


    }
}
