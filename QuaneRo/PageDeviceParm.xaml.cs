/*
 * Edits a navigation device's configuration and shows the device's replies. SendByteMsgEx is the
 * button path: it turns a button name into a text command "<command> <args>\r\n" and sends it over
 * the serial port, or raises CanSendMsg when the CAN box is checked. SendByteMsg builds binary
 * frames instead: head bytes, command bytes, payload, end byte, zero-padded to iMax_PortMsg_Len.
 * Replies arrive through ReceiveData (binary, chosen by length) and ReceiveDataEx (text "$HEAD
 * body\r"), which fill controls or show a result; ReadRecv spreads a 59-field readback over the
 * fields and controls through the Set* helpers. Each send that goes out starts a 5-second
 * DispatcherTimer, and each parsed reply stops it; strSendCmd and nSendCount are the state shared
 * with its tick.
 */
using Base.BLL;
using Base.Helper;
using Base.SerialCom;
using QuaneRo.Pages;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace QuaneRo
{
    /// <summary>
    /// PageDeviceParm.xaml 的交互逻辑
    /// </summary>
    public partial class PageDeviceParm : Page, IParentWin
    {
        #region ————————————变量定义 —————————————
        /// <summary>
        /// Entries must keep the "Hz" suffix, because btnSetRate cuts the text at 'H' and
        /// ReceiveData selects by number plus "Hz". Positions 0..9 match GetRateByIndex and
        /// SetFreq.
        /// </summary>
        List<string> RateList = new List<string>() { "1Hz", "10Hz", "20Hz", "25Hz", "50Hz", "100Hz", "125Hz", "200Hz", "250Hz", "500Hz" };

        /// <summary>
        /// Twenty-four axis orderings whose leading numbers are position + 1. That 1-based number
        /// is what gets sent: SelectedIndex + 1 in the text command and in GetCoordinateByte.
        /// Readback maps it back through SetCoordinate or recvMsg[55] - 1, so reordering entries
        /// changes what every path sends and shows.
        /// </summary>
        private List<string> CoordinateList = new List<string>() { "1： x， y， z", "2： x， -y， -z",
            "3： x， z， -y", "4： x， -z， y", "5： -x， y， -z", "6： -x， -y， z",
            "7： -x， z， y", "8： -x， -z， -y", "9： y， x， -z", "10： y， -x， z",
            "11： y， z， x", "12： y， -z， -x", "13： -y， x， z", "14： -y， -x， -z",
            "15： -y， z， -x", "16： -y， -z， x", "17： z， x， y", "18： z， -x， -y",
            "19： z， y， -x", "20： z， -y， x", "21： -z， x， -y", "22： -z， -x， y",
            "23： -z， y， x", "24： -z， -y， -x"}; // 坐标轴"x前,y左,z上"


        /// <summary>
        /// Four selectable output protocol names, kept in this order.
        /// </summary>
        private List<string> SerialProtocolList = new List<string>() { "GIPOT/GPFPD/GRIMU", "GPRMC",
        "GPGGA","RAWIMU"}; // 可选协议

        /// <summary>
        /// Eleven baud rates in ascending order. Where a combo box sends its selected index, as
        /// btnSetBaud does in SendByteMsg, the position and not the text reaches the device;
        /// "115200" is position 6 here.
        /// </summary>
        private List<string> BaudrateList = new List<string>() { "2400", "4800", "9600", "19200", "38400", "57600", "115200",
         "230400", "384000", "460800", "750000" };

        /// <summary>
        /// Six-rate RS232 subset of the baud rates, in ascending order like the full list.
        /// </summary>
        private List<string> Baudrate232List = new List<string>() { "9600", "19200", "38400", "57600", "115200", "230400" }; // 232RS波特率
        /// <summary>
        /// RS232 output rates, the first six entries of RateList in the same order, so positions
        /// 0..5 agree with GetRateByIndex.
        /// </summary>
        private List<string> Rate232List = new List<string>() { "1Hz", "10Hz", "20Hz", "25Hz", "50Hz", "100Hz" }; // 232RS数据输出频率

        /// <summary>
        /// Two work modes whose text carries a 1-based number, the same base GetWorkmodeByte uses
        /// when it adds 1 to a selected index.
        /// </summary>
        private List<string> WorkModeList = new List<string>() { "1.RTK组合模式", "2.单点定位组合模式" };

        /// <summary>
        /// Nine navigation data modes numbered 1..9 in their text. GetWorkmodeByte sends the nav
        /// data mode as SelectedIndex + 1, so entry "3.GRIMU" at position 2 goes out as 3.
        /// </summary>
        private List<string> NavDataModeList = new List<string>() { "1.GIPOT（椭球高）",
            "2.GPFPD（椭球高）", "3.GRIMU","4.GIPOT（椭球高）+GRIMU","5.GPFPD（椭球高）+GRIMU",
            "6.GIPOT（海拔高）","7.GPFPD（海拔高）","8.GIPOT（海拔高）+GRIMU","9.GPFPD（海拔高）+GRIMU" };

        /// <summary>
        //响应数据包最大长度（最大128个）超出不发送
        /// </summary>
        int iMax_PortMsg_Len = 128;
        //声明一个串口类
        ComServer com = ComServer.GetInstence();

        /// <summary>
        /// Writes DeviceConfig.ini for SaveDevicConfig; the button path saves the chosen output
        /// protocol through it.
        /// </summary>
        FileHelper m_file = new FileHelper();

        public MainWindow ParentWindow { get; set; }

        #region 响应超时定时器 相关

        /// <summary>
        /// Last text command built by SendByteMsgEx. DataTimer_Tick sends it again when it retries.
        /// Only SendByteMsgEx sets it, so after a binary frame it still holds whatever the previous
        /// text send left, or "" after apply-all.
        /// </summary>
        public string strSendCmd = "";
        /// <summary>
        /// Retry counter for the response timer. It starts at 1, DataTimer_Tick raises it, and both
        /// StopTimer and the timeout branch put it back to 1.
        /// </summary>
        public int nSendCount = 1;

        #endregion
        #endregion

        // WIN
        public PageDeviceParm()
        {
            // Must run first, since Init binds named controls that only exist after the XAML is
            // loaded.
            InitializeComponent();
            Init();
            // Creates the response timer once. StartTimer and StopTimer both check for null, so a
            // send before this would just go untimed.
            InitTimer();// 初始化响应超时定时器
        }

        /// <summary>
        /// Runs on each load of the page, so a changed SysConfig takes effect the next time the
        /// page is shown, not only at construction.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the visibility of the debug-only groups and picks the binary frame length from
            // the current configuration.
            DebugMode();
        }

        //Debug模式
        private void DebugMode()
        {
            // SysConfig is a shared instance read fresh on each call, so both flags reflect their
            // values at load time.
            SysConfig Cfg = SysConfig.GetInstence();
            if (Cfg.IsDebugMode)
            {
                // All three groups (debug items, output settings and device id) are shown together
                // in debug mode and collapsed together otherwise.
                DebugItem.Visibility = Visibility.Visible;
                OutSet.Visibility = Visibility.Visible;
                DevicId.Visibility = Visibility.Visible;
            }
            else
            {
                DebugItem.Visibility = Visibility.Collapsed;
                OutSet.Visibility = Visibility.Collapsed;
                DevicId.Visibility = Visibility.Collapsed;
            }
            // With IsFixNum off, binary frames go out at their own length instead of padded to 128
            // bytes; a later load with IsFixNum on restores 128.
            if (!Cfg.IsFixNum)
            {
                // 不解码定长数据
                iMax_PortMsg_Len = 0;
            }
            else
                iMax_PortMsg_Len = 128;
        }


        private void Init()
        {
            // Page, border and scroll viewer are pinned to the same 750 height so the viewer
            // scrolls the taller content inside.
            page.Height = 750;
            border.Height = 750;
            viewer.Height = 750;

            // A failure while binding the two combo boxes is swallowed, leaving them empty or
            // unselected instead of stopping construction.
            try
            {
                cmbRate.ItemsSource = RateList;
                // With string items, SelectedValue matches the item text itself, so "100Hz"
                // selects position 5, the same position GetRateByIndex maps to 100.
                cmbRate.SelectedValue = "100Hz";

                // Axis 1 (position 0) is the default until a readback or user choice changes it.
                cmbCoordinate.ItemsSource = CoordinateList;
                cmbCoordinate.SelectedIndex = 0;
            }
            catch (Exception)
            {

            }
        }

        #region ————————————事件处理————————————


        /// <summary>
        /// 保存设备配置
        /// </summary>
        private void SaveDevicConfig()
        {
            // Stores the 0-based protocol index followed by CRLF, overwriting earlier content. For
            // the second protocol the file holds "1\r\n", while the device was sent 2 by
            // btnProtocol.
            string content = string.Empty;
            content = cmbOutProtocol.SelectedIndex.ToString() + "\r\n";
            m_file.WriteConfig(content, "DeviceConfig.ini");
        }

        /// <summary>
        /// 发送
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // The button's XAML Name picks the switch case. A renamed button matches no case, so
            // str stays empty and the click sends nothing and starts no timer.
            string btnName = ((Button)sender).Name;

            SendByteMsgEx(btnName);
        }

        /// <summary>
        /// 设备参数配置 （CAN端口 修改）
        /// </summary>
        /// <param name="btnName">按钮名称</param>
        private void SendByteMsgEx(string btnName)
        {
            // Builds a text command "<command> <args>\r\n" and sends it over serial, or over CAN
            // when the CAN box is checked. A case that builds no text sends nothing and starts no
            // timer; apply-all, which has no text command, sends its binary frame.
            if (string.IsNullOrEmpty(btnName))
                return;

            // IsChecked is a nullable bool: only an unchecked box counts as serial. A checked or
            // indeterminate box takes the CAN route, which skips the port-open check.
            if (CB_CanSet.IsChecked == false && com.State != SeralState.Open)
            {
                MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Starts with the binary frame head; only the apply-all case adds to it and sends it.
            // The text cases ignore this list.
            List<byte> ByteSend = new List<byte>();

            // str is the full command line to send; str1 holds only its arguments. An empty str at
            // the end means nothing is sent.
            string str = "";
            string str1 = "";

            try
            {
                ByteSend.AddRange(ComMsgTypes.MsgHead);
                switch (btnName)
                {
                    // Only asks for confirmation. This text path builds no baud command, so even a
                    // Yes sends nothing and starts no timer.
                    case "btnSetBaud":

                        if (MessageBox.Show("确定要更新波特率吗？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question,
                            MessageBoxResult.No) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                        break;
                    case "btnSetRate":
                        // Uses the visible text, not the index. For "100Hz", IndexOf('H') is 3 and
                        // Substring(0, 3) gives "100", so the command becomes SetRate + "
                        // 100\r\n". Empty text gives -1 and Substring throws, which the catch
                        // below logs.
                        string strRate = cmbRate.Text;
                        int index1 = strRate.IndexOf('H');
                        str1 = strRate.Substring(0, index1);

                        str = ComMsgTypesEx.SetRate + " " + str1 + "\r\n";
                        break;
                    case "btnComOutParm":
                        break;
                    case "btnWorkMode":
                        break;
                    case "btnGroupParm1":
                        string strValX1 = txtParmX.Text.Trim();
                        string strValY1 = txtParmY.Text.Trim();
                        string strValZ1 = txtParmZ.Text.Trim();
                        // The argument string is joined before validation; it is only used once
                        // all three values pass.
                        str1 = strValX1 + "," + strValY1 + "," + strValZ1;

                        // Empty text is rejected first with a warning, then text that Safe.IsFloat
                        // refuses is rejected with an error, so the two failures show different
                        // messages.
                        if (strValX1 == "" || strValY1 == "" || strValZ1 == "")
                        {
                            MessageBox.Show("参数【GNSS杆臂参数】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX1) || !Safe.IsFloat(strValY1) ||
                            !Safe.IsFloat(strValZ1))
                        {
                            MessageBox.Show("参数【GNSS杆臂参数】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // Arguments are comma-joined as typed after Trim, e.g. "0.5,-1,2" gives
                        // SetGnssParm + " 0.5,-1,2\r\n", with no reformatting of the numbers.
                        str = ComMsgTypesEx.SetGnssParm + " " + str1 + "\r\n";

                        break;
                    case "btnGroupParm2":
                        string strValX2 = txtParmX2.Text.Trim();
                        string strValY2 = txtParmY2.Text.Trim();
                        string strValZ2 = txtParmZ2.Text.Trim();
                        str1 = strValX2 + "," + strValY2 + "," + strValZ2;
                        if (strValX2 == "" || strValY2 == "" || strValZ2 == "")
                        {
                            MessageBox.Show("参数【天线安装角度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX2) || !Safe.IsFloat(strValY2) ||
                            !Safe.IsFloat(strValZ2))
                        {
                            MessageBox.Show("参数【天线安装角度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // Same shape as the lever arm command, built from the second group of
                        // X/Y/Z boxes.
                        str = ComMsgTypesEx.SetAntennaParm + " " + str1 + "\r\n";

                        break;
                    case "btnGroupParm3":
                        break;
                    case "btnCenter":
                        // Uses the fifth X/Y/Z group, which ReadRecv fills from readback fields 10
                        // to 12, so this command and the readback refer to the same boxes.
                        string strValX5 = txtParmX5.Text.Trim();
                        string strValY5 = txtParmY5.Text.Trim();
                        string strValZ5 = txtParmZ5.Text.Trim();
                        if (strValX5 == "" || strValY5 == "" || strValZ5 == "")
                        {
                            MessageBox.Show("参数【车辆运动中心修正】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX5) || !Safe.IsFloat(strValY5) ||
                            !Safe.IsFloat(strValZ5))
                        {
                            MessageBox.Show("参数【车辆运动中心修正】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        str1 = strValX5 + "," + strValY5 + "," + strValZ5;
                        str = ComMsgTypesEx.SetCenterParm + " " + str1 + "\r\n";
                        break;
                    case "btnGroupParm4":
                        // The fourth group is also what ReadRecv fills from fields 13 to 15, there
                        // after a float round trip, so trailing zeros typed here may read back
                        // shortened.
                        string strValX4 = txtParmX4.Text.Trim();
                        string strValY4 = txtParmY4.Text.Trim();
                        string strValZ4 = txtParmZ4.Text.Trim();
                        if (strValX4 == "" || strValY4 == "" || strValZ4 == "")
                        {
                            MessageBox.Show("参数【底盘安装角度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX4) || !Safe.IsFloat(strValY4) ||
                            !Safe.IsFloat(strValZ4))
                        {
                            MessageBox.Show("参数【底盘安装角度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        str1 = strValX4 + "," + strValY4 + "," + strValZ4;

                        str = ComMsgTypesEx.SetChassisParm + " " + str1 + "\r\n";

                        break;
                    case "btnGpsBaseLen":
                        // Baseline length here comes from txtParmBaseLen. The binary paths use
                        // txtBaseLength instead; ReadRecv fills only txtParmBaseLen.
                        string strBaseLen = txtParmBaseLen.Text.Trim();
                        if (strBaseLen == "")
                        {
                            MessageBox.Show("参数【GPS天线基线长度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strBaseLen))
                        {
                            MessageBox.Show("参数【GPS天线基线长度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        str1 = strBaseLen;
                        str = ComMsgTypesEx.SetBaseLength + " " + str1 + "\r\n";
                        break;
                    case "btnHeadParm":
                        break;
                    case "btnSetCoor":
                        // Sends the 1-based axis number matching the leading number in
                        // CoordinateList; with nothing selected, SelectedIndex -1 becomes 0.
                        int iIW = cmbCoordinate.SelectedIndex + 1;
                        str1 = iIW.ToString();

                        str = ComMsgTypesEx.SetCoordinate + " " + str1 + "\r\n";

                        break;
                    case "btnSetCalibrate":
                        break;
                    case "btnZeroTime":
                        break;
                    case "btnBaseLen":
                        break;
                    case "btnCalibgyro":
                        // All twelve boxes are checked without Trim, and their raw text is joined,
                        // so any spaces typed are sent inside the arguments.
                        if (!Safe.IsFloat(txtParmCalibgyro1.Text) || !Safe.IsFloat(txtParmCalibgyro2.Text) ||
                            !Safe.IsFloat(txtParmCalibgyro3.Text) || !Safe.IsFloat(txtParmCalibgyro4.Text) ||
                            !Safe.IsFloat(txtParmCalibgyro5.Text) || !Safe.IsFloat(txtParmCalibgyro6.Text) ||
                            !Safe.IsFloat(txtParmCalibgyro7.Text) || !Safe.IsFloat(txtParmCalibgyro8.Text) ||
                            !Safe.IsFloat(txtParmCalibgyro9.Text) || !Safe.IsFloat(txtParmCalibgyro10.Text) ||
                            !Safe.IsFloat(txtParmCalibgyro11.Text) || !Safe.IsFloat(txtParmCalibgyro12.Text))
                        {
                            MessageBox.Show("参数【校准数据格式错误】，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        str1 = txtParmCalibgyro1.Text + "," + txtParmCalibgyro2.Text + "," + txtParmCalibgyro3.Text + "," +
                            txtParmCalibgyro4.Text + "," + txtParmCalibgyro5.Text + "," + txtParmCalibgyro6.Text + "," +
                            txtParmCalibgyro7.Text + "," + txtParmCalibgyro8.Text + "," + txtParmCalibgyro9.Text + "," +
                            txtParmCalibgyro10.Text + "," + txtParmCalibgyro11.Text + "," + txtParmCalibgyro12.Text;
                        // The same twelve values go out as gyro calibration, or as accelerometer
                        // calibration when cbCalibacc is checked. IsChecked.Value throws on an
                        // indeterminate box, and the catch logs that.
                        if (!cbCalibacc.IsChecked.Value)
                        {
                            str = ComMsgTypesEx.SetCalibgyro + " " + str1 + "\r\n";
                        }
                        else
                        {
                            str = ComMsgTypesEx.SetCalibacc + " " + str1 + "\r\n";
                        }
                        break;
                    case "btnCalibacc":
                        string strCalibacc = txtParmCalibacc.Text.Trim();
                        if (strCalibacc == "")
                        {
                            MessageBox.Show("参数【加计校准数据】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // Exactly twelve comma-separated fields are required. "1,2,3" fails the
                        // count, and an extra trailing comma makes thirteen fields, which also
                        // fails.
                        string[] splCalibacc = strCalibacc.Split(',');
                        if (splCalibacc.Length != 12)
                        {
                            MessageBox.Show("参数【加计校准数据缺少】,需要12组数据！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // Each field must pass Safe.IsFloat on its own. The original trimmed text,
                        // not a rebuilt one, becomes the argument.
                        for (int k = 0; k < splCalibacc.Length; k++)
                        {
                            if (!Safe.IsFloat(splCalibacc[k]))
                            {
                                MessageBox.Show("参数【加计校准数据格式错误】，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                        str1 = strCalibacc;
                        str = ComMsgTypesEx.SetCalibacc + " " + str1 + "\r\n";
                        break;
                    case "btnIp":
                        string strLocalIp = txtParmLocalIp.Text.Trim();
                        if (strLocalIp == "")
                        {
                            MessageBox.Show("参数【本地IP地址】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        str1 = strLocalIp.Replace('.', ',');
                        str = ComMsgTypesEx.SetIp + " " + str1 + "\r\n";
                        break;
                    case "btnPort":
                        string strLocalPort = txtParmLocalPort.Text.Trim();
                        if (strLocalPort == "")
                        {
                            MessageBox.Show("参数【本地端口号】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // Non-numeric text reads as 0, so it is rejected with zero and negatives.
                        if (Safe.ToInt(strLocalPort) <= 0)
                        {
                            MessageBox.Show("参数【本地端口号】有误,请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        str1 = strLocalPort;
                        str = ComMsgTypesEx.SetPort + " " + str1 + "\r\n";
                        break;
                    case "btnMask":
                        string strMask = txtParmMask.Text.Trim();
                        if (strMask == "")
                        {
                            MessageBox.Show("参数【子网掩码】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // Mask text is sent like the IP, dots replaced by commas.
                        str1 = strMask.Replace('.', ',');
                        str = ComMsgTypesEx.SetNetMask + " " + str1 + "\r\n";
                        break;
                    case "btnMac":
                        string strMac = txtParmMac.Text.Trim();
                        if (strMac == "")
                        {
                            MessageBox.Show("参数【Mac地址】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // The MAC box uses dots as separators in this page, as ReadRecv fills it
                        // with six dot-joined fields. Each dot is turned into a comma on sending.
                        str1 = strMac.Replace('.', ',');
                        str = ComMsgTypesEx.SetMac + " " + str1 + "\r\n";
                        break;
                    case "btnRemoteIp":
                        string strRemoteIp = txtParmRemoteIp.Text.Trim();
                        if (strRemoteIp == "")
                        {
                            MessageBox.Show("参数【远程IP地址】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // Remote IP follows the same dot-to-comma rule as the local IP.
                        str1 = strRemoteIp.Replace('.', ',');
                        str = ComMsgTypesEx.SetRemoteIp + " " + str1 + "\r\n";
                        break;
                    case "btnRemotePort":
                        string strRemotePort = txtParmRemotePort.Text.Trim();
                        if (strRemotePort == "")
                        {
                            MessageBox.Show("参数【远程端口号】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // Same positivity check as the local port, so "0", "-5" and "abc" are all
                        // refused.
                        if (Safe.ToInt(strRemotePort) <= 0)
                        {
                            MessageBox.Show("参数【远程端口号】有误,请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        str1 = strRemotePort;
                        str = ComMsgTypesEx.SetRemotePort + " " + str1 + "\r\n";
                        break;
                    case "btnTimeComp":
                        string strTimeComp = txtParmTimeComp.Text.ToString().Trim();
                        if (strTimeComp == "")
                        {
                            MessageBox.Show("参数【时间补偿参数】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // Only integer form is checked; there is no range test, so negative
                        // compensation values pass.
                        if (!Safe.IsInt(strTimeComp))
                        {
                            MessageBox.Show("参数【时间补偿参数】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        str1 = strTimeComp;
                        str = ComMsgTypesEx.SetTimeComp + " " + str1 + "\r\n";
                        break;
                    case "btnWriteProg":
                        // Sends the 0-based selected index as is, so the first entry goes out as
                        // "0".
                        int nWriteProg = cmbWriteProg.SelectedIndex;
                        str1 = nWriteProg.ToString();
                        str = ComMsgTypesEx.SetWriteProg + " " + str1 + "\r\n";
                        break;
                    case "btnDevIdSet":
                        // The device id is sent exactly as typed, with no trim or checks, and an
                        // empty box sends a command with only the trailing space.
                        str1 = txtDeviceId.Text;
                        str = ComMsgTypesEx.SetDevId + " " + str1 + "\r\n";
                        break;
                    case "btnDevIdRead":
                        // Commands without arguments are the command name plus CRLF, with no
                        // space.
                        str = ComMsgTypesEx.ReadDevId + "\r\n";
                        break;
                    case "btnDev":
                        str = ComMsgTypesEx.SetDeviceVer + "\r\n";
                        break;
                    case "btnSendF5":
                        str = ComMsgTypesEx.ReadVer + "\r\n";
                        break;
                    case "btnSendF1":
                        str = ComMsgTypesEx.CurePram + "\r\n";
                        break;
                    case "btnSendF2":
                        str = ComMsgTypesEx.RestoreSetting + "\r\n";
                        break;
                    case "btnSendF3":
                        // Apply-all has no text form here. It builds the binary frame in ByteSend
                        // and sends it directly, leaving str empty so the text send below is
                        // skipped.
                        byte[] btSendF3 = ComMsgTypes.SetAllParm;
                        ByteSend.AddRange(btSendF3);

                        // All parameters are validated in the same order as the binary path before
                        // any payload byte is added, so a failed check sends nothing.
                        object objVal = cmbRate.SelectedValue;
                        if (objVal == null || string.IsNullOrEmpty(objVal.ToString()))
                        {
                            MessageBox.Show("请选择参数【数据输出频率】！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        string strValX = txtParmX.Text.Trim();
                        string strValY = txtParmY.Text.Trim();
                        string strValZ = txtParmZ.Text.Trim();
                        if (strValX == "" || strValY == "" || strValZ == "")
                        {
                            MessageBox.Show("参数【GNSS杆臂参数】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX) || !Safe.IsFloat(strValY) ||
                            !Safe.IsFloat(strValZ))
                        {
                            MessageBox.Show("参数【GNSS杆臂参数】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // Reassigns the locals declared in the btnGroupParm2 and btnGroupParm4
                        // cases. C# switch sections share one scope, so those names are in scope
                        // here.
                        strValX2 = txtParmX2.Text.Trim();
                        strValY2 = txtParmY2.Text.Trim();
                        strValZ2 = txtParmZ2.Text.Trim();
                        if (strValX2 == "" || strValY2 == "" || strValZ2 == "")
                        {
                            MessageBox.Show("参数【天线安装角度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX2) || !Safe.IsFloat(strValY2) ||
                            !Safe.IsFloat(strValZ2))
                        {
                            MessageBox.Show("参数【天线安装角度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        string strValX3 = txtParmX3.Text.Trim();
                        string strValY3 = txtParmY3.Text.Trim();
                        string strValZ3 = txtParmZ3.Text.Trim();
                        if (strValX3 == "" || strValY3 == "" || strValZ3 == "")
                        {
                            MessageBox.Show("参数【惯导-后轮轴中心位置矢量】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX3) || !Safe.IsFloat(strValY3) ||
                            !Safe.IsFloat(strValZ3))
                        {
                            MessageBox.Show("参数【惯导-后轮轴中心位置矢量】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        strValX4 = txtParmX4.Text.Trim();
                        strValY4 = txtParmY4.Text.Trim();
                        strValZ4 = txtParmZ4.Text.Trim();
                        if (strValX4 == "" || strValY4 == "" || strValZ4 == "")
                        {
                            MessageBox.Show("参数【惯导角度安装偏差】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX4) || !Safe.IsFloat(strValY4) ||
                            !Safe.IsFloat(strValZ4))
                        {
                            MessageBox.Show("参数【惯导角度安装偏差】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // 添加坐标轴 数值校验
                        object objVal1 = cmbCoordinate.SelectedValue;
                        if (objVal1 == null || string.IsNullOrEmpty(objVal1.ToString()))
                        {
                            MessageBox.Show("请选择参数【坐标轴】！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // 添加静态测零偏时间 数值校验
                        string strVal3 = txtZeroTime.Text.Trim();
                        if (strVal3 == "")
                        {
                            MessageBox.Show("参数【静态测零偏时间】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsInt(strVal3))
                        {
                            MessageBox.Show("参数【静态测零偏时间】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // Zero time must be an integer from 0 to 600 inclusive. GetZeroTimeByte
                        // packs it into 2 bytes, so this range check also keeps Convert.ToInt16
                        // from overflowing.
                        if (Safe.ToInt(strVal3) < 0 || Safe.ToInt(strVal3) > 600)
                        {
                            MessageBox.Show("参数【静态测零偏时间】超出范围[0-600]，请检查！", "提示",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // 添加 基线长度 数值校验
                        string strVal4 = txtBaseLength.Text.Trim();
                        if (strVal4 == "")
                        {
                            MessageBox.Show("参数【基线长度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strVal4))
                        {
                            MessageBox.Show("参数【基线长度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // Payload order: rate (2 bytes), four X/Y/Z float triples (48), a zero
                        // byte, axis (1), zero time (2), base length (4). That is 58 bytes after
                        // the command bytes, the same order ReceiveData reads back from offset 4.
                        ByteSend.AddRange(GetRateByte());
                        ByteSend.AddRange(GetGnssParmByte(0));
                        ByteSend.AddRange(GetGnssParmByte(2));
                        ByteSend.AddRange(GetGnssParmByte(3));
                        ByteSend.AddRange(GetGnssParmByte(4));
                        // This zero byte fills the slot ReceiveData skips between the fourth
                        // triple and the axis byte.
                        ByteSend.Add(0); // 直接添加一个字节0
                        ByteSend.AddRange(GetCoordinateByte());
                        ByteSend.AddRange(GetZeroTimeByte());
                        ByteSend.AddRange(GetBaseLengthByte());
                        // Sent as SendByteMsg sends a frame: ended, zero-padded to
                        // iMax_PortMsg_Len when shorter, and timed.
                        ByteSend.Add(ComMsgTypes.MsgEnd);
                        // For a 70-byte frame with iMax_PortMsg_Len at 128, the array is 128 long
                        // with 58 zero bytes at the end. With the length at 0, Math.Max yields
                        // exactly 70.
                        byte[] btAllParm = new byte[Math.Max(ByteSend.Count, iMax_PortMsg_Len)];
                        ByteSend.CopyTo(btAllParm);
                        com.SendMsg(btAllParm);
                        StartTimer();
                        break;
                    case "btnSendF4":
                        str = ComMsgTypesEx.ReadAllParm + "\r\n";
                        break;
                    case "btnGroupNav_ON":
                        // In the text path this only swaps which nav button is enabled; no command
                        // is built, so nothing is sent.
                        btnGroupNav_ON.IsEnabled = false;
                        btnGroupNav_OFF.IsEnabled = true;
                        break;
                    case "btnGroupNav_OFF":
                        btnGroupNav_ON.IsEnabled = true;
                        btnGroupNav_OFF.IsEnabled = false;
                        break;
                    case "btnSenData_ON":
                        break;

                    case "btnSenData_OFF":
                        break;
                    case "btnDebugOpen":
                        // The pressed debug button gets the highlight color and a white border,
                        // and the other returns to Gainsboro. The pair shows which state was last
                        // requested, whether or not the device answers.
                        btnDebugOpen.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F6BB3B"));
                        btnDebugOpen.BorderThickness = new Thickness(1);
                        btnDebugOpen.BorderBrush = new SolidColorBrush(Colors.White);

                        btnDebugClose.Background = new SolidColorBrush(Colors.Gainsboro);

                        str = ComMsgTypesEx.Debug_ON + "\r\n";
                        break;
                    case "btnDebugClose":
                        btnDebugOpen.Background = new SolidColorBrush(Colors.Gainsboro);
                        btnDebugClose.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F6BB3B"));
                        btnDebugClose.BorderThickness = new Thickness(1);
                        btnDebugClose.BorderBrush = new SolidColorBrush(Colors.White);
                        str = ComMsgTypesEx.Debug_OFF + "\r\n";
                        break;
                    case "btnGyroType_MEMS":
                        break;
                    case "btnGyroType_FOG":
                        break;
                    case "btnGpsType":
                        int nGpsType = cmbGpsType.SelectedIndex;
                        str1 = nGpsType.ToString();
                        str = ComMsgTypesEx.SetGpsType + " " + str1 + "\r\n";
                        break;
                    case "btnNetType":
                        int nNetType = cmbNetType.SelectedIndex;
                        str1 = nNetType.ToString();
                        str = ComMsgTypesEx.SetNetType + " " + str1 + "\r\n";
                        break;
                    case "btnOutputType":
                        int nOutputType = cmbOutputType.SelectedIndex;
                        str1 = nOutputType.ToString();
                        // Output type position 7 is sent as "F" instead of "7"; every other
                        // position goes out as its decimal index.
                        if (str1 == "7")
                            str1 = "F";
                        str = ComMsgTypesEx.SetDebugOutType + " " + str1 + "\r\n";
                        break;
                    case "btnOutPort":
                        // Output ports are 1-based on the wire, matching SetOutPort, which
                        // subtracts 1 on readback.
                        int nOutPort = cmbOutPort.SelectedIndex + 1;
                        str1 = nOutPort.ToString();
                        str = ComMsgTypesEx.SetDevicPort + " " + str1 + "\r\n";
                        break;
                    case "btnProtocol":
                        // Protocols are 1-based on the wire; SetProtocolType subtracts 1 when
                        // reading back.
                        int nProtocol = cmbOutProtocol.SelectedIndex + 1;
                        str1 = nProtocol.ToString();
                        str = ComMsgTypesEx.SetTransfer + " " + str1 + "\r\n";
                        // The 0-based index is saved before LoadDevicConfig runs, so the port's
                        // reload sees the new value. Both happen before the command is even sent.
                        SaveDevicConfig();
                        com.LoadDevicConfig();
                        break;
                    case "btnOutMode":
                        // Output mode, data type, enable and work mode are sent as 0-based
                        // indexes. Their readback setters map the same number straight to the same
                        // position.
                        int nOutMode = cmbOutMode.SelectedIndex;
                        str1 = nOutMode.ToString();
                        str = ComMsgTypesEx.SetOutMode + " " + str1 + "\r\n";
                        break;
                    case "btnOutDataType":
                        int nOutDataType = cmbOutDataType.SelectedIndex;
                        str1 = nOutDataType.ToString();
                        str = ComMsgTypesEx.SetOutDataType + " " + str1 + "\r\n";
                        break;
                    case "btnOutEn":
                        int nOutEn = cmbOutEn.SelectedIndex;
                        str1 = nOutEn.ToString();
                        str = ComMsgTypesEx.SetOuten + " " + str1 + "\r\n";
                        break;
                    case "btnOutWorkMode":
                        int nOutWorkMode = cmbOutWorkMode.SelectedIndex;
                        str1 = nOutWorkMode.ToString();
                        str = ComMsgTypesEx.SetWorkmode + " " + str1 + "\r\n";
                        break;
                }

                //判断是串口发送还是CAN发送
                if (CB_CanSet.IsChecked == false)
                {
                    if (str.Length > 0)
                    {
                        com.SendMsg(str);
                    }
                }
                else
                {
                    if (str.Length > 0)
                    {
                        // Raises the CanSendMsg event directly. With no subscriber the event is
                        // null and the call throws, which the catch below logs. The bool it
                        // returns is ignored.
                        CanSendMsg(str);
                    }
                }
                // Overwritten on every pass through here, even with an empty command, so a later
                // timer retry repeats only the most recent text send.
                strSendCmd = str;
                if (str.Length > 0)
                    StartTimer();
            }
            catch (Exception ex)
            {
                // Failures here are only written to the log and the user gets no message. This
                // includes the Substring on an empty rate.
                FileHelper file = new FileHelper();
                file.log("给串口写入数据SendMsgByte错误：" + ex.ToString(), "SendMsgByte");
            }

        }

        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="btnName">按钮名称</param>
        private void SendByteMsg(string btnName)
        {

            // Binary counterpart of SendByteMsgEx. It works only over serial, frames every command
            // as head, command bytes, payload and end byte, and pads the frame to
            // iMax_PortMsg_Len.
            if (string.IsNullOrEmpty(btnName))
                return;

            if (com.State != SeralState.Open)
            {
                MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            List<byte> ByteSend = new List<byte>();
            try
            {
                ByteSend.AddRange(ComMsgTypes.MsgHead);
                switch (btnName)
                {
                    case "btnSetBaud":

                        if (MessageBox.Show("确定要更新波特率吗？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question,
                            MessageBoxResult.No) != MessageBoxResult.Yes)
                        {
                            return;
                        }

                        byte[] btBaud = ComMsgTypes.SetBaudRate;
                        ByteSend.AddRange(btBaud);
                        // The selected index is the payload byte. With nothing selected,
                        // Convert.ToByte(-1) throws OverflowException, which the catch logs, and
                        // nothing is sent.
                        byte btBaudRate = Convert.ToByte(cmbBaudRate.SelectedIndex);
                        ByteSend.Add(btBaudRate);

                        break;
                    case "btnSetRate":
                        byte[] btRate = ComMsgTypes.SetRate;
                        ByteSend.AddRange(btRate);
                        int nRate = cmbRate.SelectedIndex;
                        // Two bytes of the chosen rate, e.g. position 5 becomes 100 as a ushort.
                        byte[] btVal = GetRateByIndex(nRate);
                        ByteSend.AddRange(btVal);
                        break;
                    case "btnComOutParm":
                        byte[] btComOutParm = ComMsgTypes.SetOutParm;
                        ByteSend.AddRange(btComOutParm);
                        // Twelve payload bytes: three groups of protocol, baud index and 2-byte
                        // rate, built by GetOutParmByte.
                        ByteSend.AddRange(GetOutParmByte());
                        break;
                    case "btnWorkMode":
                        byte[] btWorkMode = ComMsgTypes.SetWorkmode;
                        ByteSend.AddRange(btWorkMode);
                        ByteSend.AddRange(GetWorkmodeByte());
                        break;
                    case "btnGroupParm1":
                        byte[] btGroupParm1 = ComMsgTypes.SetGnssParm;
                        ByteSend.AddRange(btGroupParm1);

                        string strValX1 = txtParmX.Text.Trim();
                        string strValY1 = txtParmY.Text.Trim();
                        string strValZ1 = txtParmZ.Text.Trim();
                        if (strValX1 == "" || strValY1 == "" || strValZ1 == "")
                        {
                            MessageBox.Show("参数【GNSS杆臂参数】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX1) || !Safe.IsFloat(strValY1) ||
                            !Safe.IsFloat(strValZ1))
                        {
                            MessageBox.Show("参数【GNSS杆臂参数】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // Validation happens after the command bytes were added, but a failed
                        // check returns before anything is sent, so the partial frame is
                        // discarded.
                        ByteSend.AddRange(GetGnssParmByte(0));

                        break;
                    case "btnGroupParm2":
                        byte[] btGroupParm2 = ComMsgTypes.SetAntennaParm;
                        ByteSend.AddRange(btGroupParm2);
                        string strValX2 = txtParmX2.Text.Trim();
                        string strValY2 = txtParmY2.Text.Trim();
                        string strValZ2 = txtParmZ2.Text.Trim();
                        if (strValX2 == "" || strValY2 == "" || strValZ2 == "")
                        {
                            MessageBox.Show("参数【天线安装角度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX2) || !Safe.IsFloat(strValY2) ||
                            !Safe.IsFloat(strValZ2))
                        {
                            MessageBox.Show("参数【天线安装角度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        ByteSend.AddRange(GetGnssParmByte(2));

                        break;
                    case "btnGroupParm3":
                        byte[] btGroupParm3 = ComMsgTypes.SetOBParm;
                        ByteSend.AddRange(btGroupParm3);
                        string strValX3 = txtParmX3.Text.Trim();
                        string strValY3 = txtParmY3.Text.Trim();
                        string strValZ3 = txtParmZ3.Text.Trim();
                        if (strValX3 == "" || strValY3 == "" || strValZ3 == "")
                        {
                            MessageBox.Show("参数【OB杆臂参数】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX3) || !Safe.IsFloat(strValY3) ||
                            !Safe.IsFloat(strValZ3))
                        {
                            MessageBox.Show("参数【OB杆臂参数】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // The third group travels as the OB lever arm here. In ReadRecv the OB
                        // lever fields fill the fifth group instead, so this group is not
                        // refreshed by that readback.
                        ByteSend.AddRange(GetGnssParmByte(3));

                        break;
                    case "btnGroupParm4":
                        byte[] btGroupParm4 = ComMsgTypes.SetChassisParm;
                        ByteSend.AddRange(btGroupParm4);
                        string strValX4 = txtParmX4.Text.Trim();
                        string strValY4 = txtParmY4.Text.Trim();
                        string strValZ4 = txtParmZ4.Text.Trim();
                        if (strValX4 == "" || strValY4 == "" || strValZ4 == "")
                        {
                            MessageBox.Show("参数【底盘安装角度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX4) || !Safe.IsFloat(strValY4) ||
                            !Safe.IsFloat(strValZ4))
                        {
                            MessageBox.Show("参数【底盘安装角度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        ByteSend.AddRange(GetGnssParmByte(4));

                        break;
                    case "btnHeadParm":
                        byte[] btHeadParm = ComMsgTypes.SetHeadParm;
                        ByteSend.AddRange(btHeadParm);
                        string strVal = txtHeadParm.Text.Trim();
                        if (strVal == "")
                        {
                            MessageBox.Show("参数【航向补偿】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strVal))
                        {
                            MessageBox.Show("参数【航向补偿】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // Heading compensation is a single 4-byte float taken from txtHeadParm.
                        ByteSend.AddRange(GetHeadParmByte());
                        break;
                    case "btnSetCoor":
                        byte[] btCoord = ComMsgTypes.SetCoordinate;
                        ByteSend.AddRange(btCoord);
                        ByteSend.AddRange(GetCoordinateByte());
                        break;
                    case "btnSetCalibrate":
                        byte[] btCalibrate = ComMsgTypes.SetCalibrate;
                        ByteSend.AddRange(btCalibrate);
                        // The calibrate payload is the constant byte 1, so the command carries no
                        // user values.
                        ByteSend.AddRange(GetCalibrateByte());
                        break;
                    case "btnZeroTime":
                        byte[] btZeroTime = ComMsgTypes.SetZeroTime;
                        ByteSend.AddRange(btZeroTime);

                        string strVal1 = txtZeroTime.Text.Trim();
                        if (strVal1 == "")
                        {
                            MessageBox.Show("参数【静态测零偏时间】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsInt(strVal1))
                        {
                            MessageBox.Show("参数【静态测零偏时间】有误！范围[0-600]，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // The same 0..600 range as apply-all, checked after IsInt so non-numeric
                        // text gets the format message first.
                        if (Safe.ToInt(strVal1) < 0 || Safe.ToInt(strVal1) > 600)
                        {
                            MessageBox.Show("参数【静态测零偏时间】超出范围[0-600]，请检查！", "提示",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        ByteSend.AddRange(GetZeroTimeByte());
                        break;
                    case "btnBaseLen":
                        byte[] btGpsBaseLen = ComMsgTypes.SetBaseLength;
                        ByteSend.AddRange(btGpsBaseLen);

                        string strVal2 = txtBaseLength.Text.Trim();
                        if (strVal2 == "")
                        {
                            MessageBox.Show("参数【基线长度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strVal2))
                        {
                            MessageBox.Show("参数【基线长度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        ByteSend.AddRange(GetBaseLengthByte());
                        break;
                    case "btnSendF5":
                        byte[] btSendF5 = ComMsgTypes.ReadVer;
                        ByteSend.AddRange(btSendF5);
                        break;
                    case "btnSendF1":
                        byte[] btSendF1 = ComMsgTypes.CurePram;
                        ByteSend.AddRange(btSendF1);
                        break;
                    case "btnSendF2":
                        byte[] btSendF2 = ComMsgTypes.RestoreSetting;
                        ByteSend.AddRange(btSendF2);
                        break;
                    // Same validation and payload order as the apply-all case in SendByteMsgEx;
                    // the two must stay identical or the device and ReceiveData offsets will
                    // disagree.
                    case "btnSendF3":
                        byte[] btSendF3 = ComMsgTypes.SetAllParm;
                        ByteSend.AddRange(btSendF3);

                        object objVal = cmbRate.SelectedValue;
                        if (objVal == null || string.IsNullOrEmpty(objVal.ToString()))
                        {
                            MessageBox.Show("请选择参数【数据输出频率】！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        string strValX = txtParmX.Text.Trim();
                        string strValY = txtParmY.Text.Trim();
                        string strValZ = txtParmZ.Text.Trim();
                        if (strValX == "" || strValY == "" || strValZ == "")
                        {
                            MessageBox.Show("参数【GNSS杆臂参数】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX) || !Safe.IsFloat(strValY) ||
                            !Safe.IsFloat(strValZ))
                        {
                            MessageBox.Show("参数【GNSS杆臂参数】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        strValX2 = txtParmX2.Text.Trim();
                        strValY2 = txtParmY2.Text.Trim();
                        strValZ2 = txtParmZ2.Text.Trim();
                        if (strValX2 == "" || strValY2 == "" || strValZ2 == "")
                        {
                            MessageBox.Show("参数【天线安装角度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX2) || !Safe.IsFloat(strValY2) ||
                            !Safe.IsFloat(strValZ2))
                        {
                            MessageBox.Show("参数【天线安装角度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        strValX3 = txtParmX3.Text.Trim();
                        strValY3 = txtParmY3.Text.Trim();
                        strValZ3 = txtParmZ3.Text.Trim();
                        if (strValX3 == "" || strValY3 == "" || strValZ3 == "")
                        {
                            MessageBox.Show("参数【惯导-后轮轴中心位置矢量】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX3) || !Safe.IsFloat(strValY3) ||
                            !Safe.IsFloat(strValZ3))
                        {
                            MessageBox.Show("参数【惯导-后轮轴中心位置矢量】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        strValX4 = txtParmX4.Text.Trim();
                        strValY4 = txtParmY4.Text.Trim();
                        strValZ4 = txtParmZ4.Text.Trim();
                        if (strValX4 == "" || strValY4 == "" || strValZ4 == "")
                        {
                            MessageBox.Show("参数【惯导角度安装偏差】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strValX4) || !Safe.IsFloat(strValY4) ||
                            !Safe.IsFloat(strValZ4))
                        {
                            MessageBox.Show("参数【惯导角度安装偏差】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // 添加坐标轴 数值校验
                        object objVal1 = cmbCoordinate.SelectedValue;
                        if (objVal1 == null || string.IsNullOrEmpty(objVal1.ToString()))
                        {
                            MessageBox.Show("请选择参数【坐标轴】！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // 添加静态测零偏时间 数值校验
                        string strVal3 = txtZeroTime.Text.Trim();
                        if (strVal3 == "")
                        {
                            MessageBox.Show("参数【静态测零偏时间】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsInt(strVal3))
                        {
                            MessageBox.Show("参数【静态测零偏时间】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (Safe.ToInt(strVal3) < 0 || Safe.ToInt(strVal3) > 600)
                        {
                            MessageBox.Show("参数【静态测零偏时间】超出范围[0-600]，请检查！", "提示",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // 添加 基线长度 数值校验
                        string strVal4 = txtBaseLength.Text.Trim();
                        if (strVal4 == "")
                        {
                            MessageBox.Show("参数【基线长度】不可为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (!Safe.IsFloat(strVal4))
                        {
                            MessageBox.Show("参数【基线长度】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // 合并下传参数
                        ByteSend.AddRange(GetRateByte());
                        ByteSend.AddRange(GetGnssParmByte(0));
                        ByteSend.AddRange(GetGnssParmByte(2));
                        ByteSend.AddRange(GetGnssParmByte(3));
                        ByteSend.AddRange(GetGnssParmByte(4));
                        ByteSend.Add(0); // 直接添加一个字节0
                        ByteSend.AddRange(GetCoordinateByte());
                        ByteSend.AddRange(GetZeroTimeByte());
                        ByteSend.AddRange(GetBaseLengthByte());

                        break;
                    case "btnSendF4":
                        byte[] btSendF4 = ComMsgTypes.ReadAllParm;
                        ByteSend.AddRange(btSendF4);
                        break;

                    case "btnGroupNav_ON":
                        btnGroupNav_ON.IsEnabled = false;
                        btnGroupNav_OFF.IsEnabled = true;
                        // Nav data on and off are command bytes with no payload.
                        ByteSend.AddRange(ComMsgTypes.GroupNavData_ON);
                        break;

                    case "btnGroupNav_OFF":
                        btnGroupNav_ON.IsEnabled = true;
                        btnGroupNav_OFF.IsEnabled = false;
                        ByteSend.AddRange(ComMsgTypes.GroupNavData_OFF);
                        break;
                    case "btnSenData_ON":
                        // The sensor cases send their own message right away and disable the
                        // pressed button. Their frame then holds only head and end, which the
                        // length test below decides on.
                        btnSenData_ON.IsEnabled = false;
                        btnSenData_OFF.IsEnabled = true;
                        com.SendMsg(ComMsgTypes.SensorData_ON);
                        break;

                    case "btnSenData_OFF":
                        btnSenData_ON.IsEnabled = true;
                        btnSenData_OFF.IsEnabled = false;
                        com.SendMsg(ComMsgTypes.SensorData_OFF);
                        break;
                    case "btnDebugOpen":
                        btnDebugOpen.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F6BB3B"));
                        btnDebugOpen.BorderThickness = new Thickness(1);
                        btnDebugOpen.BorderBrush = new SolidColorBrush(Colors.White);
                        btnDebugClose.Background = new SolidColorBrush(Colors.Gainsboro);
                        ByteSend.AddRange(ComMsgTypes.Debug_ON);
                        break;
                    case "btnDebugClose":
                        btnDebugOpen.Background = new SolidColorBrush(Colors.Gainsboro);
                        btnDebugClose.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F6BB3B"));
                        btnDebugClose.BorderThickness = new Thickness(1);
                        btnDebugClose.BorderBrush = new SolidColorBrush(Colors.White);
                        ByteSend.AddRange(ComMsgTypes.Debug_OFF);
                        break;
                    // The gyro type buttons highlight the chosen type and grey the other, then add
                    // the type's command bytes with no payload.
                    case "btnGyroType_MEMS":
                        btnGyroType_MEMS.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F6BB3B"));
                        btnGyroType_MEMS.BorderThickness = new Thickness(1);
                        btnGyroType_MEMS.BorderBrush = new SolidColorBrush(Colors.White);

                        btnGyroType_FOG.Background = new SolidColorBrush(Colors.Gainsboro);
                        ByteSend.AddRange(ComMsgTypes.GyroType_MEMS);
                        break;
                    case "btnGyroType_FOG":
                        btnGyroType_MEMS.Background = new SolidColorBrush(Colors.Gainsboro);
                        btnGyroType_FOG.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F6BB3B"));
                        btnGyroType_FOG.BorderThickness = new Thickness(1);
                        btnGyroType_FOG.BorderBrush = new SolidColorBrush(Colors.White);
                        ByteSend.AddRange(ComMsgTypes.GyroType_FOG);
                        break;
                    case "btnGpsType":
                        ByteSend.AddRange(ComMsgTypes.SetGpsType);
                        byte btGpsType = Convert.ToByte(cmbGpsType.SelectedIndex);
                        ByteSend.Add(btGpsType);
                        break;
                    case "btnOutputType":
                        ByteSend.AddRange(ComMsgTypes.SetOutputType);
                        byte btGndOutType = Convert.ToByte(cmbOutputType.SelectedIndex);
                        // An item whose text contains "暂停输出" is sent as 255 instead of its index.
                        // A null SelectedValue throws here and is logged by the catch.
                        if (cmbOutputType.SelectedValue.ToString().IndexOf("暂停输出") >= 0)           //暂停输出，发送0xFF
                            btGndOutType = 255;
                        ByteSend.Add(btGndOutType);
                        break;
                }

                // Every frame ends with the end byte, including frames whose case added nothing.
                ByteSend.Add(ComMsgTypes.MsgEnd);

                // Only frames longer than four bytes are sent and timed. Frames from unmatched
                // names may be cut off here, depending on the head's length.
                if (ByteSend.Count > 4)
                {
                    // Short frames are padded with zeros to the fixed length: a 20-byte frame with
                    // the length at 128 goes out as 128 bytes. Longer frames, or any frame when
                    // the length is 0, go out at their own size.
                    if (ByteSend.Count <= iMax_PortMsg_Len && iMax_PortMsg_Len > 0)
                    {
                        byte[] btSend = new byte[iMax_PortMsg_Len];
                        Array.Copy(ByteSend.ToArray(), btSend, ByteSend.Count);
                        com.SendMsg(btSend);
                    }
                    else
                    {
                        com.SendMsg(ByteSend.ToArray());
                    }
                    StartTimer();
                }
            }
            catch (Exception ex)
            {
                FileHelper file = new FileHelper();
                file.log("给串口写入数据SendMsgByte错误：" + ex.ToString(), "SendMsgByte");
            }

        }
        #endregion





        #region *****************************下位机数据解析*****************************

        //分包数据解析
        public void ReceiveData(List<byte> dataList)
        {
            // Binary replies are told apart by length alone: 6 bytes is an acknowledgement, 20 or
            // more is a version or parameter readback, and any other non-zero length is reported
            // as a bad read.
            int lenNav = dataList.Count;
            if (dataList == null || lenNav == 0)
                return;

            if (lenNav == 6)
            {
                StopTimer();
                // Bytes 2 and 3 name the acknowledged command, e.g. 0xAA 0x14 becomes "[频率]" in
                // the confirmation message.
                string msgName = GetCmdStr(dataList.GetRange(2, 2));
                MessageBox.Show("参数" + msgName + "已发送至设备", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (lenNav >= 20)
            {
                StopTimer();
                try
                {
                    //解析读取版本号
                    string strCmd = dataList[2].ToString("X2") + dataList[3].ToString("X2");
                    // A reply whose command bytes are AA F5 is treated as a version string; any
                    // other long reply falls through to the parameter readback parsing below.
                    if (strCmd.ToUpper() == "AAF5")
                    {
                        // The text runs from byte 4 up to but not including the last two bytes, so
                        // a 30-byte reply yields 24 characters, decoded with the system's default
                        // encoding.
                        string strVal = System.Text.Encoding.Default.GetString(dataList.ToArray(), 4, lenNav - 6);
                        txtDevVar.Text = strVal;
                        MessageBox.Show("【读取版本】已更新", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    //解析参数回读
                    byte[] recvMsg = dataList.ToArray();

                    //Parm1
                    UInt16 freqVal = BitConverter.ToUInt16(recvMsg, 4);
                    // Selection is by text, so the value must match a RateList entry exactly. 100
                    // becomes "100Hz", while a rate such as 75 finds no matching item.
                    if (cmbRate.Items.Count > 0)
                    {
                        cmbRate.SelectedValue = freqVal.ToString() + "Hz";
                    }

                    // Each triple is three 4-byte floats at 6, 10 and 14. The groups follow at 18,
                    // 30 and 42, each 12 bytes apart.
                    float fPartX = BitConverter.ToSingle(recvMsg, 6);
                    float fPartY = BitConverter.ToSingle(recvMsg, 10);
                    float fPartZ = BitConverter.ToSingle(recvMsg, 14);
                    txtParmX.Text = fPartX.ToString();
                    txtParmY.Text = fPartY.ToString();
                    txtParmZ.Text = fPartZ.ToString();

                    //Parm2
                    float fPartX2 = BitConverter.ToSingle(recvMsg, 18);
                    float fPartY2 = BitConverter.ToSingle(recvMsg, 22);
                    float fPartZ2 = BitConverter.ToSingle(recvMsg, 26);
                    txtParmX2.Text = fPartX2.ToString();
                    txtParmY2.Text = fPartY2.ToString();
                    txtParmZ2.Text = fPartZ2.ToString();

                    //Parm3
                    float fPartX3 = BitConverter.ToSingle(recvMsg, 30);
                    float fPartY3 = BitConverter.ToSingle(recvMsg, 34);
                    float fPartZ3 = BitConverter.ToSingle(recvMsg, 38);
                    txtParmX3.Text = fPartX3.ToString();
                    txtParmY3.Text = fPartY3.ToString();
                    txtParmZ3.Text = fPartZ3.ToString();

                    // Parm4
                    float fPartX4 = BitConverter.ToSingle(recvMsg, 42);
                    float fPartY4 = BitConverter.ToSingle(recvMsg, 46);
                    float fPartZ4 = BitConverter.ToSingle(recvMsg, 50);
                    txtParmX4.Text = fPartX4.ToString();
                    txtParmY4.Text = fPartY4.ToString();
                    txtParmZ4.Text = fPartZ4.ToString();

                    //Parm5
                    sbyte index = (sbyte)recvMsg[55];
                    if (index < 1)
                        index = 1;

                    // An axis number above the item count, such as 25 with 24 items, leaves the
                    // current selection unchanged.
                    if (cmbCoordinate.Items.Count >= index)
                    {
                        cmbCoordinate.SelectedIndex = index - 1;
                    }

                    //Parm6
                    UInt16 nZeroTime = BitConverter.ToUInt16(recvMsg, 56);
                    // The zero time is shown as read, with no check against the 0..600 range the
                    // send paths enforce.
                    txtZeroTime.Text = nZeroTime.ToString();

                    //Parm7
                    float fBaseLen = BitConverter.ToSingle(recvMsg, 58);
                    txtBaseLength.Text = fBaseLen.ToString();

                    // The success message appears only when every field was read; an exception
                    // partway leaves earlier boxes already updated.
                    MessageBox.Show("【参数回读】已更新", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                catch (Exception err)
                {
                    MessageBox.Show("命令【参数回读】更新失败" + err.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            else
            {
                MessageBox.Show("回读的数据长度有误，请重新回读数据！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

        }




        //分包数据解析
        public void ReceiveDataEx(List<byte> dataList)
        {
            int index = 0;
            int index1 = 0;
            // Text replies look like "$HEAD body\r". For "$CFGODR OK\r\n" the space is at 7 and
            // '\r' at 10, so the head is "$CFGODR" and the body is Substring(8, 2), "OK".
            string strRevData = System.Text.Encoding.Default.GetString(dataList.ToArray());

            //包含第一个空位之前的所有所有字符串 
            index = strRevData.IndexOf(' ');
            //包含第一个回车之前的所有字串，并且从0开始直到查找的字符串 
            index1 = strRevData.IndexOf('\r');

            // A reply without a space or without a carriage return is dropped without stopping the
            // timer, so the timeout can still fire for it.
            if (index == -1 || index1 == -1)
                return;

            int i = index1 - index;
            // Requires at least one character between the space and '\r'. An empty body gives i =
            // 1, and a '\r' before the space gives a negative i; both are dropped.
            if (i < 2)
            {
                return;
            }

            string strHead = strRevData.Substring(0, index);
            string strBody = strRevData.Substring(index + 1, i - 1);

            //获取数据后停止计时器
            StopTimer();

            switch (strHead)
            {
                // SET
                //波特率
                case "$CFGBAUD":
                    // Every set command gets one of two fixed messages. IsOk matches the body
                    // exactly, so "ok" or "OK " counts as a failure.
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置波特率成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置波特率失败!");
                    }
                    break;

                //设置频率
                case "$CFGODR":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置数据输出频率成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置数据输出频率失败!");
                    }
                    break;

                //设置GNSS杆臂参数
                case "$CFGLEVER":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置GNSS杆臂参数成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置GNSS杆臂参数失败!");
                    }
                    break;

                //天线位置修正
                case "$CFGANA":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置天线位置修正成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置天线位置修正失败!");
                    }
                    break;

                //车辆运动中心修正
                case "$CFGCENTER":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置车辆运动中心修正成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置车辆运动中心修正失败!");
                    }
                    break;

                //惯导角度安装偏差
                case "$CFGANGLE":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置惯导角度安装偏差成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置惯导角度安装偏差失败!");
                    }
                    break;

                //设置坐标轴
                case "$CFGAXIS":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置用户坐标轴成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置用户坐标轴失败!");
                    }
                    break;

                //设置基线长度
                case "$CFGBASELINE":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置GPS天线基线长度成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置GPS天线基线长度失败!");
                    }
                    break;

                //读取版本
                case "$DEV":
                    // Only the first comma field of the body is shown as the device type.
                    string[] spl = strBody.Split(',');
                    string strVal1 = spl[0];
                    txtParmDev.Text = strVal1;
                    break;

                // 固化设置
                case "$SAVE":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置固化参数成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置固化参数失败!");
                    }
                    break;

                // 恢复出厂 
                case "$DEFAULT":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("恢复出厂设置成功!");
                    }
                    else
                    {
                        MessageBox.Show("恢复出厂设置失败!");
                    }
                    break;

                // 参数回读
                case "$CFGSETTING?":
                    {
                        // Field 0 of the readback is "$CFGSETTING? <type>", which is why ReadRecv
                        // receives the whole text and not the body.
                        string[] split = strRevData.Split(' ');
                        split = split[1].Split(',');
                        // The whole reply, head included, goes to ReadRecv, which takes the device
                        // type from after the space in the first comma field.
                        ReadRecv(strRevData);
                    }
                    break;

                // 读取版本
                case "$VERSION":
                    // The whole body, up to the carriage return, is shown as the version.
                    string strVal = strBody;
                    txtDevVar.Text = strVal;
                    break;

                // 陀螺校准数据
                case "$CFGCALIBGYRO":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入陀螺校准数据成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入陀螺校准数据失败!");
                    }
                    break;

                //加计校准数据
                case "$CFGCALIBACC":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入加计校准数据成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入加计校准数据失败!");
                    }
                    break;

                //本地 IP 地址
                case "$CFGIP":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入本地IP地址成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入本地IP地址失败!");
                    }
                    break;

                //本地子网掩码
                case "$CFGNETMASK":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入本地子网掩码成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入本地子网掩码失败!");
                    }
                    break;

                //本地端口
                case "$CFGLOCALPORT":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入本地端口成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入本地端口失败!");
                    }
                    break;

                // 本地mac 地址
                case "$CFGMAC":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入本地Mac地址成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入本地Mac地址失败!");
                    }
                    break;

                // 远程IP地址
                case "$CFGREMOTEIP":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入远程IP地址成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入远程IP地址失败!");
                    }
                    break;

                //远程端口
                case "$CFGREMOTEPORT":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入远程端口成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入远程端口失败!");
                    }
                    break;
                //写入设置参数已设置标志
                case "$WRITECFGPROG":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入设置参数已设置标志成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入设置参数已设置标志失败!");
                    }
                    break;

                // 时间补偿参数
                case "$CFGTIMECOMP":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入时间补偿参数成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入时间补偿参数失败!");
                    }
                    break;

                // 设置输出端口
                case "$CFGPORT":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置输出端口成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置输出端口失败!");
                    }
                    break;

                // 设置输出协议
                case "$CFGPROTOCOL":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置输出协议成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置输出协议失败!");
                    }
                    break;

                // 设置输出模式
                case "$CFGOUTMODE":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置输出模式成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置输出模式失败!");
                    }
                    break;

                // 设置输出数据类型
                case "$CFGOUTDATATYPE":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置输出数据类型成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置输出数据类型失败!");
                    }
                    break;

                // 设置输出使能
                case "$CFGOUTEN":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置输出使能成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置输出使能失败!");
                    }
                    break;

                // 设置输出工作模式
                case "$CFGWORKMODE":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置输出工作模式成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置输出工作模式失败!");
                    }
                    break;

                //设置网络类型
                case "$CFGNETTYPE":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("设置网络类型成功!");
                    }
                    else
                    {
                        MessageBox.Show("设置网络类型失败!");
                    }
                    break;

                //设置设备编号
                case "$SETDEVICEID":
                    if (IsOk(strBody))
                    {
                        MessageBox.Show("写入设备编号ID成功!");
                    }
                    else
                    {
                        MessageBox.Show("写入设备编号ID失败!");
                    }
                    break;
                //读取设备编号
                case "$READDEVICEID":
                    // The body is shown as the device id, so reading it back fills the same box
                    // btnDevIdSet sends from.
                    string strVal2 = strBody;
                    txtDeviceId.Text = strVal2;
                    break;
            }

        }



        #region ————————————CAN端口部分修改————————————
        //CAN端口修改

        public delegate bool CanSendMsgEventHandler(string msg);

        /// <summary>
        /// Subscribers deliver a text command over CAN. SendByteMsgEx calls it only when the CAN
        /// box is checked, and ignores the bool it returns.
        /// </summary>
        public event CanSendMsgEventHandler CanSendMsg;

        /// <summary>
        /// CAN响应IsOk（OK 或 ERROR）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsOk(string str)
        {
            // Only the exact body "OK" is success; every other body, ERROR included, counts as
            // failure.
            return str == "OK"; // CAN回复都是OK或ERROR
        }

        /// <summary>
        /// CAN设置坐标系
        /// </summary>
        /// <param name="index"></param>
        public bool SetCoordinate(byte index)
        {
            // Maps axis numbers 1..24 to positions 0..23, the reverse of the +1 used when sending.
            // Any other value leaves the selection as it was, and the result is true in every
            // case.
            switch (index)
            {
                case 1:
                    cmbCoordinate.SelectedIndex = 0;
                    break;
                case 2:
                    cmbCoordinate.SelectedIndex = 1;
                    break;
                case 3:
                    cmbCoordinate.SelectedIndex = 2;
                    break;
                case 4:
                    cmbCoordinate.SelectedIndex = 3;
                    break;
                case 5:
                    cmbCoordinate.SelectedIndex = 4;
                    break;
                case 6:
                    cmbCoordinate.SelectedIndex = 5;
                    break;
                case 7:
                    cmbCoordinate.SelectedIndex = 6;
                    break;
                case 8:
                    cmbCoordinate.SelectedIndex = 7;
                    break;
                case 9:
                    cmbCoordinate.SelectedIndex = 8;
                    break;
                case 10:
                    cmbCoordinate.SelectedIndex = 9;
                    break;
                case 11:
                    cmbCoordinate.SelectedIndex = 10;
                    break;
                case 12:
                    cmbCoordinate.SelectedIndex = 11;
                    break;
                case 13:
                    cmbCoordinate.SelectedIndex = 12;
                    break;
                case 14:
                    cmbCoordinate.SelectedIndex = 13;
                    break;
                case 15:
                    cmbCoordinate.SelectedIndex = 14;
                    break;
                case 16:
                    cmbCoordinate.SelectedIndex = 15;
                    break;
                case 17:
                    cmbCoordinate.SelectedIndex = 16;
                    break;
                case 18:
                    cmbCoordinate.SelectedIndex = 17;
                    break;
                case 19:
                    cmbCoordinate.SelectedIndex = 18;
                    break;
                case 20:
                    cmbCoordinate.SelectedIndex = 19;
                    break;
                case 21:
                    cmbCoordinate.SelectedIndex = 20;
                    break;
                case 22:
                    cmbCoordinate.SelectedIndex = 21;
                    break;
                case 23:
                    cmbCoordinate.SelectedIndex = 22;
                    break;
                case 24:
                    cmbCoordinate.SelectedIndex = 23;
                    break;
            }
            return true;
        }

        /// <summary>
        /// CAN设置频率
        /// </summary>
        /// <param name="freq"></param>
        public bool SetFreq(UInt16 freq)
        {
            // Reverse of GetRateByIndex: 125 selects position 6. A rate not in RateList, such as
            // 75, leaves the selection unchanged, and the method returns true either way.
            switch (freq)
            {
                case 1:
                    cmbRate.SelectedIndex = 0;
                    break;
                case 10:
                    cmbRate.SelectedIndex = 1;
                    break;
                case 20:
                    cmbRate.SelectedIndex = 2;
                    break;
                case 25:
                    cmbRate.SelectedIndex = 3;
                    break;
                case 50:
                    cmbRate.SelectedIndex = 4;
                    break;
                case 100:
                    cmbRate.SelectedIndex = 5;
                    break;
                case 125:
                    cmbRate.SelectedIndex = 6;
                    break;
                case 200:
                    cmbRate.SelectedIndex = 7;
                    break;
                case 250:
                    cmbRate.SelectedIndex = 8;
                    break;
                case 500:
                    cmbRate.SelectedIndex = 9;
                    break;
            }
            return true;
        }

        /// <summary>
        /// CAN设置工作模式
        /// </summary>
        /// <param name="index"></param>
        public bool SetWorkMode(byte index)
        {
            // Work modes 0..5 map to the same positions. Other values leave the combo box alone.
            switch (index)
            {
                case 0:
                    cmbOutWorkMode.SelectedIndex = 0;
                    break;
                case 1:
                    cmbOutWorkMode.SelectedIndex = 1;
                    break;
                case 2:
                    cmbOutWorkMode.SelectedIndex = 2;
                    break;
                case 3:
                    cmbOutWorkMode.SelectedIndex = 3;
                    break;
                case 4:
                    cmbOutWorkMode.SelectedIndex = 4;
                    break;
                case 5:
                    cmbOutWorkMode.SelectedIndex = 5;
                    break;
            }
            return true;
        }

        /// <summary>
        /// CAN设置输出允许
        /// </summary>
        /// <param name="index"></param>
        public bool SetOutEn(byte index)
        {
            // Only 0 and 1 are known; any other value keeps the current selection.
            switch (index)
            {
                case 0:
                    cmbOutEn.SelectedIndex = 0;
                    break;
                case 1:
                    cmbOutEn.SelectedIndex = 1;
                    break;
            }
            return true;
        }

        /// <summary>
        /// CAN设置输出模式
        /// </summary>
        /// <param name="index"></param>
        public bool SetOutMode(byte index)
        {
            switch (index)
            {
                case 0:
                    cmbOutMode.SelectedIndex = 0;
                    break;
                case 1:
                    cmbOutMode.SelectedIndex = 1;
                    break;
            }
            return true;
        }

        /// <summary>
        /// CAN设置输出协议
        /// </summary>
        /// <param name="index"></param>
        public bool SetProtocolType(byte index)
        {
            // Protocols 1 and 2 select positions 0 and 1, undoing the +1 that btnProtocol adds.
            // Other values, 0 among them, change nothing.
            switch (index)
            {
                case 1:
                    cmbOutProtocol.SelectedIndex = 0;
                    break;
                case 2:
                    cmbOutProtocol.SelectedIndex = 1;
                    break;
            }
            return true;
        }

        /// <summary>
        /// CAN设置输出数据类型
        /// </summary>
        /// <param name="index"></param>
        public bool SetOutDataType(byte index)
        {
            // Data types 0..8 map to the same positions, matching the 0-based index btnOutDataType
            // sends.
            switch (index)
            {
                case 0:
                    cmbOutDataType.SelectedIndex = 0;
                    break;
                case 1:
                    cmbOutDataType.SelectedIndex = 1;
                    break;
                case 2:
                    cmbOutDataType.SelectedIndex = 2;
                    break;
                case 3:
                    cmbOutDataType.SelectedIndex = 3;
                    break;
                case 4:
                    cmbOutDataType.SelectedIndex = 4;
                    break;
                case 5:
                    cmbOutDataType.SelectedIndex = 5;
                    break;
                case 6:
                    cmbOutDataType.SelectedIndex = 6;
                    break;
                case 7:
                    cmbOutDataType.SelectedIndex = 7;
                    break;
                case 8:
                    cmbOutDataType.SelectedIndex = 8;
                    break;
            }
            return true;
        }

        /// <summary>
        /// CAN设置输出端口
        /// </summary>
        /// <param name="index"></param>
        public bool SetOutPort(byte index)
        {
            // Undoes the +1 of btnOutPort. A port byte of 0 gives -1, which clears the selection.
            cmbOutPort.SelectedIndex = index - 1;
            return true;
        }

        public bool ReadRecv(string strRecv)
        {
            // Split on commas only, so the count includes the head field. A readback with any
            // other number than 59 fields is ignored without a message, and the method still
            // returns true.
            string[] spl = strRecv.Split(',');
            int Count = spl.Length;
            if (Count == 59)
            {
                try
                {
                    // Field 0 is "$CFGSETTING? <type>"; the device type is the part after the
                    // space.
                    string[] split = spl[0].Split(' ');
                    str_facilityType = split[1];
                    str_ARM_FW_Ver = spl[1];
                    str_ARM_Chip_Type = spl[2];
                    // The version box shows type, firmware version and chip type on three lines.
                    txtDevVar.Text = str_facilityType + "\r\n" + str_ARM_FW_Ver + "\r\n" + str_ARM_Chip_Type;
                    txtParmDev.Text = str_facilityType;


                    // Convert.ToUInt16 and Convert.ToSingle parse with the current culture. Any
                    // failing field jumps to the catch, with the fields before it already applied.
                    n_freq = Convert.ToUInt16(spl[3]);
                    SetFreq(n_freq);

                    // parm1
                    f_gnssArmLength0 = Convert.ToSingle(spl[4]);
                    // The boxes get the field text as received, while the float fields keep the
                    // parsed value.
                    txtParmX.Text = spl[4];
                    f_gnssArmLength1 = Convert.ToSingle(spl[5]);
                    txtParmY.Text = spl[5];
                    f_gnssArmLength2 = Convert.ToSingle(spl[6]);
                    txtParmZ.Text = spl[6];

                    // parm2
                    f_gnssAtt_from_vehicle0 = Convert.ToSingle(spl[7]);
                    txtParmX2.Text = spl[7];
                    f_gnssAtt_from_vehicle1 = Convert.ToSingle(spl[8]);
                    txtParmY2.Text = spl[8];
                    f_gnssAtt_from_vehicle2 = Convert.ToSingle(spl[9]);
                    txtParmZ2.Text = spl[9];

                    // parm3
                    f_OBArmLength0 = Convert.ToSingle(spl[10]);
                    // The OB lever arm fills the fifth X/Y/Z group, the one btnCenter sends from.
                    txtParmX5.Text = spl[10];
                    f_OBArmLength1 = Convert.ToSingle(spl[11]);
                    txtParmY5.Text = spl[11];
                    f_OBArmLength2 = Convert.ToSingle(spl[12]);
                    txtParmZ5.Text = spl[12];

                    // parm4
                    f_OBAtt_from_vehicle0 = Convert.ToSingle(spl[13]);
                    // These three boxes show the parsed float turned back into text, so "1.50"
                    // displays as "1.5".
                    txtParmX4.Text = f_OBAtt_from_vehicle0.ToString();
                    f_OBAtt_from_vehicle1 = Convert.ToSingle(spl[14]);
                    txtParmY4.Text = f_OBAtt_from_vehicle1.ToString();
                    f_OBAtt_from_vehicle2 = Convert.ToSingle(spl[15]);
                    txtParmZ4.Text = f_OBAtt_from_vehicle2.ToString();

                    //parm5
                    b_flag = Convert.ToByte(spl[16]);
                    f_wb_set0 = Convert.ToSingle(spl[17]);
                    f_wb_set1 = Convert.ToSingle(spl[18]);
                    f_wb_set2 = Convert.ToSingle(spl[19]);

                    // parm7
                    f_gnssBaseline = Convert.ToSingle(spl[20]);
                    // The baseline fills txtParmBaseLen, the box the text path sends, not
                    // txtBaseLength used by the binary paths.
                    txtParmBaseLen.Text = spl[20];
                    b_imuAxis = Convert.ToByte(spl[21]);   // STM32的变量，写数据的时候用这个变量
                    // Axis numbers outside 1..24 leave the axis selection unchanged.
                    SetCoordinate(b_imuAxis);        //坐标转换
                    //parm6
                    n_timeCompensation = Convert.ToInt16(spl[22]);
                    txtParmTimeComp.Text = spl[22];
                    b_workMode = Convert.ToByte(spl[23]);
                    SetWorkMode(b_workMode); //工作模式
                    b_out_en = Convert.ToByte(spl[24]);
                    SetOutEn(b_out_en);// 输出允许

                    b_outMode = Convert.ToByte(spl[25]);
                    SetOutMode(b_outMode); // 输出模式
                    // Protocol readback selects only the first two positions, as SetProtocolType
                    // handles just 1 and 2.
                    b_protocolType = Convert.ToByte(spl[26]);
                    SetProtocolType(b_protocolType);// 输出协议

                    b_outDataType = Convert.ToByte(spl[27]);
                    SetOutDataType(b_outDataType); //数据类型

                    b_outPort = Convert.ToByte(spl[28]);
                    SetOutPort(b_outPort);//输出端口

                    // Fields 29 to 38 are stored in the fields below and not shown.
                    b_imuType = Convert.ToByte(spl[29]);
                    b_canType = Convert.ToByte(spl[30]);
                    b_gnssType = Convert.ToByte(spl[31]);
                    b_fusionType = Convert.ToByte(spl[32]);

                    b_navDebug = Convert.ToByte(spl[33]);
                    n_ClientID = Convert.ToUInt32(spl[34]);
                    str_name = spl[35];
                    str_Brand = spl[36];
                    str_Model = spl[37];

                    b_type = Convert.ToByte(spl[38]);

                    b_ip0 = Convert.ToByte(spl[39]);
                    b_ip1 = Convert.ToByte(spl[40]);
                    b_ip2 = Convert.ToByte(spl[41]);
                    b_ip3 = Convert.ToByte(spl[42]);
                    // The four IP bytes are rejoined with dots from the raw field text, undoing
                    // the comma form btnIp sends.
                    txtParmLocalIp.Text = spl[39] + "." + spl[40] + "." + spl[41] + "." + spl[42];

                    b_netmask0 = Convert.ToByte(spl[43]);
                    b_netmask1 = Convert.ToByte(spl[44]);
                    b_netmask2 = Convert.ToByte(spl[45]);
                    b_netmask3 = Convert.ToByte(spl[46]);
                    txtParmMask.Text = spl[43] + "." + spl[44] + "." + spl[45] + "." + spl[46];

                    n_localPort = Convert.ToUInt32(spl[47]);
                    txtParmLocalPort.Text = spl[47];

                    b_mac_addr0 = Convert.ToByte(spl[48]);
                    b_mac_addr1 = Convert.ToByte(spl[49]);
                    b_mac_addr2 = Convert.ToByte(spl[50]);
                    b_mac_addr3 = Convert.ToByte(spl[51]);
                    b_mac_addr4 = Convert.ToByte(spl[52]);
                    b_mac_addr5 = Convert.ToByte(spl[53]);
                    // The MAC is shown as six fields joined by dots, the form btnMac turns back
                    // into commas.
                    txtParmMac.Text = spl[48] + "." + spl[49] + "." + spl[50] + "." + spl[51] + "." + spl[52] + "." + spl[53];

                    b_remoteIP0 = Convert.ToByte(spl[54]);
                    b_remoteIP1 = Convert.ToByte(spl[55]);
                    b_remoteIP2 = Convert.ToByte(spl[56]);
                    b_remoteIP3 = Convert.ToByte(spl[57]);
                    txtParmRemoteIp.Text = spl[54] + "." + spl[55] + "." + spl[56] + "." + spl[57];

                    n_remotePort = Convert.ToUInt32(spl[58]);
                    // Displayed from the parsed number, so a field like "08080" shows as "8080".
                    txtParmRemotePort.Text = n_remotePort.ToString();
                }
                catch (Exception)
                {
                    MessageBox.Show("解析参数回读信息出错!");
                }
            }
            return true;
        }

        #endregion

        #endregion


        #region 响应超时定时器
        /// <summary>
        /// Response timeout timer shared by every send path and stopped by both reply parsers.
        /// </summary>
        System.Windows.Threading.DispatcherTimer myTimer;

        private void InitTimer()
        {
            // Creates the timer only once, so calling this again neither adds a second Tick
            // handler nor changes the interval.
            if (myTimer == null)
            {
                myTimer = new System.Windows.Threading.DispatcherTimer();
                myTimer.Tick += new EventHandler(DataTimer_Tick);
                // A reply must arrive within 5 seconds of the first unanswered send.
                myTimer.Interval = TimeSpan.FromSeconds(5);
            }
        }
        private void DataTimer_Tick(object sender, EventArgs e)
        {
            // With nSendCount at its starting value of 1, the first tick resets it, stops the
            // timer and reports a timeout. The resend below runs only if nSendCount was set below
            // 1.
            if (nSendCount >= 1)
            {
                nSendCount = 1;
                StopTimer();
                MessageBox.Show("设备响应超时！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Resends the last text command over serial, even when the original went over CAN.
            com.SendMsg(strSendCmd);
            nSendCount++;
        }
        public void StartTimer()
        {
            // Does nothing when the timer is already running, so back-to-back sends share the
            // first send's 5-second window instead of restarting it.
            if (myTimer != null && (!myTimer.IsEnabled))
            {
                //开启定时器
                myTimer.Start();
            }
        }
        public void StopTimer()
        {
            // The count is reset only when a running timer is stopped; stopping an idle timer
            // leaves nSendCount as it is.
            if (myTimer != null && myTimer.IsEnabled)
            {
                //停止定时器
                myTimer.Stop();
                nSendCount = 1;
            }
        }
        #endregion

        #region 校准相关
        /// <summary>
        /// 设置校准数据
        /// </summary>
        /// <param name="strVal"></param>
        public void SetCalibrateVal(string strVal)
        {
            // The string argument is not used; it always sends the calibrate frame, whose payload
            // is the constant byte 1.
            SendByteMsg("btnSetCalibrate");
        }

        #endregion

        #region 私有函数

        private string GetCmdStr(List<byte> mydata)
        {
            try
            {
                if (mydata != null && mydata.Count > 0)
                {
                    // Two bytes become four uppercase hex digits, e.g. 0xAA, 0x1A gives "AA1A",
                    // the inertial-to-rear-axle vector.
                    string strCmd = mydata[0].ToString("X2") + mydata[1].ToString("X2");
                    string strMsgHead = "";
                    switch (strCmd)
                    {
                        case "AA10":
                            strMsgHead = "是否停止输出";
                            break;
                        case "AA11":
                            strMsgHead = "串口输出";
                            break;
                        case "AA13":
                            strMsgHead = "波特率";
                            break;
                        case "AA14":
                            strMsgHead = "频率";
                            break;
                        case "AA26":
                            strMsgHead = "工作模式";
                            break;
                        case "AA18":
                            strMsgHead = "GNSS杆臂";
                            break;
                        case "AA19":
                            strMsgHead = "天线安装角度";
                            break;
                        case "AA1A":
                            strMsgHead = "惯导-后轮轴中心位置矢量";
                            break;
                        case "AA1B":
                            strMsgHead = "惯导角度安装偏差";
                            break;
                        case "AA21":
                            strMsgHead = "航向角补偿";
                            break;
                        case "AA1E":
                            strMsgHead = "用户坐标轴";
                            break;
                        case "AA25":
                            strMsgHead = "测零偏时间";
                            break;
                        case "AA20":
                            strMsgHead = "基线长度"; // 只作为本机回复信息，不做设置
                            break;

                        case "AAC1":
                            strMsgHead = "Debug模式";
                            break;
                        case "AAC2":
                            strMsgHead = "MEMS/FOG模式";
                            break;
                        case "AAC3":
                            strMsgHead = "GPS模式";
                            break;
                        case "AAC4":
                            strMsgHead = "数据输出类型";
                            break;
                        case "AAF1":
                            strMsgHead = "固化参数";
                            break;
                        case "AAF2":
                            strMsgHead = "恢复出厂设置";
                            break;
                        case "AAF3":
                            strMsgHead = "全部应用";
                            break;
                        case "AAF4":
                            strMsgHead = "参数回读";
                            break;
                        // Unknown codes are shown as their hex digits, so 0xAA 0x99 appears as
                        // "[AA99]".
                        default:
                            strMsgHead = strCmd;
                            break;
                    }

                    // Every branch sets a non-empty name, so the result is always bracketed once
                    // the two bytes were read.
                    if (!string.IsNullOrEmpty(strMsgHead))
                    {
                        strMsgHead = "[" + strMsgHead + "]";
                    }

                    return strMsgHead;
                }
            }
            catch (Exception)
            {

            }
            return "";
        }


        /// <summary>
        /// 获取串口输出参数
        /// </summary>
        /// <returns></returns>
        private byte[] GetOutParmByte()
        {
            List<byte> byteRet = new List<byte>();

            // Each output group is protocol (SelectedIndex + 1), baud index (0-based) and a 2-byte
            // rate, so three groups give 12 bytes. An unselected baud combo makes
            // Convert.ToByte(-1) throw.
            int nProt1 = cmbProtocol1.SelectedIndex + 1;
            int nProt2 = cmbProtocol2.SelectedIndex + 1;
            int nProt3 = cmbProtocol3.SelectedIndex + 1;

            int nBaudRate1 = cmbBaudRate1.SelectedIndex;
            int nBaudRate2 = cmbBaudRate2.SelectedIndex;
            int nBaudRate3 = cmbBaudRate3.SelectedIndex;

            int nRate1 = cmbRate1.SelectedIndex;
            int nRate2 = cmbRate2.SelectedIndex;
            int nRate3 = cmbRate3.SelectedIndex;

            byte btProtocol1 = Convert.ToByte(nProt1);
            byte btBaudRate1 = Convert.ToByte(nBaudRate1);
            byte[] btRate1 = GetRateByIndex(nRate1);

            byte btProtocol2 = Convert.ToByte(nProt2);
            byte btBaudRate2 = Convert.ToByte(nBaudRate2);
            byte[] btRate2 = GetRateByIndex(nRate2);

            byte btProtocol3 = Convert.ToByte(nProt3);
            byte btBaudRate3 = Convert.ToByte(nBaudRate3);
            byte[] btRate3 = GetRateByIndex(nRate3);

            // 解析协议
            byteRet.Add(btProtocol1);
            byteRet.Add(btBaudRate1);
            byteRet.AddRange(btRate1);

            // 保留协议
            byteRet.Add(btProtocol2);
            byteRet.Add(btBaudRate2);
            byteRet.AddRange(btRate2);

            // 校准协议
            byteRet.Add(btProtocol3);
            byteRet.Add(btBaudRate3);
            byteRet.AddRange(btRate3);

            return byteRet.ToArray();
        }

        /// <summary>
        /// 获取工作模式参数
        /// </summary>
        /// <returns></returns>
        private byte[] GetWorkmodeByte()
        {
            List<byte> byteRet = new List<byte>();

            // Both values are 1-based: first work mode and first nav data mode give the two bytes
            // 1, 1.
            int nWorkMode = cmbWorkMode.SelectedIndex + 1;
            int nNavDataMode = cmbNavDataMode.SelectedIndex + 1;


            byte btWordMode = Convert.ToByte(nWorkMode);
            byte btNavDataMode = Convert.ToByte(nNavDataMode);

            byteRet.Add(btWordMode);
            byteRet.Add(btNavDataMode);

            return byteRet.ToArray();
        }

        private byte[] GetRateByte()
        {
            List<byte> byteRet = new List<byte>();

            // Two bytes of the rate at the current position; no selection (-1) falls back to 1 Hz
            // in GetRateByIndex.
            int nRate = cmbRate.SelectedIndex;
            byte[] btRate = GetRateByIndex(nRate);
            byteRet.AddRange(btRate);

            return byteRet.ToArray();
        }

        private byte[] GetGnssParmByte(int idx = 0)
        {
            List<byte> byteRet = new List<byte>();
            //默认
            string strVal = string.Empty;
            string strVal1 = string.Empty;
            string strVal2 = string.Empty;

            // Index 0 and 1 both read the first group; 2, 3 and 4 read the second to fourth. Any
            // other index leaves the three strings empty.
            if (idx == 0 || idx == 1)
            {
                strVal = txtParmX.Text.Trim();
                strVal1 = txtParmY.Text.Trim();
                strVal2 = txtParmZ.Text.Trim();
            }
            else if (idx == 2)
            {
                strVal = txtParmX2.Text.Trim();
                strVal1 = txtParmY2.Text.Trim();
                strVal2 = txtParmZ2.Text.Trim();
            }
            else if (idx == 3)
            {
                strVal = txtParmX3.Text.Trim();
                strVal1 = txtParmY3.Text.Trim();
                strVal2 = txtParmZ3.Text.Trim();
            }
            else if (idx == 4)
            {
                strVal = txtParmX4.Text.Trim();
                strVal1 = txtParmY4.Text.Trim();
                strVal2 = txtParmZ4.Text.Trim();
            }

            // Each value becomes a 4-byte float in machine byte order, so one group is 12 bytes:
            // X, then Y, then Z.
            float nX = Safe.ToFloat(strVal);
            float nY = Safe.ToFloat(strVal1);
            float nZ = Safe.ToFloat(strVal2);


            byte[] btX = BitConverter.GetBytes(nX);
            byte[] btY = BitConverter.GetBytes(nY);
            byte[] btZ = BitConverter.GetBytes(nZ);

            byteRet.AddRange(btX);
            byteRet.AddRange(btY);
            byteRet.AddRange(btZ);

            return byteRet.ToArray();
        }

        private byte[] GetHeadParmByte()
        {
            List<byte> byteRet = new List<byte>();

            // Heading compensation as one 4-byte float.
            byte[] btVal = BitConverter.GetBytes(Safe.ToFloat(txtHeadParm.Text.Trim()));
            byteRet.AddRange(btVal);
            return byteRet.ToArray();
        }

        private byte[] GetCoordinateByte()
        {
            List<byte> byteRet = new List<byte>();

            // 1-based axis byte: position 0 is sent as 1. With no selection, -1 + 1 gives 0.
            byte btVal = Convert.ToByte(cmbCoordinate.SelectedIndex + 1);
            byteRet.Add(btVal);
            return byteRet.ToArray();
        }

        private byte[] GetCalibrateByte()
        {
            List<byte> byteRet = new List<byte>();

            // Fixed value 1 for the calibrate command; no control is read.
            byte btVal = Convert.ToByte(1);
            byteRet.Add(btVal);
            return byteRet.ToArray();
        }

        private byte[] GetZeroTimeByte()
        {
            List<byte> byteRet = new List<byte>();

            // Zero time as a 2-byte short. Values over 32767 would overflow Convert.ToInt16; the
            // callers check 0..600 first.
            byte[] btVal = BitConverter.GetBytes(Convert.ToInt16(Safe.ToInt(txtZeroTime.Text.Trim())));
            byteRet.AddRange(btVal);
            return byteRet.ToArray();
        }

        private byte[] GetBaseLengthByte()
        {
            List<byte> byteRet = new List<byte>();

            // Base length from txtBaseLength as a 4-byte float.
            byte[] btVal = BitConverter.GetBytes(Safe.ToFloat(txtBaseLength.Text.Trim()));
            byteRet.AddRange(btVal);
            return byteRet.ToArray();
        }

        /// <summary>
        /// 根据输出频率
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private byte[] GetRateByIndex(int index)
        {
            // 1 is the fallback for any position outside 0..9, -1 included. Position 9 gives 500,
            // sent as 0xF4, 0x01 on a little-endian machine.
            ushort nRate = 1;
            switch (index)
            {
                case 0:
                    nRate = 1;
                    break;
                case 1:
                    nRate = 10;
                    break;
                case 2:
                    nRate = 20;
                    break;
                case 3:
                    nRate = 25;
                    break;
                case 4:
                    nRate = 50;
                    break;
                case 5:
                    nRate = 100;
                    break;
                case 6:
                    nRate = 125;
                    break;
                case 7:
                    nRate = 200;
                    break;
                case 8:
                    nRate = 250;
                    break;
                case 9:
                    nRate = 500;
                    break;
            }
            return BitConverter.GetBytes(nRate);
        }

        #endregion



        #region 下传更新参数  (！！！！在进步这个  可以删折隆)

        // 杆臂参数
        float f_gnssArmLength0, f_gnssArmLength1, f_gnssArmLength2;

        // 天线安装角度
        float f_gnssAtt_from_vehicle0, f_gnssAtt_from_vehicle1, f_gnssAtt_from_vehicle2;

        // OB杆臂参数
        float f_OBArmLength0, f_OBArmLength1, f_OBArmLength2;

        // OB天线安装角度
        float f_OBAtt_from_vehicle0, f_OBAtt_from_vehicle1, f_OBAtt_from_vehicle2;

        // 1-静态测零偏标志
        byte b_flag;

        //静态平均的数据
        float f_wb_set0, f_wb_set1, f_wb_set2;

        // 基线长度
        float f_gnssBaseline;

        //加速度计坐标系转换，from standard IMU axis to vehicle coordinate axis, 0:1 
        byte b_imuAxis;


        //时间补偿
        short n_timeCompensation;

        // 以下新增

        //工作模式
        byte b_workMode;

        //输出使能
        byte b_out_en;

        //串口输出模式
        byte b_outMode;

        //输出协议
        byte b_protocolType;

        //数据输出类型
        byte b_outDataType;

        //Port输出端口
        byte b_outPort;

        //传感器类型
        byte b_imuType;

        //CAN类型
        byte b_canType;

        //GPS类型
        byte b_gnssType;

        //组合类型
        byte b_fusionType;

        //导航数据通道
        byte b_navDebug;

        //用户ID
        UInt32 n_ClientID;

        //用户姓名
        String str_name;

        //用户所属品牌
        String str_Brand;

        //用户型号
        String str_Model;

        /// <summary>
        /// Network type byte from readback field 38.
        /// </summary>
        byte b_type; /* network type  0 服务器(客户端请求连接) 1 客户端(采用服务器分配端口连接)  2 端口直接监听模式*/
        byte b_ip0, b_ip1, b_ip2, b_ip3;
        byte b_netmask0, b_netmask1, b_netmask2, b_netmask3;
        /// <summary>
        /// Readback field 47, also shown in txtParmLocalPort.
        /// </summary>
        UInt32 n_localPort;  /* not use */
        byte b_mac_addr0, b_mac_addr1, b_mac_addr2, b_mac_addr3, b_mac_addr4, b_mac_addr5;
        byte b_remoteIP0, b_remoteIP1, b_remoteIP2, b_remoteIP3;
        UInt32 n_remotePort;


        /// <summary>
        /// Filled by ReadRecv from the text after the space in field 0, with fields 1 and 2 below.
        /// The three together make up the version box text.
        /// </summary>
        String str_facilityType;   //设备类别
        String str_ARM_FW_Ver;   //软件版本
        /// <summary>
        /// Readback field 2, shown as the third line of the version box.
        /// </summary>
        String str_ARM_Chip_Type;  //线性加速度（m/s2)


        //导航数据输出频率
        ushort n_freq;

        #endregion

        /// <summary>
        /// 修改显示项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void showGroup06_Checked(object sender, RoutedEventArgs e)
        {
            // Tests IsChecked == true, so an unchecked or indeterminate box collapses the group.
            // The same handler can serve both Checked and Unchecked.
            groupCenterPos.Visibility = showGroup06.IsChecked == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        private void showGroup07_Checked(object sender, RoutedEventArgs e)
        {
            // Same rule for the zero-time group: only a checked box shows it.
            groupZeroTime.Visibility = showGroup07.IsChecked == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnOta_Click(object sender, RoutedEventArgs e)
        {
            // A new dialog each time; ShowDialog blocks this page's handlers until it is closed.
            Pages.PageOta frm = new Pages.PageOta();
            frm.ShowDialog();
        }

    }
}
