/*
 * Lets the user pick serial settings, open or close the ComServer port, send text, hex or framed
 * binary commands, and watch a log with counters. Settings are kept as a nine-line text config
 * under the key "ConfigSerialConnect". Init restores them at construction, and SaveConfig rewrites
 * them on each user change, with IsSysLoad muting the change handlers while code sets selections
 * itself. Log text from ComServer's AddLogEvent reaches AddLog, which only queues it. A one-second
 * DispatcherTimer then moves the queue into LV_log and refreshes the ComHandle counters on the UI
 * thread. Binary commands are built as head, id, length, payload and a CRC32 trailer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

using System.Linq.Expressions;
using Base.SerialCom;
using Base.BLL;
using Base.Helper;

using static Base.SerialCom.ComServer;
using System.Threading;

using System.Windows.Threading;
using System.IO;

namespace QuaneRo
{
    /// <summary>
    /// PageSerialPortConnect.xaml 的交互逻辑
    /// </summary>
    public partial class PageSerialPortConnect : Page, IParentWin
    {
        // 父页面对象
        private MainWindow _parentWin = null;
        public MainWindow ParentWindow { get => _parentWin; set => _parentWin = value; }

        /// <summary>
        /// Port and data handler used by every button on this page; their state outlives a single
        /// click, so the open port and ASCII setting persist between handlers.
        /// </summary>
        readonly ComServer coms = ComServer.GetInstence();
        readonly ComHandle hdl = ComHandle.GetInstence();
        private static object lock_obj = new object();
        // 加载完成标志
        private bool IsSysLoad = false;

        // 串口配置
        private string SerialConnectConfig = string.Empty;
        /// <summary>
        /// Created once by InitTimer; its Tick handler is the only place the log list and counters
        /// are updated.
        /// </summary>
        private DispatcherTimer myTimer;

        // 串口号
        private List<string> comlist = new List<string>()
        {
            "COM1",
            "COM2",
            "COM3",
            "COM4",
            "COM5",
            "COM6"
        };
        // 波特率
        private List<string> baudratelist = new List<string>()
        {
            "9600",
            "19200",
            "28800",
            "38400",
            "43000",
            "56000",
            "57600",
            "115200",
            "128000",
            "153600",
            "230400",
            "384000",
            "460800",
            "614400",
            "750000",
            "921600",
            "1500000",
            "2000000"
        };

        // 数据位
        private List<string> databitlist = new List<string>()
        {
            "7",
            "8"
        };
        // 停止位
        private List<string> stopbitlist = new List<string>()
        {
            "1",
            "2"
        };
        // 奇偶校验
        private List<string> paritylist = new List<string>()
        {
            "None",
            "Odd",
            "Even"
        };
        // 流量控制
        private List<string> ctrllist = new List<string>()
        {
            "None"
        };

        /// <summary>
        /// Last loaded or saved config split into lines: 0 port, 1 baud, 2 data bits, 3 stop bits,
        /// 4 parity, 5 flow control, 6 save flag, 7 date sign, 8 sign number. Its ten starting
        /// nulls make GetPortList skip port restoring until a config exists.
        /// </summary>
        string[] config = new string[10];
        // 添加线程安全的消息队列
        private System.Collections.Concurrent.ConcurrentQueue<string> concurrentQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// Fixes the page, border and viewer at 600 high, restores the settings, then starts the
        /// timer that shows queued log lines.
        /// </summary>
        public PageSerialPortConnect()
        {
            InitializeComponent();
            page.Height = 600;
            border.Height = 600;
            viewer.Height = 600;
            Init();
            InitTimer();
        }

        /// <summary>
        /// The null check keeps a repeated call from creating a second timer and a second Tick
        /// handler.
        /// </summary>
        private void InitTimer()
        {
            if (myTimer == null)
            {
                myTimer = new DispatcherTimer();
                myTimer.Tick += new EventHandler(ReadQueueMsgTask);
                myTimer.Interval = TimeSpan.FromSeconds(1);
                myTimer.Start();
            }
        }

        /// <summary>
        /// Fills the combo boxes with the fixed lists, then restores a saved config or applies
        /// defaults; any exception is shown in a message box and IsSysLoad is always cleared in
        /// finally.
        /// </summary>
        private void Init()
        {
            try
            {
                // Stays true unless the config has at least seven lines; only then are the
                // defaults below skipped.
                bool isinit = true;
                // Mutes ValChanged and CkChanged so setting selections here does not save a
                // half-restored config.
                IsSysLoad = true;
                cmbPortName.ItemsSource = comlist;

                cmbBaudRate.ItemsSource = baudratelist;
                cmbDataBit.ItemsSource = databitlist;
                cmbStopBit.ItemsSource = stopbitlist;
                cmbParityBit.ItemsSource = paritylist;
                cmbCtrl.ItemsSource = ctrllist;

                // 获取配置文件信息
                SerialConnectConfig = new Base.Helper.FileHelper().ReadConfig("ConfigSerialConnect");
                if (!string.IsNullOrEmpty(SerialConnectConfig))
                {
                    // Removing \r before splitting on \n accepts both CRLF and LF files;
                    // SaveConfig writes CRLF.
                    config = SerialConnectConfig.Replace("\r", "").Split('\n');
                    if (config != null && config.Length >= 7)
                    {
                        isinit = false;
                        // 恢复上次的配置
                        if (!string.IsNullOrWhiteSpace(config[1]))
                        {
                            // SelectedValue only selects an entry equal to the saved string, such
                            // as "460800"; a value not in the list leaves the box unselected.
                            cmbBaudRate.SelectedValue = config[1];
                        }
                        if (!string.IsNullOrWhiteSpace(config[2]))
                        {
                            cmbDataBit.SelectedValue = config[2];
                        }
                        if (!string.IsNullOrWhiteSpace(config[3]))
                        {
                            cmbStopBit.SelectedValue = config[3];
                        }
                        if (!string.IsNullOrWhiteSpace(config[4]))
                        {
                            cmbParityBit.SelectedValue = config[4];
                        }
                        if (!string.IsNullOrWhiteSpace(config[5]))
                        {
                            cmbCtrl.SelectedValue = config[5];
                        }
                        if (!string.IsNullOrWhiteSpace(config[6]))
                        {
                            ckSaveData.IsChecked = config[6] == "1";
                        }
                        // Recording follows the box's current state even when the save flag entry
                        // was blank.
                        hdl.IsRecord = ckSaveData.IsChecked == true;

                        // The sign-number entries are used only when both date and number are
                        // present, which needs at least nine lines.
                        if (config.Length >= 9 && !string.IsNullOrWhiteSpace(config[7]) && !string.IsNullOrWhiteSpace(config[8]))
                        {
                            // A saved date different from DateSign starts new numbering via
                            // NewSignNum.
                            if (GroupNavData.DateSign.ToString("yyyy-MM-dd") != config[7])
                            {
                                GroupNavData.NewSignNum();
                            }
                            else if (GroupNavData.DateSign.ToString("yyyy-MM-dd") == config[7] &&
                                GroupNavData.NumSign <= Safe.ToInt(config[8]))
                            {
                                // Same date: NumSign moves past the saved number, e.g. saved 3 and
                                // NumSign 1 gives 4, so the file name built in BtnView_Click
                                // differs from the last run; a NumSign already above the saved one
                                // is kept.
                                GroupNavData.NumSign = Safe.ToInt(config[8]) + 1;
                            }
                            // The checkbox caption carries the current sign number in brackets.
                            ckSaveData.Content = "保存数据[" + GroupNavData.NumSign.ToString() + "]";
                        }
                    }

                    // Loads the real port names and reselects the saved port, then SaveConfig
                    // stores the possibly bumped NumSign and the date.
                    GetPortList();
                    SaveConfig();
                }
                // Defaults: first port, 460800 baud, 8 data bits at index 1, 1 stop bit, no
                // parity, no flow control, saving on. They also apply when a config exists but has
                // fewer than seven lines.
                if (isinit)
                {
                    if (cmbPortName.Items.Count > 0)
                    {
                        cmbPortName.SelectedIndex = 0;
                    }
                    if (cmbBaudRate.Items.Count > 0)
                    {
                        cmbBaudRate.SelectedValue = "460800";
                    }
                    if (cmbDataBit.Items.Count > 1)
                    {
                        cmbDataBit.SelectedIndex = 1;
                    }
                    if (cmbStopBit.Items.Count > 0)
                    {
                        cmbStopBit.SelectedIndex = 0;
                    }
                    if (cmbParityBit.Items.Count > 0)
                    {
                        cmbParityBit.SelectedIndex = 0;
                    }
                    if (cmbCtrl.Items.Count > 0)
                    {
                        cmbCtrl.SelectedIndex = 0;
                    }
                    ckSaveData.IsChecked = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                IsSysLoad = false;
            }
        }

        //========================================================================
        // 关闭串口
        private void btnClosePort_Click(object sender, RoutedEventArgs e)
        {
            // Only one of the two buttons is enabled at a time.
            btnOpenPort.IsEnabled = true;
            btnClosePort.IsEnabled = false;
            coms.ClosePort();
        }

        // 串口设置
        private void btnOpenPort_Click(object sender, RoutedEventArgs e)
        {
            // A port is required; the other settings are read as they are, converted by the Safe
            // helpers.
            if (cmbPortName.SelectedValue == null || cmbPortName.SelectedValue.ToString() == "")
            {
                MessageBox.Show("请选择可用的串口！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            btnOpenPort.IsEnabled = false;
            btnClosePort.IsEnabled = true;

            // An already open port is closed first so the new settings take effect when it
            // reopens.
            if (coms.State == SeralState.Open)
            {
                coms.ClosePort();
            }

            coms.PortName = Safe.SafeStr(cmbPortName.SelectedValue);
            coms.BaudRate = Safe.ToInt(cmbBaudRate.SelectedValue);
            coms.DataBits = Safe.ToInt(cmbDataBit.SelectedValue);

            // Parity reads SelectedItem and stop bits SelectedValue; with plain string items both
            // give the string. The lists offer only None/Odd/Even and 1/2, so the other cases need
            // those lists to grow; with no match coms keeps its previous setting.
            switch (cmbParityBit.SelectedItem as string)
            {
                case "None":
                    coms.Parity = Parity.None;
                    break;
                case "Odd":
                    coms.Parity = Parity.Odd;
                    break;
                case "Even":
                    coms.Parity = Parity.Even;
                    break;
                case "Mark":
                    coms.Parity = Parity.Mark;
                    break;
                case "Space":
                    coms.Parity = Parity.Space;
                    break;
            }
            switch (cmbStopBit.SelectedValue as string)
            {
                case "0":
                    coms.StopBits = StopBits.None;
                    break;
                case "1":
                    coms.StopBits = StopBits.One;
                    break;
                case "2":
                    coms.StopBits = StopBits.Two;
                    break;
                case "OnePointFive":
                    coms.StopBits = StopBits.OnePointFive;
                    break;
            }
            bool res = coms.OpenPort();

            // Removing before adding leaves one AddLog subscription however many times the port is
            // opened.
            coms.AddLogEvent -= new ComServer.AddLogEventHandler(AddLog);
            coms.AddLogEvent += new ComServer.AddLogEventHandler(AddLog);

            // Re-enables the open button when the port did not open; the close button stays
            // enabled either way.
            if (coms.State != SeralState.Open)
            {
                btnOpenPort.IsEnabled = true;
            }

            if (res)
            {
                this.AddLog("打开串口成功!");
            }
            else
            {
                this.AddLog("打开串口失败!");
            }
            // ASCII mode is forced on after every open attempt and the checkbox is synced to
            // match.
            coms.SetAsciiState(true);
            cbAscii.IsChecked = true;
        }

        /// <summary>
        /// 日志显示消息队列
        /// </summary>
        private bool m_bShowLog = true;
        /// <summary>
        /// Safe to call off the UI thread because it only enqueues a line with an HH:mm:ss.fff
        /// prefix; while logging is switched off, messages are dropped, not deferred.
        /// </summary>
        public void AddLog(string msg)
        {
            if (m_bShowLog)
            {
                concurrentQueue.Enqueue(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg);
            }
        }

        /// <summary>
        /// Runs on the UI thread from the DispatcherTimer and drains every queued line per tick, so
        /// only this method touches LV_log.
        /// </summary>
        private void ReadQueueMsgTask(object sender, EventArgs e)
        {
            while (concurrentQueue.TryDequeue(out string receivedMessage))
            {
                // Clears once the list exceeds 500 entries, so it holds at most 501 before
                // starting over.
                if (LV_log.Items.Count > 500)
                {
                    LV_log.Items.Clear();
                }
                LV_log.Items.Add(receivedMessage);
            }
            // Counters are refreshed on every tick, even when no log line arrived.
            tb_ok_count.Text = ComHandle.GetSerialOkCount().ToString();
            tb_error_count.Text = ComHandle.GetSerialErrorCount().ToString();
            tb_crc_count.Text = ComHandle.GetSerialCrcCount().ToString();
        }

        /// <summary>
        /// Rescans on each drop-down so ports plugged in since the last scan appear.
        /// </summary>
        private void cmbPortName_DropDownOpened(object sender, EventArgs e)
        {
            GetPortList();
            if (cmbPortName.Items.Count == 0)
            {
                MessageBox.Show("没有串口设备！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void GetPortList()
        {
            try
            {
                // Sorted as strings, so COM10 comes before COM2.
                string[] portNames = SerialPort.GetPortNames();
                Array.Sort(portNames);
                //替换数据
                cmbPortName.ItemsSource = portNames;
                if (cmbPortName.Items.Count > 0)
                {
                    // Muting saves while the saved port is selected; afterwards IsSysLoad is false
                    // whatever its earlier value.
                    IsSysLoad = true;
                    if (config != null && config.Length > 1 && !string.IsNullOrWhiteSpace(config[0]))
                    {
                        cmbPortName.SelectedValue = config[0];
                    }
                    IsSysLoad = false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            // Nine lines joined by CRLF with no trailing newline; a null selection becomes an
            // empty line, which Init treats as not set. The local name hides the field.
            string config = cmbPortName.SelectedValue?.ToString() + "\r\n";
            config += cmbBaudRate.SelectedValue?.ToString() + "\r\n";
            config += cmbDataBit.SelectedValue?.ToString() + "\r\n";
            config += cmbStopBit.SelectedValue?.ToString() + "\r\n";
            config += cmbParityBit.SelectedValue?.ToString() + "\r\n";
            config += cmbCtrl.SelectedValue?.ToString() + "\r\n";
            config += (ckSaveData.IsChecked == true ? "1" : "0") + "\r\n";
            config += GroupNavData.DateSign.ToString("yyyy-MM-dd") + "\r\n";
            config += GroupNavData.NumSign.ToString();


            // Written under the same key Init reads.
            new FileHelper().WriteConfig(config, "ConfigSerialConnect");

            // Refreshes the field so a later GetPortList reselects the port just saved.
            this.config = config.Replace("\r", "").Split('\n');
        }

        // 选择值变动
        private void ValChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only user-made changes are saved; changes made while loading are ignored.
            if (IsSysLoad)
            {
                return;
            }
            SaveConfig();
        }
        // 选择框变动
        private void CkChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IsSysLoad)
            {
                return;
            }
            SaveConfig();
        }

        /// <summary>
        /// 保存文件选择事件
        /// </summary>
        private void CkSaveData_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each check starts a new sign number, so the file name built in BtnView_Click
            // changes.
            if (ckSaveData.IsChecked == true)
            {
                GroupNavData.NewSignNum();
                ckSaveData.Content = "保存数据[" + GroupNavData.NumSign.ToString() + "]";
            }
            // Recording state is updated before the IsSysLoad check, so it follows the box even
            // while loading.
            hdl.IsRecord = ckSaveData.IsChecked == true;

            if (IsSysLoad)
            {
                return;
            }
            SaveConfig();
        }

        /// <summary>
        /// 打开数据记录文件夹
        /// </summary>
        private void BtnView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The data folder is created if missing, so Explorer always has a folder to open.
                string str = Safe.GetMapPath("\\Data\\");
                if (!Directory.Exists(str))
                {
                    Directory.CreateDirectory(str);
                }
                // Name is NavData-, DateSign as yyyyMMdd, then NumSign padded to three digits,
                // e.g. NumSign 7 gives -007.csv.
                string filepath = System.IO.Path.Combine(str, "NavData-" + GroupNavData.DateSign.ToString("yyyyMMdd") + "-" + GroupNavData.NumSign.ToString().PadLeft(3, '0') + ".csv");
                if (File.Exists(filepath))
                {
                    // "/select," opens the folder with the file highlighted; without the file only
                    // the folder opens. Any exception is ignored.
                    System.Diagnostics.Process.Start("Explorer.exe", "/select," + filepath);
                }
                else
                {
                    System.Diagnostics.Process.Start("Explorer.exe", str);
                }
            }
            catch (Exception)
            {

            }
        }

        #region 透传协议

        /// <summary>
        /// Passes the checkbox state to ComServer; Value assumes the box is not three-state.
        /// </summary>
        private void cbAscii_Click(object sender, RoutedEventArgs e)
        {
            coms.SetAsciiState(cbAscii.IsChecked.Value);
        }

        #endregion

        #region  显示位置
        private void btnShow_1_Click(object sender, RoutedEventArgs e)
        {


        }

        #endregion

        /// <summary>
        /// Turning the log off makes AddLog drop new messages; lines already queued are still
        /// shown.
        /// </summary>
        private void cbShowLog_Click(object sender, RoutedEventArgs e)
        {
            m_bShowLog = cbShowLog.IsChecked.Value;
        }

        private void cbShowLog_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void btnSendCmd_Click(object sender, RoutedEventArgs e)
        {
            // Text mode forces ASCII and logging on and appends CRLF to the typed text.
            if (cbHex.IsChecked == false)
            {
                cbAscii.IsChecked = true;
                coms.SetAsciiState(true);
                m_bShowLog = true;
                cbShowLog.IsChecked = true;
                coms.SendMsg(tbSendCmd.Text + "\r\n");

            }
            else
            {
                // Space-separated hex bytes: "01 a5 FF" sends 0x01, 0xA5, 0xFF. A token that is
                // not hex or is above FF is reported and nothing is sent. Empty text sends an
                // empty array.
                string[] values = tbSendCmd.Text.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                List<byte> buf = new List<byte>();
                foreach (var str in values)
                {
                    byte number;
                    try
                    {
                        number = Convert.ToByte(str, 16);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("十六进制数据【" + str + "】有误，请检查！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    buf.Add(number);
                }
                // Reached only after every token parsed, so a bad token sends nothing at all.
                coms.SendMsg(buf.ToArray());
                buf.Clear();
                buf = null;
            }
        }

        private void btnSendDebug_Click(object sender, RoutedEventArgs e)
        {
            cbAscii.IsChecked = true;
            coms.SetAsciiState(true);
            m_bShowLog = true;
            cbShowLog.IsChecked = true;
            coms.SendMsg("$DEBUG\r\n");

        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // With the port closed nothing is sent, so the button keeps its text.
            if (coms.State != SeralState.Open)
            {
                MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // A state query goes out first and the UI thread sleeps 200 ms before the mode
            // command, blocking input meanwhile.
            GetSysState();

            Thread.Sleep(200);

            // The caption is the only record of the mode: the first caption sends mode 1 and
            // switches caption, the other sends mode 100 and switches back.
            if (btnStart.Content.ToString() == "启动IMU数据")
            {
                SetImuMode();
                btnStart.Content = "启动命令模式";
            }
            else
            {
                SetImuMode(100);
                btnStart.Content = "启动IMU数据";
            }
        }

        /// <summary>
        /// Sends a mode command frame, warning instead when the port is closed; the default mode is
        /// 1.
        /// </summary>
        private void SetImuMode(uint mode = 1)
        {
            ImuSetMsgHead gxSetMsgHead = new ImuSetMsgHead();
            if (coms.State != SeralState.Open)
            {
                MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            gxSetMsgHead.Id = 0x0001;
            gxSetMsgHead.Len = 4;

            // Frame order is Head bytes, Id, Len, then the 4-byte mode; Len 4 matches the uint
            // payload. BitConverter uses machine byte order, little-endian on x86 and x64.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(gxSetMsgHead.Head);
            bytes.AddRange(BitConverter.GetBytes(gxSetMsgHead.Id));
            bytes.AddRange(BitConverter.GetBytes(gxSetMsgHead.Len));
            bytes.AddRange(BitConverter.GetBytes(mode));

            // The CRC32 covers every byte before it, head included, and is appended last.
            gxSetMsgHead.Crc = Safe.crc_crc32(1, bytes.ToArray(), (uint)bytes.Count);
            bytes.AddRange(BitConverter.GetBytes(gxSetMsgHead.Crc));
            coms.SendMsg(bytes.ToArray());
        }

        /// <summary>
        /// Same frame as SetImuMode with id 0x0105 and Len 0, so no payload sits between Len and
        /// the CRC.
        /// </summary>
        private void GetSysState()
        {
            ImuSetMsgHead gxSetMsgHead = new ImuSetMsgHead();
            if (coms.State != SeralState.Open)
            {
                MessageBox.Show("串口未连接！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            gxSetMsgHead.Id = 0x0105;
            gxSetMsgHead.Len = 0;

            List<byte> bytes = new List<byte>();
            bytes.AddRange(gxSetMsgHead.Head);
            bytes.AddRange(BitConverter.GetBytes(gxSetMsgHead.Id));
            bytes.AddRange(BitConverter.GetBytes(gxSetMsgHead.Len));

            gxSetMsgHead.Crc = Safe.crc_crc32(1, bytes.ToArray(), (uint)bytes.Count);
            bytes.AddRange(BitConverter.GetBytes(gxSetMsgHead.Crc));
            coms.SendMsg(bytes.ToArray());
        }
    }
}
