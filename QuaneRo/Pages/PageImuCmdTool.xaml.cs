/*
 * Builds IMU command frames from the chosen command button and the text-box input, shows each
 * frame as hex text and sends the last built frame over the serial port. Each command button's
 * handler records the command in strCurCmd, fills in a default id and parameter text, sets which
 * parameter boxes can be edited, and then calls MakeHexMsg. MakeHexMsg parses the boxes and writes
 * the frame into the shared msg list as head bytes, id, length, payload and a trailing crc_crc32
 * value. It then puts the hex form of the frame in tb_HexMsg. The send button transmits msg as it
 * stands, so edits typed after the last build are sent only after pressing the make button.
 */
using Base.Helper;
using Base.SerialCom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace QuaneRo.Pages
{
    public partial class PageImuCmdTool : Page, IParentWin
    {
        private MainWindow _parentWin = null;
        /// <summary>
        /// Implements IParentWin. The page only stores the window here and does not read it.
        /// </summary>
        public MainWindow ParentWindow
        {
            get { return _parentWin; }
            set { this._parentWin = value; }
        }

        /// <summary>
        /// Serial connection that BT_send_Click uses both to check the open state and to transmit
        /// msg.
        /// </summary>
        private ComServer com = ComServer.GetInstence();
        /// <summary>
        /// Frame from the last successful MakeHexMsg call, which BT_send_Click sends unchanged.
        /// Before any build it is empty, and a failed parse leaves the previous frame in place.
        /// </summary>
        private List<byte> msg = new List<byte>();
        /// <summary>
        /// Key of the last pressed command button, which MakeHexMsg switches on to choose the
        /// length field and payload. While it is still empty, the default case adds neither length
        /// nor payload, so the frame is only head, id and check value.
        /// </summary>
        private string strCurCmd = "";
        public PageImuCmdTool()
        {
            InitializeComponent();
            // The page, its border and its scroll viewer are all fixed at 650 units high.
            page.Height = 650;
            border.Height = 650;
            viewer.Height = 650;
        }

        private void BT_make_Click(object sender, RoutedEventArgs e)
        {
            MakeHexMsg();
        }

        private void BT_send_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is sent unless the port reports Open. The frame is not rebuilt here, so the
            // bytes sent match the preview from the last build.
            if (com.State != SeralState.Open)
            {
                MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            com.SendMsg(msg.ToArray());
        }

        /// <summary>
        /// 生成十六进制字符串
        /// </summary>
        private void MakeHexMsg()
        {
            // Head bytes come from a new ImuSetMsgHead. Id, Len and Crc are filled in below, and
            // each is appended through BitConverter in the order it is built.
            ImuSetMsgHead head = new ImuSetMsgHead();
            UInt32 val = 0;
            List<byte> paras = new List<byte>();

            // All parsing happens before msg is touched, so any bad input aborts with a warning
            // and leaves the old frame both in msg and in the preview.
            try
            {
                // Parsed as hex, with an optional "0x" prefix. Empty or non-hex text and values
                // above 0xFFFF are reported, and the previous frame is kept.
                head.Id = Convert.ToUInt16(tb_CmdId.Text, 16);
                if (tb_Para1.Text.Length > 0)
                {
                    // Parsed as decimal. Empty text leaves val at 0, while a minus sign or
                    // non-digit text is reported.
                    val = Convert.ToUInt32(tb_Para1.Text);
                }
                // A custom command also carries parameters 2, 4, 5 and 6, each a decimal UInt32.
                if (strCurCmd == "BT_customize")
                {
                    // Payload bytes follow the box order 2, 4, 5, 6. Unlike parameter 1, an empty
                    // box here throws and is reported.
                    foreach (TextBox para in new[] { tb_Para2, tb_Para4, tb_Para5, tb_Para6 })
                        paras.AddRange(BitConverter.GetBytes(Convert.ToUInt32(para.Text)));
                }
            }
            catch (Exception)
            {
                MessageBox.Show("指令ID或参数有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            msg.Clear();
            msg.AddRange(head.Head);
            msg.AddRange(BitConverter.GetBytes(head.Id));
            // Commands without a parameter get a length of 0 and no payload. Commands taking one
            // value get length 4, followed by the four bytes of val from parameter 1. For example,
            // BT_setbaudrate with 115200 adds length 4 and then the bytes of 0x0001C200.
            switch (strCurCmd)
            {
                case "BT_resetsoftware":
                    head.Len = 0;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    break;
                case "BT_getsysstate":
                    head.Len = 0;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    break;
                case "BT_getimudata":
                    head.Len = 0;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    break;
                case "BT_setmode":
                    head.Len = 4;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    msg.AddRange(BitConverter.GetBytes(val));
                    break;
                case "BT_saveflash":
                    head.Len = 0;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    break;
                case "BT_setbaudrate":
                    head.Len = 4;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    msg.AddRange(BitConverter.GetBytes(val));
                    break;
                case "BT_setfrequency":
                    head.Len = 4;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    msg.AddRange(BitConverter.GetBytes(val));
                    break;
                case "BT_getmode":
                    head.Len = 0;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    break;
                case "BT_getbaudrate":
                    head.Len = 0;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    break;
                case "BT_getfrequency":
                    head.Len = 0;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    break;
                case "BT_getcoordinates":
                // BT_readpara still parses tb_Para1, but with a length of 0 its value is not sent.
                case "BT_readpara":
                    head.Len = 0;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    break;
                case "BT_setcoordinates":
                // Both commands take val from tb_Para1.
                case "BT_setimucoordinate":
                    head.Len = 4;
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    msg.AddRange(BitConverter.GetBytes(val));
                    break;
                case "BT_customize":
                    // Parameter 1, then parameters 2, 4, 5 and 6.
                    head.Len = (UInt16)(4 + paras.Count);
                    // With all four extra boxes parsed, paras holds 16 bytes, so Len is 4 + 16 =
                    // 20 and 20 payload bytes follow.
                    msg.AddRange(BitConverter.GetBytes(head.Len));
                    msg.AddRange(BitConverter.GetBytes(val));
                    msg.AddRange(paras);
                    break;
                default:
                    break;
            }

            // The check value is taken over every byte appended so far, from head through payload,
            // and is then appended itself, so this step must stay after the payload.
            head.Crc = Safe.crc_crc32(1, msg.ToArray(), Convert.ToUInt32(msg.Count));
            msg.AddRange(BitConverter.GetBytes(head.Crc));

            // Only the preview text is set here, because msg already holds the same bytes for
            // sending.
            string strbuf = Safe.GetHexStr(msg.ToArray());
            tb_HexMsg.Text = strbuf;
        }

        private void BT_resetsoftware_Click(object sender, RoutedEventArgs e)
        {
            // Parameterless commands clear parameter 1 and the tip, disable every parameter box
            // and rebuild the frame at once. The save and read handlers below that take no
            // parameter follow the same pattern.
            strCurCmd = "BT_resetsoftware";
            // The id text is parsed as hex, so "0x0006" becomes 6.
            tb_CmdId.Text = "0x0006";
            tb_Para1.Text = "";
            lbTip.Content = "";
            tb_Para1.IsEnabled = false;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_getsysstate_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_getsysstate";
            tb_CmdId.Text = "0x0105";
            tb_Para1.Text = "";
            lbTip.Content = "";
            tb_Para1.IsEnabled = false;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_getimudata_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_getimudata";
            tb_CmdId.Text = "0x0104";
            tb_Para1.Text = "";
            lbTip.Content = "";
            tb_Para1.IsEnabled = false;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_setmode_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_setmode";
            tb_CmdId.Text = "0x0001";
            // Parameter 1 is enabled with a default of 1 and a tip listing accepted values, so the
            // first build already carries a 4-byte payload.
            tb_Para1.Text = "1";
            lbTip.Content = "(提示:1-AHRS模式,100-COMMAND模式)";
            tb_Para1.IsEnabled = true;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_saveflash_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_saveflash";
            tb_CmdId.Text = "0x0005";
            tb_Para1.Text = "";
            lbTip.Content = "";
            tb_Para1.IsEnabled = false;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_readpara_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_readpara";
            // Ids are parsed as hex, so "6" gives 0x6.
            tb_CmdId.Text = "6";
            tb_Para1.Text = "0";
            tb_Para3.Text = "3";
            tb_Para2.Text = "0";
            tb_Para4.Text = "0";
            tb_Para5.Text = "0";
            tb_Para6.Text = "0";
            // The enabled state of tb_Para1 and the lbTip text are not changed here, so they stay
            // as the previous command left them.
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_setbaudrate_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_setbaudrate";
            tb_CmdId.Text = "0x0002";
            // The default 115200 is sent as a 4-byte payload under id 0x0002 unless the user edits
            // parameter 1 and rebuilds.
            tb_Para1.Text = "115200";
            lbTip.Content = "(提示:115200,230400,460800,921600,1500000)";
            tb_Para1.IsEnabled = true;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_setfrequency_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_setfrequency";
            tb_CmdId.Text = "0x0003";
            // The default of 100 is one of the values listed in the tip and goes out as a 4-byte
            // payload under id 0x0003.
            tb_Para1.Text = "100";
            lbTip.Content = "(提示:50,100,250,500)";
            tb_Para1.IsEnabled = true;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_setimucoordinate_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_setimucoordinate";
            // "14" is also read as hex, giving 0x14, which is 20 in decimal.
            tb_CmdId.Text = "14";
            tb_Para1.Text = "0";
            tb_Para3.Text = "4";
            tb_Para2.Text = "0";
            tb_Para4.Text = "0";
            tb_Para5.Text = "0";
            tb_Para6.Text = "0";
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_customize_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_customize";
            // Custom starts with zeros in every box and enables boxes 2, 4, 5 and 6. With id 0,
            // the first frame has Len 20 and a payload of 20 zero bytes.
            tb_CmdId.Text = "0";
            tb_Para1.Text = "0";
            tb_Para3.Text = "0";
            tb_Para2.Text = "0";
            tb_Para4.Text = "0";
            tb_Para5.Text = "0";
            tb_Para6.Text = "0";
            tb_Para2.IsEnabled = true;
            tb_Para4.IsEnabled = true;
            tb_Para5.IsEnabled = true;
            tb_Para6.IsEnabled = true;
            MakeHexMsg();
        }

        private void BT_getmode_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_getmode";
            // These read commands use ids in the 0x01xx range and send no payload, so their frames
            // are head, id, a zero length and the check value.
            tb_CmdId.Text = "0x0100";
            tb_Para1.Text = "";
            lbTip.Content = "";
            tb_Para1.IsEnabled = false;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_getbaudrate_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_getbaudrate";
            tb_CmdId.Text = "0x0101";
            tb_Para1.Text = "";
            lbTip.Content = "";
            tb_Para1.IsEnabled = false;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_getfrequency_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_getfrequency";
            tb_CmdId.Text = "0x0102";
            tb_Para1.Text = "";
            lbTip.Content = "";
            tb_Para1.IsEnabled = false;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_getcoordinates_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_getcoordinates";
            tb_CmdId.Text = "0x0108";
            tb_Para1.Text = "";
            lbTip.Content = "";
            tb_Para1.IsEnabled = false;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }

        private void BT_setcoordinates_Click(object sender, RoutedEventArgs e)
        {
            strCurCmd = "BT_setcoordinates";
            tb_CmdId.Text = "0x0009";
            // The default of 101 goes out as a 4-byte payload under id 0x0009, and the tip lists
            // the other accepted values.
            tb_Para1.Text = "101";
            lbTip.Content = "(提示:101,102,103,104,105,106,107,108等)";
            tb_Para1.IsEnabled = true;
            tb_Para2.IsEnabled = false;
            tb_Para4.IsEnabled = false;
            tb_Para5.IsEnabled = false;
            tb_Para6.IsEnabled = false;
            MakeHexMsg();
        }
    }
}
