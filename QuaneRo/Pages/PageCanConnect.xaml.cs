/*
 * A WPF page that drives a ZLG USBCANFD-200U adapter through the ZCAN native API: it opens the
 * device, configures a channel, starts it, sends files or strings as CAN FD frames and shows
 * received frames. Configuration follows a fixed order: open the device handle, write channel
 * properties (standard, baud rates), initialise the channel handle, then the terminal resistor and
 * filter, then start. Received frames come in through a receive-thread event into AddData, which
 * logs them and passes each payload to the shared ComHandle decoder. Log lines from any thread go
 * into a concurrent queue. A one-second DispatcherTimer drains that queue into the list view and
 * refreshes the ComHandle counters.
 */
using Base.Helper;
using Base.SerialCom;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace QuaneRo.Pages
{
    /// <summary>
    /// PageCanConnect.xaml 的交互逻辑
    /// </summary>

    using ZLGCAN;
    using ZLGCANDemo;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using static System.Net.Mime.MediaTypeNames;


    public partial class PageCanConnect : Page, IParentWin
    {
        MainWindow _parentWin;
        /// <summary>
        /// Exposes the owning main window so it can be set through the IParentWin contract.
        /// </summary>
        public MainWindow ParentWindow
        {
            get { return _parentWin; }
            set { _parentWin = value; }
        }
        //设备类型
        const int CANFD_MAX_DLC = 15;
        /// <summary>
        /// Largest CAN FD payload in bytes, and the chunk size both send methods use to split their
        /// input into frames.
        /// </summary>
        const int CANFD_MAX_DLEN = 64;
        /// <summary>
        /// The top three bits of a frame's can_id carry flags: bit 31 extended frame, bit 30 remote
        /// frame, bit 29 error frame; the low 29 bits are the identifier itself.
        /// </summary>
        const UInt32 CAN_EFF_FLAG = 0x80000000;
        const UInt32 CAN_RTR_FLAG = 0x40000000;
        const UInt32 CAN_ERR_FLAG = 0x20000000;
        const UInt32 CAN_ID_FLAG = 0x1FFFFFFF;

        /// <summary>
        /// Device-type code passed to ZCAN_OpenDevice by both open paths.
        /// </summary>
        public const Int32 ZCAN_USBCANFD_200U = 41;

        /// <summary>
        /// Zero handle value; ZCAN_OpenDevice and ZCAN_InitCAN report failure by returning it.
        /// </summary>
        const Int32 NULL = 0;

        const Int32 CANFD_BRS = 0x01;
        /// <summary>
        /// Channel number used as the prefix of every per-channel property path such as
        /// "0/canfd_standard"; it starts at 0 and is changed only by the channel combo box.
        /// </summary>
        Int32 channel_index_;
        Int32 channel_index_1 = 1;//通道号1

        /// <summary>
        /// Set by the open step and used for property writes and closing; the channel handle below
        /// comes from ZCAN_InitCAN and is what start, send, reset and error reads use.
        /// </summary>
        IntPtr device_handle_;//设备句柄
        IntPtr channel_handle_;//通道句柄
        IntPtr channel_handle_1;//通道句柄

        /// <summary>
        /// True after a successful open; the init step refuses to run without it, and close only
        /// resets the channel first when it is set.
        /// </summary>
        bool m_bOpen = false;

        /// <summary>
        /// Set once the channel has started; CloseCan does nothing unless it is true.
        /// </summary>
        bool m_bStart = false;
        FileHelper m_file;


        /// <summary>
        /// Created on the first successful start and kept afterwards; later starts only hand it the
        /// new channel handle.
        /// </summary>
        recvdatathread recv_data_thread_;//接收数据线程
        DispatcherTimer myTimer;//数据监控定时器
        private List<string> indexlist = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
        private List<string> channellist = new List<string> { "0", "1" };
        private List<string> modelist = new List<string> { "正常", "只听" };
        private List<string> protocollist = new List<string> { "CANFD ISO", "CANFD BOSCH" };
        private List<string> protocollist1 = new List<string> { "标准帧", "扩展帧", "禁能" };
        private List<string> frametypelist = new List<string> { "标准帧", "扩展帧" };
        private List<string> protocollist2 = new List<string> { "CAN", "CANFD" };
        private List<string> canfd_explist = new List<string> { "否", "是" };
        private List<string> sendtypelist = new List<string> { "正常发送" };
        /// <summary>
        /// Arbitration-rate labels; their order matches kUSBCANFDAbit, so a combo index picks the
        /// rate directly (index 2 gives 500000).
        /// </summary>
        private List<string> zcyratelist = new List<string> { "1Mbps 80%", "800kbps 80%", "500kbps 80%", "250kbps 80%", "125kbps 80%", "100kbps 80%", "50kbps 80%" };
        /// <summary>
        /// Data-rate labels in the same order as kUSBCANFDDbit (index 2 gives 2000000).
        /// </summary>
        private List<string> sjyratelist = new List<string> { "5Mbps 75%", "4Mbps 75%", "2Mbps 75%", "1Mbps 75%", "800kbps 75%", "500kbps 75%", "250kbps 75%", "125kbps 75%", "100kbps 75%" };
        //波特率自定义
        UInt32[] kBaudrate = { 1000000, 800000, 500000, 250000, 125000, 100000, 50000, 20000, 10000, 5000 };
        UInt32[] kUSBCANFDAbit = { 1000000, 800000, 500000, 250000, 125000, 100000, 50000 };
        UInt32[] kUSBCANFDDbit = { 5000000, 4000000, 2000000, 1000000, 800000, 500000, 250000, 125000, 100000 };
        /// <summary>
        /// Shared decoder that receives every non-empty payload and owns the OK, error and CRC
        /// counters shown by the timer.
        /// </summary>
        private ComHandle comHandle = ComHandle.GetInstence();
        /// <summary>
        /// Thread-safe buffer between AddLog callers on any thread and the UI-thread timer that
        /// displays the lines.
        /// </summary>
        private ConcurrentQueue<string> concurrentQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// Reused per received frame: resized to the frame length, filled, decoded, then dropped so
        /// the next frame gets a new array.
        /// </summary>
        private Byte[] recvdata = new Byte[128];
        private static object lock_obj = new object();
        public PageCanConnect()
        {
            InitializeComponent();
            Init();
            InitTimer();
        }
        /// <summary>
        /// The finalizer runs CloseCan, which only acts if the channel was started.
        /// </summary>
        ~PageCanConnect()
        {
            CloseCan();
        }
        void InitTimer()
        {
            // The null check keeps the timer from being created twice; it ticks once a second on
            // the UI thread.
            if (myTimer == null)
            {
                myTimer = new DispatcherTimer();
                this.myTimer.Tick += new EventHandler(ReadQueueMsgTask);
                this.myTimer.Interval = TimeSpan.FromSeconds(1);
                this.myTimer.Start();
            }

        }
        /// <summary>
        /// Binds every combo box to its option list and picks defaults. The combo indexes are what
        /// the rest of the page reads, so list order matters: mode 0/1, protocol 0/1, rate indexes
        /// into the baud arrays, and filter index 2 meaning no filter.
        /// </summary>
        public void Init()
        {

            CB_index.ItemsSource = indexlist;
            CB_channel.ItemsSource = channellist;
            CB_mode.ItemsSource = modelist;
            CB_protocol.ItemsSource = protocollist;
            CB_rate1.ItemsSource = zcyratelist;
            CB_rate2.ItemsSource = sjyratelist;
            CB_protocol1.ItemsSource = protocollist1;
            CB_frametype.ItemsSource = frametypelist;
            CB_protocol2.ItemsSource = protocollist2;
            CB_canfd_exp.ItemsSource = canfd_explist;
            CB_sendtype.ItemsSource = sendtypelist;
            //初始化控件状态
            CB_index.SelectedIndex = 0;
            CB_channel.SelectedIndex = 0;
            CB_mode.SelectedIndex = 0;
            CB_protocol.SelectedIndex = 0;
            CB_rate1.SelectedIndex = 2;
            CB_rate2.SelectedIndex = 2;
            // Index 2 of the filter list makes setFilter return early, so the filter is off by
            // default.
            CB_protocol1.SelectedIndex = 2;

            CB_frametype.SelectedIndex = 0;
            // Defaults the send protocol to the second entry.
            CB_protocol2.SelectedIndex = 1;

            CB_canfd_exp.SelectedIndex = 0;
            CB_sendtype.SelectedIndex = 0;
            m_file = new FileHelper();
            page.Height = 650;

            border.Height = 650;
            viewer.Height = 650;
        }

        /// <summary>
        /// Safe to call from any thread because it only enqueues; the line appears at the next
        /// timer tick, prefixed with the time as hours, minutes and seconds.
        /// </summary>
        public void AddLog(string msg)
        {
            concurrentQueue.Enqueue(DateTime.Now.ToString("HH:mm:ss") + " " + msg);
        }
        /// <summary>
        /// Drains every queued line on each tick. Once the list holds more than 200 entries it is
        /// cleared before the next add, so it never shows more than 201 lines. The counter text
        /// boxes are refreshed even when no line was queued.
        /// </summary>
        void ReadQueueMsgTask(object sender, EventArgs e)
        {
            string msg;
            while (concurrentQueue.TryDequeue(out msg))
            {
                if (LV_log.Items.Count > 200)
                {
                    LV_log.Items.Clear();
                }
                LV_log.Items.Add(msg);
            }
            tb_ok_count.Text = ComHandle.Can_Ok_Count.ToString();
            tb_error_count.Text = ComHandle.Can_Error_Count.ToString();
            tb_crc_count.Text = ComHandle.Can_Crc_Count.ToString();
        }
        /// <summary>
        /// Same open logic as BT_open_Click, but it returns success instead of disabling the Open
        /// button. The device index is the combo index 0 to 9, and the third argument is always 0.
        /// </summary>
        public bool OpenDevice()
        {
            UInt32 device_type = ZCAN_USBCANFD_200U;//设备类型
            UInt32 device_index = (UInt32)CB_index.SelectedIndex;//设备索引号
            //打开设备
            device_handle_ = Method.ZCAN_OpenDevice(device_type, device_index, 0);
            // A zero handle is the failure signal; m_bOpen stays false, so later init attempts are
            // refused.
            if (device_handle_ == (IntPtr)NULL)
            {
                AddLog("打开设备失败,请检查设备类型和设备索引号是否正确！");
                System.Windows.Forms.MessageBox.Show("打开设备失败,请检查设备类型和设备索引号是否正确", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;//返回FALSE
            }

            m_bOpen = true;//设置当前状态为已打开
            AddLog("打开CANFD设备成功！");
            return true;
        }
        /// <summary>
        /// Button version of OpenDevice; on success it disables the Open button until Close enables
        /// it again.
        /// </summary>
        private void BT_open_Click(object sender, RoutedEventArgs e)
        {
            UInt32 device_type = ZCAN_USBCANFD_200U;//设备类型
            UInt32 device_index = (UInt32)CB_index.SelectedIndex;//设备索引号

            //打开设备
            device_handle_ = Method.ZCAN_OpenDevice(device_type, device_index, 0);
            if (device_handle_ == (IntPtr)NULL)
            {
                AddLog("打开设备失败,请检查设备类型和设备索引号是否正确！");
                System.Windows.Forms.MessageBox.Show("打开设备失败,请检查设备类型和设备索引号是否正确", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            m_bOpen = true;//设置当前状态为已打开
                           //UI设计修改
            BT_open.IsEnabled = false;


            AddLog("打开CANFD设备成功！");

        }
        /// <summary>
        /// Runs the channel setup and returns false at the first failing step, after logging and
        /// showing a warning. Steps run in this order: set the CAN FD standard, turn receive
        /// merging off, set both baud rates, initialise the channel, enable the resistor if
        /// checked, then set the filter. BT_init_Click runs the same steps.
        /// </summary>
        public bool InitDevice()
        {
            if (false == m_bOpen)
            {
                AddLog("设备还没打开！");
                System.Windows.Forms.MessageBox.Show("设备还没打开", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;//如果还未打开就直接返回FALSE
            }


            // Always true here, so the merge, baud-rate and filter steps always run.
            bool is_canfd_standard = true;
            if (false == setCANFDStandard(CB_protocol.SelectedIndex))
            {
                AddLog("设置CANFD标准失败！");
                System.Windows.Forms.MessageBox.Show("设置CANFD标准失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            //设置波特率
            if (is_canfd_standard)
            {
                // This path uses a fixed "0/" prefix, not channel_index_, and its result is not
                // checked.
                string path = "0/set_device_recv_merge";
                string value = "0";
                Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value));

                // The two combo indexes map straight into the arbitration and data rate arrays;
                // the defaults of 2 and 2 give 500000 and 2000000.
                if (false == setFdBaudrate(kUSBCANFDAbit[CB_rate1.SelectedIndex], kUSBCANFDDbit[CB_rate2.SelectedIndex]))
                {
                    AddLog("设置波特率失败！");
                    System.Windows.Forms.MessageBox.Show("设置波特率失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            ZCAN_CHANNEL_INIT_CONFIG config = new ZCAN_CHANNEL_INIT_CONFIG();
            // The mode combo index is the mode value: 0 for the first entry and 1 for listen-only.
            config.canfd.mode = (byte)(CB_mode.SelectedIndex);//正常模式

            config.can_type = 1;

            // The config struct is copied into unmanaged memory for the native call and freed
            // right after ZCAN_InitCAN returns, whether it succeeded or not.
            IntPtr pInitConfig = Marshal.AllocHGlobal(Marshal.SizeOf(config));
            Marshal.StructureToPtr(config, pInitConfig, true);

            channel_handle_ = Method.ZCAN_InitCAN(device_handle_, (uint)channel_index_, pInitConfig);//初始化通道
            Marshal.FreeHGlobal(pInitConfig);
            if (channel_handle_ == (IntPtr)NULL)//
            {
                AddLog("初始化CANFD失败！");
                System.Windows.Forms.MessageBox.Show("初始化CAN失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;//如果初始化失败就直接返回FALSE
            }

            // Because of the && short-circuit, the resistor property is written only when the box
            // is checked; an unchecked box leaves the device setting as it is.
            if ((true == CB_resistance.IsChecked) && false == setResistanceEnable())
            {
                AddLog("使能终端电阻失败！");
                System.Windows.Forms.MessageBox.Show("使能终端电阻失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            //设置滤波
            if (is_canfd_standard && !setFilter())
            {
                AddLog("设置滤波失败！");
                System.Windows.Forms.MessageBox.Show("设置滤波失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            AddLog("初始化CANFD成功！");
            BT_init.IsEnabled = false;
            return true;
        }
        /// <summary>
        /// Button version of InitDevice with the same steps and order. It returns nothing, and on
        /// success it disables the Init button.
        /// </summary>
        private void BT_init_Click(object sender, RoutedEventArgs e)
        {
            if (false == m_bOpen)
            {
                AddLog("设备还没打开！");
                System.Windows.Forms.MessageBox.Show("设备还没打开", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;//如果还未打开就直接返回FALSE
            }


            bool is_canfd_standard = true;
            if (false == setCANFDStandard(CB_protocol.SelectedIndex))
            {
                AddLog("设置CANFD标准失败！");
                System.Windows.Forms.MessageBox.Show("设置CANFD标准失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //设置波特率
            if (is_canfd_standard)
            {
                string path = "0/set_device_recv_merge";
                string value = "0";
                Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value));
                // Same index-to-rate mapping as InitDevice: rate1 picks from kUSBCANFDAbit and
                // rate2 from kUSBCANFDDbit.
                if (false == setFdBaudrate(kUSBCANFDAbit[CB_rate1.SelectedIndex], kUSBCANFDDbit[CB_rate2.SelectedIndex]))
                {
                    AddLog("设置波特率失败！");
                    System.Windows.Forms.MessageBox.Show("设置波特率失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            ZCAN_CHANNEL_INIT_CONFIG config = new ZCAN_CHANNEL_INIT_CONFIG();
            config.canfd.mode = (byte)(CB_mode.SelectedIndex);//正常模式

            config.can_type = 1;

            IntPtr pInitConfig = Marshal.AllocHGlobal(Marshal.SizeOf(config));
            Marshal.StructureToPtr(config, pInitConfig, true);

            // The channel handle set here is what start, send, reset and the receive thread use
            // from now on.
            channel_handle_ = Method.ZCAN_InitCAN(device_handle_, (uint)channel_index_, pInitConfig);//初始化通道
            Marshal.FreeHGlobal(pInitConfig);
            if (channel_handle_ == (IntPtr)NULL)//
            {
                AddLog("初始化CANFD失败！");
                System.Windows.Forms.MessageBox.Show("初始化CAN失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;//如果初始化失败就直接返回FALSE
            }

            if ((true == CB_resistance.IsChecked) && false == setResistanceEnable())
            {
                AddLog("使能终端电阻失败！");
                System.Windows.Forms.MessageBox.Show("使能终端电阻失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //设置滤波
            if (is_canfd_standard && !setFilter())
            {
                AddLog("设置滤波失败！");
                System.Windows.Forms.MessageBox.Show("设置滤波失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            AddLog("初始化CANFD成功！");
            BT_init.IsEnabled = false;
        }

        //设置通道CANFD工作标准
        bool setCANFDStandard(int canfd_standard)
        {
            //设置通道CANFD工作标准，canfd标准，0-ISO，1-Non-ISO
            string path = channel_index_.ToString() + "/canfd_standard";
            // The protocol combo index is written as text, so index 0 writes "0" and index 1
            // writes "1".
            string value = canfd_standard.ToString();

            // ZCAN_SetValue returns 1 on success; any other value counts as failure.
            return 1 == Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value));
        }

        //设置CANFD波特率
        bool setFdBaudrate(uint abaud, uint dbaud)
        {
            //设置CANFD波特率之仲裁域，仲裁域与数据域必须成对设置
            string path = channel_index_.ToString() + "/canfd_abit_baud_rate";
            // Values are written as decimal ASCII text, so 500000 becomes the bytes of "500000".
            string value = abaud.ToString();
            if (1 != Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value)))
            {
                return false;
            }
            //设置CANFD波特率之数据域
            path = channel_index_.ToString() + "/canfd_dbit_baud_rate";
            value = dbaud.ToString();
            // The data rate is written only if the arbitration write succeeded; a failure in
            // either stops the setup.
            if (1 != Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value)))
            {
                return false;
            }
            return true;
        }
        //使能内部终端电阻
        bool setResistanceEnable()
        {
            // The property name is used exactly as the device API expects it.
            string path = channel_index_.ToString() + "/initenal_resistance";
            // Only called when the box is checked, so in practice this writes "1".
            string value = CB_resistance.IsChecked.Value ? "1" : "0";
            return 1 == Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value));
        }

        //滤波设置
        bool setFilter()
        {

            //清除滤波
            string path = channel_index_.ToString() + "/filter_clear";
            string value = "0";
            // Unlike the other setters, this method treats only a 0 result as failure, so any
            // nonzero return counts as success.
            if (0 == Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value)))
            {
                return false;
            }
            //设定要开启的滤波
            //滤波方式

            path = channel_index_.ToString() + "/filter_mode";
            // The filter combo index is the mode value: 0 standard, 1 extended, 2 disabled.
            value = CB_protocol1.SelectedIndex.ToString();

            // For "disabled", the filter is left cleared and no mode, range or ack is written; the
            // method still reports success.
            if (value == "2")
            {
                return true;
            }

            //滤波方式，0-标准帧，1-扩展帧
            if (0 == Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value)))
            {
                return false;
            }
            //开始ID
            path = channel_index_.ToString() + "/filter_start";
            // The start and end IDs are passed exactly as typed, with no parsing on this side; the
            // device decides whether it accepts the text.
            value = TB_startid.Text;
            if (0 == Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value)))
            {
                return false;
            }

            //结束ID
            path = channel_index_.ToString() + "/filter_end";
            value = TB_endid.Text;
            if (0 == Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value)))
            {
                return false;
            }

            // Writing the ack property is the last step; every earlier write must succeed before
            // it runs.
            path = channel_index_.ToString() + "/filter_ack";
            value = "0";
            if (0 == Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value)))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Starts the channel and wires up reception. On the first start it creates the receive
        /// thread, gives it the channel handle and the start flag, and subscribes AddData. Later
        /// starts, such as after a reset, only pass in the current channel handle, so AddData is
        /// never subscribed twice.
        /// </summary>
        private void BT_start_Click(object sender, RoutedEventArgs e)
        {
            if (Method.ZCAN_StartCAN(channel_handle_) != 1)//启动CAN通道
            {
                AddLog("启动CANFD失败！");
                System.Windows.Forms.MessageBox.Show("启动CANFD失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            BT_start.IsEnabled = false;


            m_bStart = true;//设置为已启动


            //创建接收分线程
            if (null == recv_data_thread_)
            {
                recv_data_thread_ = new recvdatathread();
                recv_data_thread_.setChannelHandle(channel_handle_);
                recv_data_thread_.setStart(m_bStart);
                recv_data_thread_.RecvFDData += AddData;
            }
            else
            {
                recv_data_thread_.setChannelHandle(channel_handle_);
            }

            AddLog("启动CANFD成功！");
        }

        //接收CANFD数据处理函数
        private void AddData(ZCAN_ReceiveFD_Data[] data, uint len)
        {
            for (uint i = 0; i < len; i++)
            {
                ZCAN_ReceiveFD_Data item = data[i];

                UInt32 id = data[i].frame.can_id;

                string eff = IsEFF(id) ? "扩展帧" : "标准帧";
                string rtr = IsRTR(id) ? "远程帧" : "数据帧";
                // This header is built but not used in the log lines below.
                string strCANFD = string.Format("接收到CANFD ID:0x{0:X8} {1:G} {2:G} 长度:{3:D1} 数据:",
                                            GetId(id), eff, rtr, item.frame.len);

                // Array.Resize on the null array left by the previous frame allocates a new array
                // of exactly the frame length, so hex and text never include stale bytes.
                Array.Resize(ref recvdata, item.frame.len);
                Array.Copy(data[i].frame.data, recvdata, item.frame.len);
                // Both renderings are computed before BeginInvoke; the lambda only uses these
                // strings, not recvdata, which is replaced before the lambda may run.
                string msg = Encoding.UTF8.GetString(recvdata, 0, recvdata.Length);
                var hex = Safe.GetHexStr(recvdata);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // cbAscii is read when the lambda runs: unchecked logs and stores hex, checked
                    // logs and stores the UTF-8 text, each in the "canrecv" file with a
                    // millisecond timestamp.
                    if (cbAscii.IsChecked == false)
                    {
                        AddLog("recv-->" + hex);
                        m_file.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff,") + hex, "canrecv");
                    }
                    else
                    {
                        AddLog("recv-->" + msg);
                        m_file.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff,") + msg, "canrecv");
                    }

                }));
                // Empty frames are logged but not passed to the decoder.
                if (item.frame.len > 0)
                {
                    comHandle.DecodeMsgCan(recvdata);
                }
                recvdata = null;
            }
        }
        /// <summary>
        /// Each flag test masks one bit and turns nonzero into true; for example 0x80000500 is
        /// extended, with GetId giving 0x500.
        /// </summary>
        public Boolean IsEFF(UInt32 id)
        {
            return Convert.ToBoolean(id & CAN_EFF_FLAG);
        }
        public Boolean IsRTR(UInt32 id)
        {
            return Convert.ToBoolean(id & CAN_RTR_FLAG);
        }
        public Boolean IsERR(UInt32 id)
        {
            return Convert.ToBoolean(id & CAN_ERR_FLAG);
        }
        public UInt32 GetId(UInt32 id)
        {
            return (id & CAN_ID_FLAG);
        }
        /// <summary>
        /// Builds a can_id by ORing the flags into the top bits; any nonzero argument counts as
        /// set. For example, id 1280 (0x500) with eff = 1 gives 0x80000500. The id is not masked,
        /// so bits already set above bit 28 stay set.
        /// </summary>
        public UInt32 MakeCanId(UInt32 id, Int32 eff, Int32 rtr, Int32 err)
        {
            UInt32 uEff = Convert.ToBoolean(eff) ? (UInt32)1 : 0;
            UInt32 uRtr = Convert.ToBoolean(rtr) ? (UInt32)1 : 0;
            UInt32 uErr = Convert.ToBoolean(err) ? (UInt32)1 : 0;

            return id | (uEff << 31) | (uRtr << 30) | (uErr << 29);
        }
        /// <summary>
        /// Parses space-separated hex text into bytes, taking the first two characters of each
        /// token, for at most maxLen tokens. It returns the token count, which can be larger than
        /// the number of bytes written when maxLen cuts the input short.
        /// </summary>
        Int32 SplitData(string data, ref byte[] transData, Int32 maxLen)
        {
            string[] strSpan = data.Split(' ');
            for (Int32 i = 0; i < maxLen && i < strSpan.Length; i++)
            {
                transData[i] = Convert.ToByte(strSpan[i].Substring(0, 2), 16);
            }
            return strSpan.Length;
        }

        /// <summary>
        /// Copies the ASCII bytes of the string into transData and returns how many there are;
        /// characters outside ASCII each become '?'. The caller must provide a buffer at least as
        /// long as the string.
        /// </summary>
        Int32 CopyData(string data, ref byte[] transData)
        {
            byte[] ByteArray = System.Text.Encoding.ASCII.GetBytes(data);
            for (Int32 i = 0; i < ByteArray.Length; i++)
            {
                transData[i] = ByteArray[i];
            }
            return ByteArray.Length;
        }
        /// <summary>
        /// Byte-for-byte copy; the returned length becomes the frame length, so a longer input than
        /// transData throws instead of being cut.
        /// </summary>
        Int32 CopyDataBinary(byte[] data, ref byte[] transData)
        {
            for (Int32 i = 0; i < data.Length; i++)
            {
                transData[i] = data[i];
            }
            return data.Length;
        }


        /// <summary>
        /// Reads the channel's last error via ZCAN_ReadChannelErrInfo and logs its code. The
        /// unmanaged buffer is first filled from a default struct, and it is read back even when
        /// the call fails, so the warning box and a log line both appear in that case.
        /// </summary>
        void AddErr()
        {
            ZCAN_CHANNEL_ERROR_INFO info = new ZCAN_CHANNEL_ERROR_INFO();
            IntPtr pErrInfo = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            Marshal.StructureToPtr(info, pErrInfo, true);
            if (Method.ZCAN_ReadChannelErrInfo(channel_handle_, pErrInfo) != 1)
            {
                System.Windows.Forms.MessageBox.Show("获取错误信息失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            info = Marshal.PtrToStructure<ZCAN_CHANNEL_ERROR_INFO>(pErrInfo);
            Marshal.FreeHGlobal(pErrInfo);

            string strErr = string.Format("错误码：{0:D1}", info.error_code);
            AddLog(strErr);
        }

        /// <summary>
        /// Clears the device's auto-send list, then resets the channel. On success Start is enabled
        /// again and m_bOpen goes false, so a later Close skips its own reset and goes straight to
        /// closing the device.
        /// </summary>
        private void BT_reset_Click(object sender, RoutedEventArgs e)
        {


            string path = channel_index_.ToString() + "/clear_auto_send";
            string value = "0";

            Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value));
            if (Method.ZCAN_ResetCAN(channel_handle_) != 1)//复位CAN通道
            {
                AddLog("复位失败！");
                System.Windows.Forms.MessageBox.Show("复位失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            BT_start.IsEnabled = true;
            m_bOpen = false;
        }

        /// <summary>
        /// If the device is marked open, clears auto-send and resets the channel first, and aborts
        /// the close if the reset fails. It then closes the device handle and enables Start, Init
        /// and Open again.
        /// </summary>
        private void BT_close_Click(object sender, RoutedEventArgs e)
        {
            if (m_bOpen)
            {
                //设置扩展配置
                string path = channel_index_.ToString() + "/clear_auto_send";
                string value = "0";

                Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value));

                if (Method.ZCAN_ResetCAN(channel_handle_) != 1)
                {
                    AddLog("复位失败！");
                    System.Windows.Forms.MessageBox.Show("复位失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            Method.ZCAN_CloseDevice(device_handle_);//关闭设备

            m_bOpen = false;//设置状态为未启动
            BT_start.IsEnabled = true;
            BT_init.IsEnabled = true;
            BT_open.IsEnabled = true;

        }

        /// <summary>
        /// Shutdown path used by the finalizer, with no message boxes. It only runs after a start,
        /// and if the reset fails it returns before closing the device.
        /// </summary>
        private void CloseCan()
        {
            if (!m_bStart)
            {
                return;
            }
            string path = channel_index_.ToString() + "/clear_auto_send";
            string value = "0";

            Method.ZCAN_SetValue(device_handle_, path, Encoding.ASCII.GetBytes(value));
            if (Method.ZCAN_ResetCAN(channel_handle_) != 1)
            {
                AddLog("复位失败！");
                return;
            }
            Method.ZCAN_CloseDevice(device_handle_);//关闭设备
            m_bOpen = false;//设置状态为未启动
        }

        /// <summary>
        /// Lets the user pick a file with the Windows Forms dialog and sends it with SendFile;
        /// cancelling does nothing.
        /// </summary>
        private void BT_send_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string fileName = ofd.FileName;
                SendFile(fileName);
            }
        }

        private void CB_channel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps channel_index_ in step with the combo, so property paths written afterwards
            // target the newly chosen channel.
            channel_index_ = CB_channel.SelectedIndex;
        }
        /// <summary>
        /// Sends a file's bytes as CAN FD frames with id 1280, and at the same time writes every
        /// byte read into a copy next to the source, named with a suffix after the base name. Files
        /// of up to 64 bytes go in one frame (an empty file sends one zero-length frame). Longer
        /// files go in full 64-byte frames plus one remainder frame. For example, 150 bytes send
        /// 64, 64 and 22, all with the same id. On a failed transmit it logs the channel error,
        /// closes both streams and returns false.
        /// </summary>
        public bool SendFile(string strName)
        {
            BinaryReader br = null;
            BinaryWriter bw;
            long nLen = 0;
            System.UInt32 id = 1280;
            Int32 frametype = CB_frametype.SelectedIndex;
            Int32 canfd_type = CB_protocol2.SelectedIndex;
            Int32 sendtype = CB_sendtype.SelectedIndex;
            Int32 canfd_exp = CB_canfd_exp.SelectedIndex;
            try
            {
                // The source is opened before the copy is created, so if creating the copy fails,
                // br is open and the catch closes it.
                br = new BinaryReader(new FileStream(strName, FileMode.Open));
                string name = System.IO.Path.GetFileNameWithoutExtension(strName);
                bw = new BinaryWriter(new FileStream(System.IO.Path.GetDirectoryName(strName) + "\\" + name + "_副本" + System.IO.Path.GetExtension(strName), FileMode.Create));

            }
            catch (Exception e)
            {
                // Covers a copy that may not be written as well as I/O errors; an opened source is
                // closed again.
                br?.Close();
                System.Windows.Forms.MessageBox.Show(e.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            nLen = br.BaseStream.Length;//获得文件长度
            if (nLen <= 64)
            {
                //CANFD发送
                byte[] data;
                data = br.ReadBytes((int)nLen);
                bw.Write(data);

                ZCAN_TransmitFD_Data can_data = new ZCAN_TransmitFD_Data();
                // The frame type index (0 standard, 1 extended) becomes the extended flag, so
                // index 1 turns 1280 into 0x80000500.
                can_data.frame.can_id = MakeCanId(id, frametype, 0, 0);
                can_data.frame.data = new Byte[CANFD_MAX_DLEN];
                can_data.frame.len = (byte)CopyDataBinary(data, ref can_data.frame.data);
                can_data.transmit_type = (uint)sendtype;
                // The flags byte is 1 when the "canfd_exp" combo is on its second entry, and 0
                // otherwise.
                can_data.frame.flags = (byte)((canfd_exp != 0) ? 1 : 0);

                IntPtr pSend = Marshal.AllocHGlobal(Marshal.SizeOf(can_data));
                Marshal.StructureToPtr(can_data, pSend, true);
                // One frame per call; a return other than 1 counts as failure.
                uint result = Method.ZCAN_TransmitFD(channel_handle_, pSend, 1);
                Marshal.FreeHGlobal(pSend);
                if (result != 1)
                {
                    System.Windows.Forms.MessageBox.Show("发送数据失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    AddLog("发送数据失败!");
                    AddErr();
                    br.Close();
                    bw.Close();
                    return false;
                }

                AddLog("send-->" + Safe.GetHexStr(data));
            }
            else
            {
                int i = 0;
                // nLen / 64 full frames are read with ReadBytes(64); the remainder, nLen % 64, is
                // handled in the block after the loop.
                for (i = 0; i < nLen / 64; i++)
                {
                    byte[] data;
                    data = br.ReadBytes(CANFD_MAX_DLEN);
                    bw.Write(data);

                    ZCAN_TransmitFD_Data can_data = new ZCAN_TransmitFD_Data();
                    can_data.frame.can_id = MakeCanId(id, frametype, 0, 0);
                    can_data.frame.data = new Byte[CANFD_MAX_DLEN];
                    can_data.frame.len = (byte)CopyDataBinary(data, ref can_data.frame.data);
                    can_data.transmit_type = (uint)sendtype;
                    can_data.frame.flags = (byte)((canfd_exp != 0) ? 1 : 0);

                    IntPtr pSend = Marshal.AllocHGlobal(Marshal.SizeOf(can_data));
                    Marshal.StructureToPtr(can_data, pSend, true);
                    uint result = Method.ZCAN_TransmitFD(channel_handle_, pSend, 1);
                    Marshal.FreeHGlobal(pSend);
                    if (result != 1)
                    {
                        System.Windows.Forms.MessageBox.Show("发送数据失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        AddLog("发送数据失败!");
                        AddErr();
                        br.Close();
                        bw.Close();
                        return false;
                    }

                    AddLog("send-->" + Safe.GetHexStr(data));
                }

                //////处理剩余部分数据
                if (nLen % (CANFD_MAX_DLEN) > 0)
                {
                    byte[] data;
                    data = br.ReadBytes((int)(nLen % CANFD_MAX_DLEN));
                    bw.Write(data);

                    ZCAN_TransmitFD_Data can_data = new ZCAN_TransmitFD_Data();
                    can_data.frame.can_id = MakeCanId(id, frametype, 0, 0);
                    can_data.frame.data = new Byte[CANFD_MAX_DLEN];
                    can_data.frame.len = (byte)CopyDataBinary(data, ref can_data.frame.data);
                    can_data.transmit_type = (uint)sendtype;
                    can_data.frame.flags = (byte)((canfd_exp != 0) ? 1 : 0);

                    IntPtr pSend = Marshal.AllocHGlobal(Marshal.SizeOf(can_data));
                    Marshal.StructureToPtr(can_data, pSend, true);
                    uint result = Method.ZCAN_TransmitFD(channel_handle_, pSend, 1);
                    Marshal.FreeHGlobal(pSend);
                    if (result != 1)
                    {
                        System.Windows.Forms.MessageBox.Show("发送数据失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        AddLog("发送数据失败!");
                        AddErr();
                        br.Close();
                        bw.Close();
                        return false;
                    }


                    AddLog("send-->" + Safe.GetHexStr(data));
                }
            }
            br.Close();
            bw.Close();
            return true;
        }
        /// <summary>
        /// Sends a string as CAN FD frames of up to 64 ASCII bytes each, with the same frame
        /// settings as SendFile. Unlike SendFile, the id goes up by one after each full
        /// 64-character chunk. For example, 150 characters go out as 64 at id 1280, 64 at 1281 and
        /// 22 at 1282, while a string of up to 64 characters goes in one frame at 1280. It returns
        /// false at the first failed transmit, so earlier chunks have already been sent.
        /// </summary>
        public bool SendString(string str)
        {
            System.UInt32 id = 1280;
            Int32 frametype = CB_frametype.SelectedIndex;
            Int32 canfd_type = CB_protocol2.SelectedIndex;
            Int32 sendtype = CB_sendtype.SelectedIndex;
            Int32 canfd_exp = CB_canfd_exp.SelectedIndex;

            // Splitting counts characters; since CopyData encodes as ASCII, each character is
            // exactly one byte, so a chunk never exceeds the 64-byte buffer.
            if (str.Length <= CANFD_MAX_DLEN)
            {
                string data = str;

                ZCAN_TransmitFD_Data can_data = new ZCAN_TransmitFD_Data();
                can_data.frame.can_id = MakeCanId(id, frametype, 0, 0);
                can_data.frame.data = new Byte[CANFD_MAX_DLEN];
                can_data.frame.len = (byte)CopyData(data, ref can_data.frame.data);
                can_data.transmit_type = (uint)sendtype;
                can_data.frame.flags = (byte)((canfd_exp != 0) ? 1 : 0);

                IntPtr pSend = Marshal.AllocHGlobal(Marshal.SizeOf(can_data));
                Marshal.StructureToPtr(can_data, pSend, true);
                uint result = Method.ZCAN_TransmitFD(channel_handle_, pSend, 1);
                Marshal.FreeHGlobal(pSend);
                if (result != 1)
                {
                    System.Windows.Forms.MessageBox.Show("发送数据失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    AddLog("发送数据失败!");
                    AddErr();
                    return false;
                }
                AddLog("send-->" + data);
            }
            else
            {
                int i = 0;
                for (i = 0; i < str.Length / CANFD_MAX_DLEN; i++)
                {
                    //CANFD发送

                    string data = str.Substring(CANFD_MAX_DLEN * i, CANFD_MAX_DLEN);

                    ZCAN_TransmitFD_Data can_data = new ZCAN_TransmitFD_Data();
                    can_data.frame.can_id = MakeCanId(id, frametype, 0, 0);
                    can_data.frame.data = new Byte[CANFD_MAX_DLEN];
                    can_data.frame.len = (byte)CopyData(data, ref can_data.frame.data);
                    can_data.transmit_type = (uint)sendtype;
                    can_data.frame.flags = (byte)((canfd_exp != 0) ? 1 : 0);

                    IntPtr pSend = Marshal.AllocHGlobal(Marshal.SizeOf(can_data));
                    Marshal.StructureToPtr(can_data, pSend, true);
                    uint result = Method.ZCAN_TransmitFD(channel_handle_, pSend, 1);
                    Marshal.FreeHGlobal(pSend);
                    if (result != 1)
                    {
                        System.Windows.Forms.MessageBox.Show("发送数据失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        AddLog("发送数据失败!");
                        AddErr();
                        return false;
                    }
                    // The id changes only after a successful send, and the remainder frame uses
                    // the id left after the last full chunk.
                    id++;
                    AddLog("send-->" + data);
                }

                //////处理剩余部分数据
                if (str.Length % CANFD_MAX_DLEN > 0)
                {
                    // i equals the number of full chunks after the loop, so this substring starts
                    // right after the last full chunk.
                    string data = str.Substring(CANFD_MAX_DLEN * i, str.Length % CANFD_MAX_DLEN);

                    ZCAN_TransmitFD_Data can_data = new ZCAN_TransmitFD_Data();
                    can_data.frame.can_id = MakeCanId(id, frametype, 0, 0);
                    can_data.frame.data = new Byte[CANFD_MAX_DLEN];
                    can_data.frame.len = (byte)CopyData(data, ref can_data.frame.data);
                    can_data.transmit_type = (uint)sendtype;
                    can_data.frame.flags = (byte)((canfd_exp != 0) ? 1 : 0);

                    IntPtr pSend = Marshal.AllocHGlobal(Marshal.SizeOf(can_data));
                    Marshal.StructureToPtr(can_data, pSend, true);
                    uint result = Method.ZCAN_TransmitFD(channel_handle_, pSend, 1);
                    Marshal.FreeHGlobal(pSend);
                    if (result != 1)
                    {
                        System.Windows.Forms.MessageBox.Show("发送数据失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        AddLog("发送数据失败!");
                        AddErr();
                        return false;
                    }

                    AddLog("send-->" + data);
                }
            }
            return true;
        }

        /// <summary>
        /// The click handler is empty; AddData reads cbAscii.IsChecked directly when it logs.
        /// </summary>
        private void cbAscii_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
