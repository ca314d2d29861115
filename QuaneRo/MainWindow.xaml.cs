/*
 * Runs the main window of the instrument tool. Serial-port events from the ComHandle and ComServer
 * singletons feed live navigation samples into readout labels, attitude gauges, a map track and
 * rolling 1000-sample ScottPlot curves. Reply frames are routed by message id to the parameter and
 * calibration pages, and turntable frames are unpacked into status bits. The curve buffers, the
 * SignalPlot handles bound to them and the numIndex counters form shared state, and the
 * ResetCurveVar methods, which Init calls, must run before SetCurveData because they create the
 * plots it updates. A recorded file picked on the data page goes through ShowMap to
 * AddRouteByFile, which replays thinned points through AddMapRoute and SetCenter, and a newly
 * picked file can interrupt it through flags. Menu buttons place one page at a time in frm1
 * through MenuChange, and the map panel replaces the main panel while it is shown.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using QuaneRo.GIS;
using QuaneRo.Pages;
using System.IO;
using System.Windows.Threading;
using System.IO.Compression;
using Base.SerialCom;
using Base.BLL;
using ScottPlot;
using System.Linq;
using Base.InstrumentLibrary;
using System.Windows.Media.Animation;
using Base.Helper;
using QuaneRo.GIS.CustomMarkers;


namespace QuaneRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// 地图标记小点
        /// </summary>
        private MarkerHelper mh = MarkerHelper.GetInstence();
        /// <summary>
        /// The pages are created once with the window and reused. MenuChange puts these same
        /// instances into frm1 each time, so whatever a page holds (entered values, decoded
        /// parameters) survives switching between menus. The reply dispatcher in SetParmDataEx also
        /// writes into these instances whether or not they are on screen.
        /// </summary>
        protected PageSerialPortConnect myPageConnect = new PageSerialPortConnect();

        protected PageDeviceParm myPageDevParm = new PageDeviceParm();

        protected PageSoftSet myPageSet = new PageSoftSet();

        protected PageAboutUs myPageAbout = new PageAboutUs();

        protected PageSerialData myPageData = new PageSerialData();

        protected PageTcpConnect myPageTcp = new PageTcpConnect();

        protected PageCanConnect myPageCan = new PageCanConnect();

        protected PageImuParm myPageImuParm = new PageImuParm();


        protected PageImuCmdTool myPageImuCmdTool = new PageImuCmdTool();
        //标定参数信息
        protected CalibrateInfo calibrateInfo;

        /// <summary>
        /// Both calibration pages receive decoded frames from SetParmDataEx. Frames whose board and
        /// IMU ids are both zero go to the manual page myPageImuCalibrate, and frames with non-zero
        /// ids go to myPageAutoCalibrate, which also gets the turntable state from
        /// ReceiveTurntableData.
        /// </summary>
        protected PageImuCalibrate myPageImuCalibrate = new PageImuCalibrate();

        protected PageAutoCalibrate myPageAutoCalibrate = new PageAutoCalibrate();

        /// <summary>
        /// Configuration singleton. AltiType is read once in Init, the map point size and colour in
        /// ReloadColorBar, and MapReplayPointNum and MapReplayInterval on every replay step, so
        /// changing them takes effect while a replay is running.
        /// </summary>
        private SysConfig cfg = SysConfig.GetInstence();

        /// <summary>
        /// ComHdl raises the navigation, reply and turntable events and ComSev raises
        /// connection-state changes; the constructor subscribes to both. NavDataUpdate,
        /// ReceivedData and GetSerialState go through the window's Dispatcher before they touch any
        /// control.
        /// </summary>
        private ComHandle ComHdl = ComHandle.GetInstence();
        private ComServer ComSev = ComServer.GetInstence();

        /// <summary>
        /// When IsShowSerialMsg is false, SetNavData returns at once, so labels, map track and
        /// curves stop updating. IsShowPlayBack is true while a file replay is the active mode, and
        /// AddRouteByFile ends its loop when it turns false. btnShowSerialMsg_Click keeps the two
        /// flags in step.
        /// </summary>
        public bool IsShowSerialMsg = true;
        public bool IsShowPlayBack = false;

        //地图是否已载入
        private bool MapIsLoad = false;

        //转台状态信息
        private TurntableInformation turntableInformation;

        //绘制曲线数据
        protected ScottPlot.Plottable.SignalPlot myPlot11;
        /// <summary>
        /// These handles are replaced each time a ResetCurveVar method runs, because the signal
        /// must be bound to the newly resized array. Code outside these methods should read them
        /// from the fields and not keep its own copy.
        /// </summary>
        protected ScottPlot.Plottable.SignalPlot myPlot12;
        protected ScottPlot.Plottable.SignalPlot myPlot13;
        protected ScottPlot.Plottable.SignalPlot myPlot21;
        protected ScottPlot.Plottable.SignalPlot myPlot22;
        protected ScottPlot.Plottable.SignalPlot myPlot23;
        protected ScottPlot.Plottable.SignalPlot myPlot31;
        protected ScottPlot.Plottable.SignalPlot myPlot32;
        protected ScottPlot.Plottable.SignalPlot myPlot33;

        /// <summary>
        /// myPlot42 to myPlot45 are four signals on the single control wpfPlot42. myPlot41 sits on
        /// wpfPlot41, and myPlot46 (baseline) sits on wpfPlot43.
        /// </summary>
        protected ScottPlot.Plottable.SignalPlot myPlot41;
        protected ScottPlot.Plottable.SignalPlot myPlot42;
        protected ScottPlot.Plottable.SignalPlot myPlot43;
        protected ScottPlot.Plottable.SignalPlot myPlot44;
        protected ScottPlot.Plottable.SignalPlot myPlot45;
        protected ScottPlot.Plottable.SignalPlot myPlot46;
        protected ScottPlot.Plottable.SignalPlot myPlot51;
        protected ScottPlot.Plottable.SignalPlot myPlot52;
        protected ScottPlot.Plottable.SignalPlot myPlot53;
        protected ScottPlot.Plottable.SignalPlot myPlot61;
        protected ScottPlot.Plottable.SignalPlot myPlot62;
        protected ScottPlot.Plottable.SignalPlot myPlot63;

        /// <summary>
        /// Each buffer starts with 1000 slots. SetCurveData shifts every buffer one place left and
        /// writes the newest sample at index 999, so each buffer is a rolling window of the latest
        /// 1000 samples with zeros in front until it fills. ResetCurveVar(0) reallocates the
        /// buffers as zeroed arrays. The dataX arrays supply the X extent of the default axis
        /// limits and are filled only by SetCurveData_Past.
        /// </summary>
        protected double[] dataX = new double[1000];
        protected double[] dataX41 = new double[1000];
        protected double[] dataX46 = new double[1000];
        protected double[] data11 = new double[1000];
        protected double[] data12 = new double[1000];
        protected double[] data13 = new double[1000];
        protected double[] data21 = new double[1000];
        protected double[] data22 = new double[1000];
        protected double[] data23 = new double[1000];
        protected double[] data31 = new double[1000];
        protected double[] data32 = new double[1000];
        protected double[] data33 = new double[1000];
        protected double[] data41 = new double[1000];
        protected double[] data42 = new double[1000];
        protected double[] data43 = new double[1000];
        protected double[] data44 = new double[1000];
        protected double[] data45 = new double[1000];
        protected double[] data46 = new double[1000];
        protected double[] data51 = new double[1000];
        protected double[] data52 = new double[1000];
        protected double[] data53 = new double[1000];
        protected double[] data61 = new double[1000];
        protected double[] data62 = new double[1000];
        protected double[] data63 = new double[1000];
        /// <summary>
        /// Together with numCount this sets the pace of redraws: SetCurveData redraws when 500
        /// samples have arrived since the last redraw or when more than one second has passed.
        /// Either condition resets both values.
        /// </summary>
        private DateTime tmpDateTime = DateTime.Now;  //临时时间，每1秒更新一次

        /// <summary>
        /// InitializeComponent must come before Init, because Init uses the wpfPlot controls and
        /// MyAltimeter that it creates. The event subscriptions are made before Init runs.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Navigation samples, reply frames and turntable frames come through separate events
            // of the same ComHandle, each with its own handler below.
            ComHdl.OnNavDataReceived += NavDataUpdate;   //串口数据
            ComHdl.OnDataReceived += ReceivedData;     //串口上次消息
            ComHdl.OnTurntableDataReceived += ReceiveTurntableData;
            ComSev.SendSerialEvent += GetSerialState;    //串口连接状态
            // Forwards the device-parameter page's CanSendMsg event to the CAN page, so the
            // parameter page can send through the CAN connection without holding a reference to
            // that page.
            myPageDevParm.CanSendMsg += myPageCan.SendString;

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // Init sets up the plots and buffers. GetSysVer writes the program version into
            // lblSysVer.
            Init();
            GetSysVer();
        }

        private void Init()
        {
            // The titles mean roll, pitch, heading, longitude, latitude, height, east/north/up
            // velocity, temperature, system state, baseline length, and gyro and acceleration
            // X/Y/Z. Any exception in this block is swallowed, so a failure leaves the plots
            // partly set up without any message.
            try
            {
                wpfPlot11.Plot.Title("横滚角");
                wpfPlot12.Plot.Title("俯仰角");
                wpfPlot13.Plot.Title("航向角");
                wpfPlot21.Plot.Title("经度");
                wpfPlot22.Plot.Title("纬度");
                wpfPlot23.Plot.Title("高度");
                wpfPlot31.Plot.Title("东向速度");
                wpfPlot32.Plot.Title("北向速度");
                wpfPlot33.Plot.Title("天向速度");
                wpfPlot41.Plot.Title("温度");
                wpfPlot42.Plot.Title("系统状态");
                wpfPlot43.Plot.Title("基线长度");
                wpfPlot51.Plot.Title("陀螺仪－X");
                wpfPlot52.Plot.Title("陀螺仪－Y");
                wpfPlot53.Plot.Title("陀螺仪－Z");
                wpfPlot61.Plot.Title("加速度－X");
                wpfPlot62.Plot.Title("加速度－Y");
                wpfPlot63.Plot.Title("加速度－Z");

                // Passing 0 makes each reset allocate fresh 1000-slot buffers, zero its counter,
                // bind new SignalPlots and set the default axis limits. SetCurveData depends on
                // the myPlot fields that these calls create.
                ResetCurveVar(0);
                ResetCurveVar41(0);
                ResetCurveVar46(0);

                // The altimeter gauge takes its cell count from the configured AltiType.
                MyAltimeter.CellNum = cfg.AltiType;
            }
            catch (Exception e1)
            {
            }
        }

        private void GetSysVer()
        {
            try
            {
                Version Ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                lblSysVer.Content = "V " + Ver.Major.ToString() + "." + Ver.Minor.ToString() + "." + Ver.Build.ToString();
            }
            catch (Exception e1)
            {
            }
        }

        #region 地图相关
        /// <summary>
        /// 加载地图
        /// </summary>
        private void Map_Loaded()
        {
            // Map_Loaded is called every time the map is shown, from ShowMap and from
            // btnMenu_Route_Click. This flag limits the setup to the first call. Without it, the
            // double-click and zoom handlers would be attached again on each call, and one
            // double-click would change the zoom by several steps.
            if (MapIsLoad)
            {
                return;
            }
            MapIsLoad = true;
            // With ServerAndCache, GMap fetches tiles from the server and stores them in the cache
            // folder set below.
            MainMap.Manager.Mode = AccessMode.ServerAndCache;   //设置获取模式（永远从服务器获取、永远不从服务器获取、先缓存后服务器、先服务器后缓存）
            // Both branches set the same folder under Environment.CurrentDirectory, which is the
            // process working directory. Where the cache ends up therefore depends on how the
            // program was started, not on the debug check.
            if (RunningModeIsDebug)
            {
                //测试模式路径
                MainMap.CacheLocation = Environment.CurrentDirectory + "\\GMapCache\\";  //缓存路径
            }
            else
            {
                //部署模式路径配置
                MainMap.CacheLocation = Environment.CurrentDirectory + "\\GMapCache\\";  //缓存路径
            }
            MainMap.MapProvider = QuaneRo.GIS.MapProviders.AMapProvider.Instance;  //高德地图（Instance单例模式）
            GMapProvider.Language = LanguageType.ChineseTraditional;   //配置标记层显示为中文
            // These limits also bound the +/− buttons, the double-click zoom and the slider
            // handler, each of which checks them before changing MainMap.Zoom.
            MainMap.MinZoom = 3;  //最小比例
            MainMap.MaxZoom = 21;  //最大比例
            MainMap.Zoom = 12;    //当前比例
            MainMap.ShowCenter = false;
            MainMap.DragButton = MouseButton.Left;  //左键拖拽
            MainMap.Position = new PointLatLng(22.74, 113.82);//地图中心位置：深圳
            //事件
            //鼠标双击事件
            MainMap.MouseDoubleClick += MainMap_MouseDoubleClick;
            //地图缩放事件
            MainMap.OnMapZoomChanged += MainMap_OnMapZoomChanged;
            // mh is the shared MarkerHelper singleton and is given a map only if it has none yet.
            // AddMapRoute draws nothing while mh.MyMap is null, so live points that arrive before
            // the map is first shown are not placed on it.
            if (mh.MyMap == null)
            { 
                mh.MyMap = MainMap; 
            }
        }

        /// <summary>
        /// 地图缩放事件
        /// </summary>
        private void MainMap_OnMapZoomChanged()
        {
            // Keeps the slider in step with zoom changes made by the wheel or by a double-click.
            // Setting the slider raises mySlider_ValueChanged, which writes the same zoom back and
            // so does nothing further.
            mySlider.Value = MainMap.Zoom;
        }
        /// <summary>
        /// 鼠标双击事件
        /// </summary>
        private void MainMap_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A left double-click zooms in one step and a right double-click zooms out one step,
            // each only while the zoom is inside MinZoom..MaxZoom.
            if (e.ChangedButton == MouseButton.Left)
            {
                //左键放大地图
                if (MainMap.Zoom < MainMap.MaxZoom) { MainMap.Zoom = MainMap.Zoom + 1; }
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                //右键缩小地图
                if (MainMap.Zoom > MainMap.MinZoom) { MainMap.Zoom = MainMap.Zoom - 1; }
            }
        }
        /// <summary>
        /// 放大地图
        /// </summary>
        private void BtnPlus_Click(object sender, RoutedEventArgs e)
        {
            // Zooms in one step and moves the slider to match. At MaxZoom (21) the click is
            // ignored.
            if (MainMap.Zoom < MainMap.MaxZoom)
            {
                MainMap.Zoom += 1;
                mySlider.Value = MainMap.Zoom;
            }
        }
        /// <summary>
        /// 缩小地图
        /// </summary>
        private void BtnSub_Click(object sender, RoutedEventArgs e)
        {
            // Zooms out one step and moves the slider to match. At MinZoom (3) the click is
            // ignored.
            if (MainMap.Zoom > MainMap.MinZoom)
            {
                MainMap.Zoom -= 1;
                mySlider.Value = MainMap.Zoom;
            }
        }
        /// <summary>
        /// 滑块发生变化
        /// </summary>
        private void mySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        { 
            // Only slider values from MinZoom to MaxZoom, both included, are applied.
            if (mySlider.Value >= MainMap.MinZoom && mySlider.Value <= MainMap.MaxZoom)
            {
                MainMap.Zoom = mySlider.Value;
            }
        }
        /// <summary>
        /// 判断当前可执行方法的运行模式（测试模式、部署模式）
        /// </summary>
        private static bool RunningModeIsDebug
        {
            get
            {
                // GetEntryAssembly returns null when the process was not started by a managed
                // executable. In that case the assembly comes from the method of the outermost
                // stack frame.
                Assembly assembly = Assembly.GetEntryAssembly();  //获取程序集对象
                if (assembly == null)
                {
                    assembly = new StackTrace().GetFrames().Last().GetMethod().Module.Assembly;   //获取程序集对象
                }
                DebuggableAttribute d = assembly.GetCustomAttribute<DebuggableAttribute>();
                // The result is true when the DebuggableAttribute has EnableEditAndContinue set.
                // Here it only chooses between two identical cache paths in Map_Loaded.
                return d.DebuggingFlags.HasFlag(DebuggableAttribute.DebuggingModes.EnableEditAndContinue);
            }
        }
        #endregion

        /// <summary>
        /// numCount counts samples since the last redraw. numIndex counts all samples since
        /// ResetCurveVar(0) and has no upper limit. numIndex_41 and numIndex_46 count only the
        /// samples that pushed a temperature or baseline value. wpfPlot_MouseMove uses the three
        /// index counters to find how much of each 1000-slot buffer holds real data.
        /// </summary>
        private int numCount = 0;
        private int numIndex = 0;
        private int numIndex_41 = 0;
        private int numIndex_46 = 0;
        /// <summary>
        /// 异步消息通知处理
        /// </summary>
        private delegate void Change(GroupNavData ndata);

        /// <summary>
        /// Delegate types for Dispatcher.BeginInvoke in ReceivedData: ShowMsg for device-parameter
        /// frames, which carry only bytes, and ShowMsgEx for frames with message, board and IMU
        /// ids.
        /// </summary>
        private delegate void ShowMsg(byte[] by);

        private delegate void ShowMsgEx(byte[] by, UInt16 msgid, UInt16 boardid, UInt16 imuid);

        /// <summary>
        /// 串口状态
        /// </summary>
        /// <param name="e"></param>
        private void GetSerialState(COMSrvEventArgs e)
        {
            try
            {
                // Dispatcher.Invoke blocks the thread that raised the event until the label is
                // updated. Each state adds its own suffix after the port name (not connected,
                // opened, closed, operation failed) and sets a colour, for example red for Error.
                // The default case shows e.Msg without the port name.
                txtSerialConnect.Dispatcher.Invoke(new Action(() =>
                {
                    switch (e.State)
                    {
                        case SeralState.None:
                            txtSerialConnect.Text = e.PortName + ("未连接");
                            txtSerialConnect.Foreground = new SolidColorBrush(Color.FromRgb(0xA9, 0xA9, 0xA9));//DarkGray
                            break;
                        case SeralState.Open:
                            txtSerialConnect.Text = e.PortName + ("已打开");
                            txtSerialConnect.Foreground = new SolidColorBrush(Color.FromRgb(00, 0x80, 00));//Green
                            break;
                        case SeralState.Close:
                            txtSerialConnect.Text = e.PortName + ("关闭");
                            txtSerialConnect.Foreground = new SolidColorBrush(Color.FromRgb(00, 00, 0x8B));//DarkBlue
                            break;
                        case SeralState.Error:
                            txtSerialConnect.Text = e.PortName + ("操作失败");
                            txtSerialConnect.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 00, 00));//red
                            break;
                        case SeralState.Invalid:
                            txtSerialConnect.Text = e.PortName + ("None");
                            txtSerialConnect.Foreground = new SolidColorBrush(Color.FromRgb(0xA9, 0xA9, 0xA9));//DarkGray
                            break;
                        default:
                            txtSerialConnect.Text = e.Msg;
                            txtSerialConnect.Foreground = new SolidColorBrush(Color.FromRgb(0xA9, 0xA9, 0xA9));//DarkGray
                            break;
                    }
                }));
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// 收到GNSS接收机的回复数据
        /// </summary>
        /// <param name="data"></param>
        private void SetParmData(byte[] data)
        {
            // SetParmData finds the first ReplyHead marker, then the first ReplyEnd marker at or
            // after it, and passes the bytes from the head through the end of the end marker. For
            // example, with the head at 3, the end marker at 10 and ReplyEnd 2 bytes long, len is
            // 7 and GetRange(3, 9) passes bytes 3 to 11.
            if (data == null || data.Length == 0)
            {
                return;
            }
            int idx = Safe.ByteIndexOf(data, ComMsgTypes.ReplyHead, 0);
            int end = Safe.ByteIndexOf(data, ComMsgTypes.ReplyEnd, idx);
            int len = end - idx;
            // If either marker is missing, the frame holds no complete reply and nothing is
            // forwarded.
            if (idx < 0 || end < 0)
            {
                return;
            }
            if (idx + len > data.Length)
            {
                return;
            }
            // The bytes are copied into a List only because ReceiveData takes a List<byte>.
            // GetRange then cuts out the reply span.
            var bys = new List<byte>();
            bys.AddRange(data);
            myPageDevParm.ReceiveData(bys.GetRange(idx, len + ComMsgTypes.ReplyEnd.Length));
        }
        /// <summary>
        /// 收到GNSS接收机的回复数据
        /// </summary>
        /// <param name="data"></param>
        private void SetParmDataEx(byte[] data)
        {
            // Same extraction as SetParmData but with the ComMsgTypesEx markers and ReceiveDataEx.
            // ReceivedData queues both methods for every device-parameter frame, and each forwards
            // only a frame that contains its own markers.
            if (data == null || data.Length == 0)
            {
                return;
            }
            int idx = Safe.ByteIndexOf(data, ComMsgTypesEx.ReplyHead, 0);
            int end = Safe.ByteIndexOf(data, ComMsgTypesEx.ReplyEnd, idx);
            int len = end - idx;
            if (idx < 0 || end < 0)
            {
                return;
            }
            if (idx + len > data.Length)
            {
                return;
            }
            var bys = new List<byte>();
            bys.AddRange(data);
            myPageDevParm.ReceiveDataEx(bys.GetRange(idx, len + ComMsgTypesEx.ReplyEnd.Length));
        }
        /// <summary>
        /// 收到GNSS接收机的回复数据
        /// </summary>
        private void SetParmDataEx(byte[] data, UInt16 msgid, UInt16 boardid, UInt16 imuid)
        {
            // Routes a reply frame by its message id to the page that decodes it. Ids listed with
            // only a break (1, 259, 260, 262) and unknown ids are consumed without effect. Any
            // exception is swallowed so that one bad frame does not stop the frames queued after
            // it.
            if (data == null || data.Length == 0)
            {
                return;
            }
            try
            {
                List<byte> bys = new List<byte>();
                bys.AddRange(data);
                switch (msgid)
                {
                    case 1:
                        break;
                    case 2:
                        myPageImuParm.DecodeParameter(data);
                        break;
                    case 3:
                        myPageImuParm.DecodeParameter(data);
                        break;
                    case 4:
                        //标定状态
                        if (boardid == 0 && imuid == 0)
                            myPageImuCalibrate.DecodeParameter(data, msgid, 200, 1);
                        else
                            myPageAutoCalibrate.DecodeParameter(data, boardid, imuid);
                        break;
                    case 5:
                        if (boardid == 0 && imuid == 0)
                            myPageImuParm.DecodeParameter(data);
                        else
                            myPageAutoCalibrate.DecodeParameter(data, boardid, imuid);
                        break; 
                    case 100:
                        // For id 100 the board and IMU ids are read from the frame itself, bytes
                        // 6–7 and 8–9, in the machine's byte order. Only frames whose board id is
                        // 200 are passed on, and the rest are dropped.
                        UInt16 boardid1 = BitConverter.ToUInt16(data, 6);
                        UInt16 imuid1 = BitConverter.ToUInt16(data, 8);
                        if (boardid1 == 200)
                            //标定信息
                            myPageImuCalibrate.DecodeParameter(data, msgid, boardid1, imuid1);
                        break;
                    case 200:
                        //手动校准
                        myPageImuCalibrate.DecodeParameter(data, msgid, 200, 1);
                        break;
                    case 255:
                        // Ids 255 and 261 call the two DecodeGetSysState overloads, which read
                        // different frame layouts: numeric versions for 255, and byte-triplet
                        // versions with twelve-part serials for 261.
                        DecodeGetSysState(data, msgid);
                        break;
                    case 261:
                        DecodeGetSysState(data);
                        break;
                    case 30000:
                        myPageImuParm.DecodeParameter(data, msgid);
                        break;
                    case 30013:
                        // As with id 100, the board and IMU ids for id 30013 come from bytes 6–7
                        // and 8–9 of the frame and not from the event arguments.
                        var boardid2 = BitConverter.ToUInt16(data, 6);
                        var imuid2 = BitConverter.ToUInt16(data, 8);
                        myPageImuParm.DecodeParameter(data, msgid, boardid2, imuid2);
                        break;
                    case 256:
                        myPageImuParm.DecodeParameter(data);
                        break;
                    case 257:
                        myPageImuParm.DecodeParameter(data);
                        break;
                    case 258:
                    case 9:
                    case 264:
                        myPageImuParm.DecodeParameter(data);
                        break;
                    case 259:
                        break;
                    case 260:
                        break;
                    case 262:
                        break;
                    case 263:
                        // With zero ids the frame goes to the manual calibration page. Otherwise a
                        // new CalibrateInfo dialog decodes it and opens modally. ShowDialog runs a
                        // nested dispatcher loop, so frames queued meanwhile are still decoded
                        // while the dialog is open.
                        if (boardid == 0 && imuid == 0)
                        {
                            //标定信息
                            myPageImuCalibrate.DecodeParameter(data, msgid, 200, 1);
                        }
                        else
                        {
                            //标定参数信息
                            calibrateInfo = new CalibrateInfo();
                            calibrateInfo.DecodeCalibrate(data);
                            calibrateInfo.ShowDialog();
                        }
                        break;
                    default:

                        break;
                }
                bys.Clear();
                bys = null;
            }
            catch (Exception e1)
            {
            }
        }

        /// <summary>
        /// 收到数据事件
        /// </summary>
        /// <param name="e"></param>
        private void ReceivedData(SerialPortEvents e)
        {
            try
            {
                byte[] data = e.BufferData;
                // Queued with BeginInvoke, so frames are decoded on the UI thread one after
                // another. Device-parameter replies carry no message id; each of the two
                // handlers keeps only the frames with its own reply markers.
                if (e.MsgType == EvtMsgTypes.DevParm)
                {
                    // A device-parameter frame is queued to both extractors, and the method
                    // returns so the frame is not also sent through the id dispatcher.
                    this.Dispatcher.BeginInvoke(new ShowMsg(SetParmData), new object[] { data });
                    this.Dispatcher.BeginInvoke(new ShowMsg(SetParmDataEx), new object[] { data });
                    return;
                }
                // For other frames the ids are read from the event now and passed with the bytes,
                // so the queued call gets the values from the moment the frame arrived.
                this.Dispatcher.BeginInvoke(new ShowMsgEx(SetParmDataEx), new object[] { data, e.MsgID, e.BoardID, e.ImuID });
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(e1.Message);
            }
        }
        /// <summary>
        /// 收到数据事件
        /// </summary>
        /// <param name="e"></param>
        private void ReceiveTurntableData(SerialPortEvents e)
        {
            try
            {
                // Byte 9 is the table state. A 16-bit status word is read for the inner axis at
                // offset 23 (5*3+8) and for the outer axis at offset 43 (5*7+8). The page is
                // called directly from the event, without queuing on the Dispatcher.
                byte[] data = e.BufferData;
                turntableInformation.turntableState = data[9];
                turntableInformation.InaxleState = BitConverter.ToUInt16(data, 5 * 3 + 8);
                byte low, high;
                low = (byte)(turntableInformation.InaxleState & 0xFF);
                high = (byte)(turntableInformation.InaxleState >> 8);
                // The masks keep the bit's value rather than 0 or 1. For example, a word 0x20A0
                // has low byte 0xA0 and high byte 0x20, giving Enable 0x20, Arrive 0, Ok 0x80 and
                // Error 0x20 (bit 13 of the word). Readers should test for non-zero.
                turntableInformation.InaxleEnable = (byte)(low & 0x20);
                turntableInformation.InaxleArrive = (byte)(low & 0x40);
                turntableInformation.InaxleOk = (byte)(low & 0x80);
                turntableInformation.InaxleError = (byte)(high & 0x20);
                // The outer-axis word is split with the same masks as the inner one, so both axes
                // report their flags in the same form.
                turntableInformation.OutaxleState = BitConverter.ToUInt16(data, 5 * 7 + 8);
                low = (byte)(turntableInformation.OutaxleState & 0xFF);
                high = (byte)(turntableInformation.OutaxleState >> 8);
                turntableInformation.OutaxleEnable = (byte)(low & 0x20);
                turntableInformation.OutaxleArrive = (byte)(low & 0x40);
                turntableInformation.OutaxleOk = (byte)(low & 0x80);
                turntableInformation.OutaxleError = (byte)(high & 0x20);
                myPageAutoCalibrate.SetTurntableState(turntableInformation);
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// gnss导航数据更新事件
        /// </summary>
        /// <param name="e"></param>
        private void NavDataUpdate(SerialPortEvents e)
        {
            try
            {
                // BeginInvoke queues each sample, so samples are applied on the UI thread in the
                // order they arrived. The lambda captures e, and e.NavData is read when the queued
                // call runs.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetNavData(e.NavData);
                }));
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(e1.Message);
            }
        }
        /// <summary>
        /// 设置导航数据
        /// </summary>
        /// <param name="ndata"></param>
        private void SetNavData(GroupNavData ndata)
        {
            try
            {
                // Returning here also skips SetCurveData, so a paused display freezes the curves
                // as well as the labels and the map.
                if (!IsShowSerialMsg)
                {
                    return;
                }
                // Some labels show other quantities than their names: the velocity labels show
                // Acc_x/y/z, and gnssWeek, gnssSecond and txtSatellites show Gyro_x/y/z. Angles
                // and rates use four decimals and temperature two.
                gnssTime.Content = ndata.imuUs.ToString();
                txtYaw.Content = ndata.Yaw.ToString("f4");
                txtPitch.Content = ndata.Pitch.ToString("f4");
                txtRoll.Content = ndata.Roll.ToString("f4");
                // The side, top and back vehicle gauges each turn by one attitude angle: pitch,
                // yaw and roll.
                this.MyCarSide.Pitch = ndata.Pitch;
                this.MyCarTop.Yaw = ndata.Yaw;
                this.MyCarBack.Roll = ndata.Roll;
                txtVelocityE.Content = ndata.Acc_x.ToString("f4");
                txtVelocityN.Content = ndata.Acc_y.ToString("f4");
                txtVelocityU.Content = ndata.Acc_z.ToString("f4");
                gnssWeek.Content = ndata.Gyro_x.ToString("f4");
                gnssSecond.Content = ndata.Gyro_y.ToString("f4");
                txtSatellites.Content = ndata.Gyro_z.ToString("f4");
                txtTemp.Content = ndata.imuTemp.ToString("f2");
                AddMapRoute(Safe.ToDouble(ndata.Longitude), Safe.ToDouble(ndata.Latitude));
                //图表显示
            }
            catch (Exception e1)
            {
            }
            // This call is outside the try, so the curves still update when a label or map step
            // throws.
            SetCurveData(ndata);
        }

        public void Calibrate_Click(object sender, EventArgs e)
        {
        }

        private void Calibrate_Click(object sender, RoutedEventArgs e)
        {
            // Asks the device-parameter page to set its calibration value with an empty string.
            myPageDevParm.SetCalibrateVal(string.Empty);
        }

        public void btnShowSerialMsg_Click(object sender, RoutedEventArgs e)
        {
            // ShowMap calls this with null sender and null args to force playback mode: live
            // display off, playback on, and the button shows "data playback". A real click instead
            // toggles the live display.
            if (sender == null && e == null)
            {
                IsShowSerialMsg = false;
                IsShowPlayBack = true;
                btnShowSerialMsg.Content = ("数据回放");
                btnShowSerialMsg.ToolTip = "点击显示实时数据";
                btnShowSerialMsg.Foreground = new SolidColorBrush(Color.FromRgb(00, 00, 0x8B));//DarkBlue

                return;
            }
            // Turning live display back on while playback is active ends the replay. Clearing
            // isRunMapRoute makes the AddRouteByFile loop exit, MyBar stops, and the replayed
            // markers are removed. Turning it off only changes the button into its "paused" look.
            IsShowSerialMsg = !IsShowSerialMsg;
            if (IsShowSerialMsg)
            {
                btnShowSerialMsg.Content = ("实时数据");
                btnShowSerialMsg.ToolTip = "点击暂停";
                btnShowSerialMsg.Foreground = new SolidColorBrush(Color.FromRgb(0x2F, 0x4F, 0x4F));//DarkSlateGray

                if (IsShowPlayBack)
                {
                    IsShowPlayBack = false;
                    isRunMapRoute = false;
                    MyBar.IsPlay = false;
                    mh.Clear();
                }
            }
            else
            {
                btnShowSerialMsg.Content = ("暂  停");
                btnShowSerialMsg.ToolTip = "点击显示实时数据";
                btnShowSerialMsg.Foreground = new SolidColorBrush(Color.FromRgb(0x8B, 00, 00));//DarkRed
            }
        }

        public void ReloadColorBar()
        {
            // MyBar.Init rereads the colour-bar settings. A MarkerDot then takes the configured
            // map point size and colour.
            MyBar.Init();

            MarkerDot mdMarker = new MarkerDot();

            mdMarker.PointSize = cfg.MapPointSize;
            mdMarker.PointColor =  cfg.MapPointColor;
        }

        /// <summary>
        /// 添加地图上的轨迹点
        /// </summary>
        /// <param name="lng">经度</param>
        /// <param name="lat">纬度</param>
        private void AddMapRoute(double lng, double lat, int curIdx = 0, int lowerNum = 0, int upperNum = 0)
        {
            try
            {
                // A curIdx of 0 marks a live point. The index comes from mh, the bar maximum grows
                // by 1000 past the new index when needed (for example, index 1001 with MaxValue
                // 1000 gives 2001), and bounds left at 0 take the bar's LowerNum/UpperNum. Replay
                // passes its own index and bounds and skips this block.
                if (curIdx == 0)
                {
                    curIdx = mh.GetNewPointIndex();
                    // A fix of exactly (0,0) is treated as "no position" and is not drawn. The
                    // index has already been requested from mh by this point.
                    if (lat == 0 && lng == 0) { return; }

                    if (curIdx > MyBar.MaxValue)
                    {
                        MyBar.MaxValue = curIdx + 1000;
                    }
                    MyBar.CurrentValue = curIdx;
                    MyBar.IsPlay = true;
                    if (lowerNum == 0)
                    {
                        lowerNum = MyBar.LowerNum;
                    }
                    if (upperNum == 0)
                    {
                        upperNum = MyBar.UpperNum;
                    }
                }
                // Markers are placed only after Map_Loaded has given mh a map. SetCenter runs
                // first, so the view can pan before the point is added.
                if (mh.MyMap != null)
                {
                    //添加关键点图标、线
                    PointLatLng newPoint = new PointLatLng(lat, lng);
                    SetCenter(newPoint);
                    mh.AddRoute(newPoint, curIdx, lowerNum, upperNum);
                }
            }
            catch (Exception e1)
            { 
            }
        }

        /// <summary>
        /// isRunMapRoute is true while the AddRouteByFile loop is running. isStopMapRoute asks that
        /// loop to stop so ShowMap can start another file. NewInfo holds that next file until the
        /// loop ends.
        /// </summary>
        protected bool isRunMapRoute = false;
        protected bool isStopMapRoute = false;
        protected FileInfo NewInfo = null;
        /// <summary>
        /// 根据文件来添加轨迹
        /// </summary>
        /// <param name="info"></param>
        private void AddRouteByFile(FileInfo info)
        {
            try
            {
                // Clears earlier markers and sets the running flags before the file is read, so a
                // second ShowMap call made meanwhile sees a replay in progress.
                mh.Clear();
                isRunMapRoute = true;
                MyBar.IsPlay = true;
                DispatcherHelper.Delay(50);
                // The file is read once to count its lines for the progress bar, then read again
                // as a stream. For example, 10001 lines with pointNum 10 give a MaxValue of 1000.
                int allLine = File.ReadAllLines(info.FullName).Length;
                int curLine = 0;
                int pointNum = cfg.MapReplayPointNum;
                MyBar.MaxValue = allLine/ pointNum;
                MyBar.MinValue = 0;
                MyBar.CurrentValue = 0;
                using (StreamReader sr = File.OpenText(info.FullName))
                {
                    int idx = -1;
                    while (sr.EndOfStream == false)
                    {
                        // The loop stops when live display is switched on (isRunMapRoute or
                        // IsShowPlayBack cleared) or when ShowMap requests a stop.
                        if (!isRunMapRoute || !IsShowPlayBack || isStopMapRoute)
                            break;
                        // While the bar is paused, no line is read. The loop waits one replay
                        // interval and checks the flags again.
                        if (MyBar.IsPlay == false)
                        {
                            DispatcherHelper.Delay(cfg.MapReplayInterval);
                            continue;
                        }
                        var str = sr.ReadLine();
                        idx++;
                        if (idx == 0 || string.IsNullOrWhiteSpace(str) || idx % pointNum != 1 % pointNum)//跳过第一行和 空行和最大点数的倍数
                            continue;
                        var arrStr = str.Split(',');
                        // A usable line needs at least 12 comma-separated fields. Field 9 is
                        // longitude and field 10 is latitude.
                        if (arrStr == null || arrStr.Length < 12)
                        {
                            continue;
                        }
                        var longitude = Safe.ToDouble(arrStr[9]);
                        var latitude = Safe.ToDouble(arrStr[10]);
                        if (longitude ==0 && latitude == 0)
                            continue;
                            
                        // When the first data line is kept, the map zooms to 17 and centres on it.
                        // If that line is skipped, the view stays where it was.
                        if (idx == 1)
                        {
                            this.MainMap.Zoom = 17;
                            this.MainMap.Position = new PointLatLng(latitude, longitude);
                        }
                        curLine++;
                        // If the configured thinning changes during playback, the bar maximum is
                        // recomputed from the lines still unread. For example, with allLine 10001,
                        // idx 5001 and curLine 501, a new pointNum of 5 gives 501 + 5000/5 = 1501.
                        if (pointNum != cfg.MapReplayPointNum)
                        {
                            pointNum = cfg.MapReplayPointNum;
                            MyBar.MaxValue = curLine + (allLine-idx)/ pointNum;
                        }
                        // Keeps MaxValue at least curLine, so the bar position never goes past its
                        // maximum.
                        if (MyBar.MaxValue < curLine) MyBar.MaxValue = curLine;
                        MyBar.CurrentValue = curLine;
                        AddMapRoute(longitude, latitude, curLine, MyBar.LowerNum, MyBar.UpperNum);
                        DispatcherHelper.Delay(cfg.MapReplayInterval);
                    }
                    sr.Close();
                    isRunMapRoute = false;
                    MyBar.IsPlay = false;
                    // After a stop requested by ShowMap, the pending file is replayed at once,
                    // inside this call. Any other end, including switching back to live display,
                    // shows the "playback finished" message for this file.
                    if (isStopMapRoute)
                    {
                        isStopMapRoute = false;
                        if (NewInfo != null)
                        {
                            AddRouteByFile(NewInfo);
                            NewInfo = null;
                        }
                    }
                    else
                        MessageBox.Show("数据[" + info.Name + "]回放完毕");
                }
            }
            catch (Exception e1)
            { 
                // ShowMap reports the failure.
                throw;
            }
            finally
            {
                // Runs after a normal end and after an exception, so a failed replay does not
                // leave the flags saying a replay is still running.
                isRunMapRoute = false;
                MyBar.IsPlay = false;
            }
        }


        /// <summary>
        /// 设置中心
        /// </summary>
        /// <param name="nowPoint"></param>
        private void SetCenter(PointLatLng nowPoint)
        {
            // Follows the track only while map follow is on. The new point is converted to pixel
            // coordinates and compared with a border of 50 px at the left, right and top and 80 px
            // at the bottom.
            if (!MyBar.IsMapFollow)
                return;
            bool isMove = false;
            GPoint nowLocation = this.MainMap.FromLatLngToLocal(nowPoint);
            PointLatLng oldPoint = this.MainMap.Position;
            GPoint oldLocation = this.MainMap.FromLatLngToLocal(oldPoint);
            // Instead of centring on every point, the view shifts by a fixed step of 200 px (260
            // px downward) toward the edge being approached. For example, in an 800 px wide map a
            // point at x 770 is past 750, so the centre moves 200 px right and the point ends near
            // x 570. Both axes can shift in the same call.
            if (nowLocation.X < 50)
            {
                oldLocation.X -= 200;
                isMove = true;
            }
            if (nowLocation.X > this.MainMap.ActualWidth - 50)
            {
                oldLocation.X += 200;
                isMove = true;
            }
            if (nowLocation.Y < 50)
            {
                oldLocation.Y -= 200;
                isMove = true;
            }
            if (nowLocation.Y > this.MainMap.ActualHeight - 80)
            {
                oldLocation.Y += 260;
                isMove = true;
            }
            if (isMove)
            {
                 this.MainMap.Position = this.MainMap.FromLocalToLatLng((int)oldLocation.X, (int)oldLocation.Y);

            }
        }

        /// <summary>
        /// Entry point for replaying a file picked on the data page. It shows the map if it is
        /// hidden, forces playback mode, and clears frm1 through MenuChange(null), which also
        /// unchecks the menu buttons.
        /// </summary>
        public void ShowMap(FileInfo info)
        {
            try
            {
                if (GridMap.Visibility != Visibility.Visible)
                {
                    GridMap.Visibility = Visibility.Visible;
                    MainPanel.Visibility = Visibility.Hidden;
                    Map_Loaded();
                }
                if (IsShowSerialMsg)
                {
                    btnShowSerialMsg_Click(null, null);
                }
                IsShowPlayBack = true;
                MenuChange(null);
                // If a replay is running, this asks it to stop and waits 50 ms. If it has ended by
                // then, the file starts here; otherwise NewInfo is stored and the running loop
                // starts it when it ends.
                if (isRunMapRoute)
                {
                    isStopMapRoute = true;
                    DispatcherHelper.Delay(50);
                }
                if (!isRunMapRoute)
                {
                    NewInfo = null;
                    AddRouteByFile(info);
                }
                else
                    NewInfo = info;
            }
            catch (Exception e1)
            {
                // Exceptions rethrown by AddRouteByFile, such as read errors, end up here as a
                // warning dialog.
                System.Windows.MessageBox.Show("显示轨迹异常：" + e1.Message, "异常提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 设置曲线数据
        /// </summary>
        /// <param name="ndata"></param>
        private void SetCurveData(GroupNavData ndata)
        {
            try
            {
                // Each buffer is shifted one place left (Array.Copy handles the overlapping
                // range), and the new value goes into slot 999, so the oldest sample drops out.
                // For example, three samples after a reset sit in slots 997, 998 and 999 and the
                // rest stay zero.
                Array.Copy(data11, 1, data11, 0, data11.Length - 1);
                data11[data11.Length - 1] = ndata.Roll;
                Array.Copy(data12, 1, data12, 0, data12.Length - 1);
                data12[data12.Length - 1] = ndata.Pitch;
                Array.Copy(data13, 1, data13, 0, data13.Length - 1);
                data13[data13.Length - 1] = ndata.Yaw;
                Array.Copy(data21, 1, data21, 0, data21.Length - 1);
                data21[data21.Length - 1] = Safe.ToDouble(ndata.Longitude);
                Array.Copy(data22, 1, data22, 0, data22.Length - 1);
                data22[data22.Length - 1] = Safe.ToDouble(ndata.Latitude);
                Array.Copy(data23, 1, data23, 0, data23.Length - 1);
                data23[data23.Length - 1] = ndata.Altitude;
                Array.Copy(data31, 1, data31, 0, data31.Length - 1);
                data31[data31.Length - 1] = ndata.VelocityE;
                Array.Copy(data32, 1, data32, 0, data32.Length - 1);
                data32[data32.Length - 1] = ndata.VelocityN;
                Array.Copy(data33, 1, data33, 0, data33.Length - 1);
                data33[data33.Length - 1] = ndata.VelocityU;

                // The temperature buffer takes imuTemp only when GpsSatelNum is non-blank, and its
                // counter numIndex_41 advances only then, so it can fill more slowly than the
                // other buffers.
                if (!string.IsNullOrWhiteSpace(ndata.GpsSatelNum))
                {
                    Array.Copy(data41, 1, data41, 0, data41.Length - 1);
                    data41[data41.Length - 1] = Safe.ToDouble(ndata.imuTemp);
                    myPlot41.MaxRenderIndex = data41.Length - 1;
                    numIndex_41++;
                }

                Array.Copy(data42, 1, data42, 0, data42.Length - 1);
                // The position, attitude and heading states are offset by +0.2, +0.1 and −0.1 so
                // the four lines on wpfPlot42 do not lie on top of each other. GetValByName
                // removes these offsets when it shows the values.
                data42[data42.Length - 1] = ndata.SysStatusPos + .2;
                Array.Copy(data43, 1, data43, 0, data43.Length - 1);
                data43[data43.Length - 1] = ndata.SysStatusSpeed;
                Array.Copy(data44, 1, data44, 0, data44.Length - 1);
                data44[data44.Length - 1] = ndata.SysStatusAttitude + .1;
                Array.Copy(data45, 1, data45, 0, data45.Length - 1);
                data45[data45.Length - 1] = ndata.SysStatusHead - .1;

                // A baseline value is pushed only when Baseline is non-blank, which advances
                // numIndex_46 separately from numIndex.
                if (!string.IsNullOrWhiteSpace(ndata.Baseline))
                {
                    Array.Copy(data46, 1, data46, 0, data46.Length - 1);
                    data46[data46.Length - 1] = Safe.ToDouble(ndata.Baseline);
                    myPlot46.MaxRenderIndex = data46.Length - 1;
                    numIndex_46++;
                }

                Array.Copy(data51, 1, data51, 0, data51.Length - 1);
                data51[data51.Length - 1] = ndata.Gyro_x;
                Array.Copy(data52, 1, data52, 0, data52.Length - 1);
                data52[data52.Length - 1] = ndata.Gyro_y;
                Array.Copy(data53, 1, data53, 0, data53.Length - 1);
                data53[data53.Length - 1] = ndata.Gyro_z;
                Array.Copy(data61, 1, data61, 0, data61.Length - 1);
                data61[data61.Length - 1] = ndata.Acc_x;
                Array.Copy(data62, 1, data62, 0, data62.Length - 1);
                data62[data62.Length - 1] = ndata.Acc_y;
                Array.Copy(data63, 1, data63, 0, data63.Length - 1);
                data63[data63.Length - 1] = ndata.Acc_z;

                #region 优化执行 每1秒刷新，不要缓存过大
                // Redraws run at most about once a second or every 500 samples. Only the selected
                // tab is refit and refreshed; the buffers of the other tabs keep shifting and are
                // redrawn once their tab is selected and the next redraw comes due.
                if (numCount >= 500 || (tmpDateTime.AddSeconds(1) < DateTime.Now))
                {
                    myPlot11.MaxRenderIndex = data11.Length - 1;
                    myPlot12.MaxRenderIndex = data12.Length - 1;
                    myPlot13.MaxRenderIndex = data13.Length - 1;
                    myPlot21.MaxRenderIndex = data21.Length - 1;
                    myPlot22.MaxRenderIndex = data22.Length - 1;
                    myPlot23.MaxRenderIndex = data23.Length - 1;
                    myPlot31.MaxRenderIndex = data31.Length - 1;
                    myPlot32.MaxRenderIndex = data32.Length - 1;
                    myPlot33.MaxRenderIndex = data33.Length - 1;

                    myPlot42.MaxRenderIndex = data42.Length - 1;
                    myPlot43.MaxRenderIndex = data43.Length - 1;
                    myPlot44.MaxRenderIndex = data44.Length - 1;
                    myPlot45.MaxRenderIndex = data45.Length - 1;

                    myPlot51.MaxRenderIndex = data51.Length - 1;
                    myPlot52.MaxRenderIndex = data52.Length - 1;
                    myPlot53.MaxRenderIndex = data53.Length - 1;
                    myPlot61.MaxRenderIndex = data61.Length - 1;
                    myPlot62.MaxRenderIndex = data62.Length - 1;
                    myPlot63.MaxRenderIndex = data63.Length - 1;
                    if (this.ReportAtti.IsSelected)
                    {
                        SetAxisXY(data11, numIndex, wpfPlot11);
                        SetAxisXY(data12, numIndex, wpfPlot12);
                        SetAxisXY(data13, numIndex, wpfPlot13);
                        wpfPlot11.Refresh(false);
                        wpfPlot12.Refresh(false);
                        wpfPlot13.Refresh(false);
                    }
                    else if (this.ReportPos.IsSelected)
                    {
                        SetAxisXY(data21, numIndex, wpfPlot21);
                        SetAxisXY(data22, numIndex, wpfPlot22);
                        SetAxisXY(data23, numIndex, wpfPlot23);
                        wpfPlot21.Refresh(false);
                        wpfPlot22.Refresh(false);
                        wpfPlot23.Refresh(false);
                    }
                    else if (this.ReportSpeed.IsSelected)
                    {
                        SetAxisXY(data31, numIndex, wpfPlot31);
                        SetAxisXY(data32, numIndex, wpfPlot32);
                        SetAxisXY(data33, numIndex, wpfPlot33);
                        wpfPlot31.Refresh(false);
                        wpfPlot32.Refresh(false);
                        wpfPlot33.Refresh(false);
                    }
                    else if (this.ReportState.IsSelected)
                    {
                        // The state tab refits the Y range of temperature and baseline using their
                        // own counters. wpfPlot42 is refreshed with the axis limits it already
                        // has.
                        var limits = wpfPlot42.Plot.GetAxisLimits();
                        if (numIndex > limits.XMax)
                        {
                            var space = (limits.XMax - limits.XMin) / 10;
                        }
                        SetAxisXY(data41, numIndex_41, wpfPlot41);

                        SetAxisXY(data46, numIndex_46, wpfPlot43);
                        wpfPlot41.Refresh(false);
                        wpfPlot42.Refresh(false);
                        wpfPlot43.Refresh(false);
                    }
                    else if (this.ReportGyro.IsSelected)
                    {
                        SetAxisXY(data51, numIndex, wpfPlot51);
                        SetAxisXY(data52, numIndex, wpfPlot52);
                        SetAxisXY(data53, numIndex, wpfPlot53);
                        wpfPlot51.Refresh(false);
                        wpfPlot52.Refresh(false);
                        wpfPlot53.Refresh(false);
                    }
                    else if (this.ReportAcc.IsSelected)
                    {
                        SetAxisXY(data61, numIndex, wpfPlot61);
                        SetAxisXY(data62, numIndex, wpfPlot62);
                        SetAxisXY(data63, numIndex, wpfPlot63);
                        wpfPlot61.Refresh(false);
                        wpfPlot62.Refresh(false);
                        wpfPlot63.Refresh(false);
                    }
                    numCount = 0;
                    tmpDateTime = DateTime.Now;
                }
                #endregion
                // numIndex has no upper limit. Once it reaches 1000, wpfPlot_MouseMove treats the
                // whole buffer as real data.
                numIndex++;
                numCount++;
            }
            catch (Exception e1)
            {
            }
        }

        /// <summary>
        /// 设置曲线数据﹑－－－ 刷新特别慢的方法
        /// </summary>
        /// <param name="ndata"></param>
        private void SetCurveData_Past(GroupNavData ndata)
        {
            try
            {
                // SetCurveData_Past writes each sample at position numIndex rather than shifting,
                // so the trace grows left to right and MaxRenderIndex follows numIndex. It relies
                // on the buffers having enough slots, as sized by the ResetCurveVar methods.
                dataX[numIndex] = ndata.gnssMillis;
                data11[numIndex] = ndata.Roll;
                data12[numIndex] = ndata.Pitch;
                data13[numIndex] = ndata.Yaw;
                data21[numIndex] = Safe.ToDouble(ndata.Longitude);
                data22[numIndex] = Safe.ToDouble(ndata.Latitude);
                data23[numIndex] = ndata.Altitude;
                data31[numIndex] = ndata.VelocityE;
                data32[numIndex] = ndata.VelocityN;
                data33[numIndex] = ndata.VelocityU;

                if (!string.IsNullOrWhiteSpace(ndata.GpsSatelNum))
                {
                    dataX41[numIndex_41] = ndata.gnssMillis;
                    data41[numIndex_41] = Safe.ToInt(ndata.GpsSatelNum);
                    myPlot41.MaxRenderIndex = numIndex_41;
                    numIndex_41++;
                }

                data42[numIndex] = ndata.SysStatusPos + .2;
                data43[numIndex] = ndata.SysStatusSpeed;
                data44[numIndex] = ndata.SysStatusAttitude + .1;
                data45[numIndex] = ndata.SysStatusHead - .1;

                if (!string.IsNullOrWhiteSpace(ndata.Baseline))
                {
                    dataX41[numIndex_46] = ndata.gnssMillis;
                    data46[numIndex_46] = Safe.ToDouble(ndata.Baseline);
                    myPlot46.MaxRenderIndex = numIndex_46;
                    numIndex_46++;
                }

                data51[numIndex] = ndata.Gyro_x;
                data52[numIndex] = ndata.Gyro_y;
                data53[numIndex] = ndata.Gyro_z;
                data61[numIndex] = ndata.Acc_x;
                data62[numIndex] = ndata.Acc_y;
                data63[numIndex] = ndata.Acc_z;

                // Same pacing as SetCurveData: a redraw after 500 samples or after more than one
                // second.
                if (numCount >= 500 || (tmpDateTime.AddSeconds(1) < DateTime.Now))
                {
                    myPlot11.MaxRenderIndex = numIndex;
                    myPlot12.MaxRenderIndex = numIndex;
                    myPlot13.MaxRenderIndex = numIndex;
                    myPlot21.MaxRenderIndex = numIndex;
                    myPlot22.MaxRenderIndex = numIndex;
                    myPlot23.MaxRenderIndex = numIndex;
                    myPlot31.MaxRenderIndex = numIndex;
                    myPlot32.MaxRenderIndex = numIndex;
                    myPlot33.MaxRenderIndex = numIndex;

                    myPlot42.MaxRenderIndex = numIndex;
                    myPlot43.MaxRenderIndex = numIndex;
                    myPlot44.MaxRenderIndex = numIndex;
                    myPlot45.MaxRenderIndex = numIndex;

                    myPlot51.MaxRenderIndex = numIndex;
                    myPlot52.MaxRenderIndex = numIndex;
                    myPlot53.MaxRenderIndex = numIndex;
                    myPlot61.MaxRenderIndex = numIndex;
                    myPlot62.MaxRenderIndex = numIndex;
                    myPlot63.MaxRenderIndex = numIndex;
                    if (this.ReportAtti.IsSelected)
                    {
                        SetAxisXY(data11, numIndex, wpfPlot11);
                        SetAxisXY(data12, numIndex, wpfPlot12);
                        SetAxisXY(data13, numIndex, wpfPlot13);
                        wpfPlot11.Refresh(false);
                        wpfPlot12.Refresh(false);
                        wpfPlot13.Refresh(false);
                    }
                    else if (this.ReportPos.IsSelected)
                    {
                        SetAxisXY(data21, numIndex, wpfPlot21);
                        SetAxisXY(data22, numIndex, wpfPlot22);
                        SetAxisXY(data23, numIndex, wpfPlot23);
                        wpfPlot21.Refresh(false);
                        wpfPlot22.Refresh(false);
                        wpfPlot23.Refresh(false);
                    }
                    else if (this.ReportSpeed.IsSelected)
                    {
                        SetAxisXY(data31, numIndex, wpfPlot31);
                        SetAxisXY(data32, numIndex, wpfPlot32);
                        SetAxisXY(data33, numIndex, wpfPlot33);
                        wpfPlot31.Refresh(false);
                        wpfPlot32.Refresh(false);
                        wpfPlot33.Refresh(false);
                    }
                    else if (this.ReportState.IsSelected)
                    {
                        // On the state tab, once numIndex passes the right edge, the X range is
                        // extended by a tenth of its width. For example, limits 0..1000 with
                        // numIndex 1001 become 0..1101.
                        var limits = wpfPlot42.Plot.GetAxisLimits();
                        if (numIndex > limits.XMax)
                        {
                            var space = (limits.XMax - limits.XMin) / 10;
                            wpfPlot42.Plot.SetAxisLimitsX(limits.XMin, numIndex + space);
                        }
                        SetAxisXY(data41, numIndex_41, wpfPlot41);


                        SetAxisXY(data46, numIndex_46, wpfPlot43);
                        wpfPlot41.Refresh(false);
                        wpfPlot42.Refresh(false);
                        wpfPlot43.Refresh(false);
                    }
                    else if (this.ReportGyro.IsSelected)
                    {
                        SetAxisXY(data51, numIndex, wpfPlot51);
                        SetAxisXY(data52, numIndex, wpfPlot52);
                        SetAxisXY(data53, numIndex, wpfPlot53);
                        wpfPlot51.Refresh(false);
                        wpfPlot52.Refresh(false);
                        wpfPlot53.Refresh(false);
                    }
                    else if (this.ReportAcc.IsSelected)
                    {
                        SetAxisXY(data61, numIndex, wpfPlot61);
                        SetAxisXY(data62, numIndex, wpfPlot62);
                        SetAxisXY(data63, numIndex, wpfPlot63);
                        wpfPlot61.Refresh(false);
                        wpfPlot62.Refresh(false);
                        wpfPlot63.Refresh(false);
                    }
                    numCount = 0;
                    tmpDateTime = DateTime.Now;
                }
                numIndex++;
                numCount++;
            }
            catch (Exception e)
            {

            }
        }

        private void SetAxisXY(double[] mydata, int myIdx, ScottPlot.WpfPlot myWpfPlot)
        {
            // Fits the Y axis to the whole buffer: from the minimum up to the maximum plus a tenth
            // of the span. For example, a buffer with minimum −2 and maximum 8 gets −2..9.
            // Unfilled zero slots count too, so a signal of constant 5 still shows 0..5.5 until
            // the buffer has filled.
            var limits = myWpfPlot.Plot.GetAxisLimits();
            if (myIdx > limits.XMax)
            {
                var space = (limits.XMax - limits.XMin) / 10;
            }
            var day = mydata.ToList();
            var dayMax = day.Max() + (day.Max() - day.Min()) / 10;
            var dayMin = day.Min();
            myWpfPlot.Plot.SetAxisLimitsY(dayMin, dayMax);
        }

        /// <summary>
        /// 重置曲线
        /// </summary>
        public bool ResetCurveVar(int numLen = 0)
        {
            // With numLen 0 the arrays are set to null first, and Array.Resize then creates fresh
            // zeroed arrays of 1000 slots and the counter goes back to 0. With a positive numLen
            // the buffers grow to numLen + 1000 slots and keep their contents; for example, 500
            // gives 1500 slots.
            bool retflag = false;
            int len = numLen + 1000;
            if (numLen == 0)
            {
                this.numIndex = 0;
                this.dataX = null;
                this.data11 = null;
                this.data12 = null;
                this.data13 = null;
                this.data21 = null;
                this.data22 = null;
                this.data23 = null;
                this.data31 = null;
                this.data32 = null;
                this.data33 = null;
                this.data42 = null;
                this.data43 = null;
                this.data44 = null;
                this.data45 = null;
                this.data51 = null;
                this.data52 = null;
                this.data53 = null;
                this.data61 = null;
                this.data62 = null;
                this.data63 = null;
            }
            try
            {
                // Array.Resize allocates a new array, so the SignalPlots below must be created
                // again. A signal bound to the old array would stop showing new samples.
                Array.Resize(ref dataX, len);
                Array.Resize(ref data11, len);
                Array.Resize(ref data12, len);
                Array.Resize(ref data13, len);
                Array.Resize(ref data21, len);
                Array.Resize(ref data22, len);
                Array.Resize(ref data23, len);
                Array.Resize(ref data31, len);
                Array.Resize(ref data32, len);
                Array.Resize(ref data33, len);
                Array.Resize(ref data42, len);
                Array.Resize(ref data43, len);
                Array.Resize(ref data44, len);
                Array.Resize(ref data45, len);
                Array.Resize(ref data51, len);
                Array.Resize(ref data52, len);
                Array.Resize(ref data53, len);
                Array.Resize(ref data61, len);
                Array.Resize(ref data62, len);
                Array.Resize(ref data63, len);

                // The current limits are saved before Clear, so a resize that keeps data can
                // restore the user's zoom afterwards.
                var oldAxisLimit11 = wpfPlot11.Plot.GetAxisLimits();
                var oldAxisLimit12 = wpfPlot12.Plot.GetAxisLimits();
                var oldAxisLimit13 = wpfPlot13.Plot.GetAxisLimits();
                var oldAxisLimit21 = wpfPlot21.Plot.GetAxisLimits();
                var oldAxisLimit22 = wpfPlot22.Plot.GetAxisLimits();
                var oldAxisLimit23 = wpfPlot23.Plot.GetAxisLimits();
                var oldAxisLimit31 = wpfPlot31.Plot.GetAxisLimits();
                var oldAxisLimit32 = wpfPlot32.Plot.GetAxisLimits();
                var oldAxisLimit33 = wpfPlot33.Plot.GetAxisLimits();
                var oldAxisLimit42 = wpfPlot42.Plot.GetAxisLimits();
                var oldAxisLimit51 = wpfPlot51.Plot.GetAxisLimits();
                var oldAxisLimit52 = wpfPlot52.Plot.GetAxisLimits();
                var oldAxisLimit53 = wpfPlot53.Plot.GetAxisLimits();
                var oldAxisLimit61 = wpfPlot61.Plot.GetAxisLimits();
                var oldAxisLimit62 = wpfPlot62.Plot.GetAxisLimits();
                var oldAxisLimit63 = wpfPlot63.Plot.GetAxisLimits();


                // The temperature and baseline plots (wpfPlot41, wpfPlot43) are left alone here;
                // ResetCurveVar41 and ResetCurveVar46 own them.
                wpfPlot11.Plot.Clear();
                wpfPlot12.Plot.Clear();
                wpfPlot13.Plot.Clear();
                wpfPlot21.Plot.Clear();
                wpfPlot22.Plot.Clear();
                wpfPlot23.Plot.Clear();
                wpfPlot31.Plot.Clear();
                wpfPlot32.Plot.Clear();
                wpfPlot33.Plot.Clear();
                wpfPlot42.Plot.Clear();
                wpfPlot51.Plot.Clear();
                wpfPlot52.Plot.Clear();
                wpfPlot53.Plot.Clear();
                wpfPlot61.Plot.Clear();
                wpfPlot62.Plot.Clear();
                wpfPlot63.Plot.Clear();

                myPlot11 = wpfPlot11.Plot.AddSignal(data11);
                myPlot12 = wpfPlot12.Plot.AddSignal(data12);
                myPlot13 = wpfPlot13.Plot.AddSignal(data13);
                myPlot21 = wpfPlot21.Plot.AddSignal(data21);
                myPlot22 = wpfPlot22.Plot.AddSignal(data22);
                myPlot23 = wpfPlot23.Plot.AddSignal(data23);
                myPlot31 = wpfPlot31.Plot.AddSignal(data31);
                myPlot32 = wpfPlot32.Plot.AddSignal(data32);
                myPlot33 = wpfPlot33.Plot.AddSignal(data33);

                // The four state signals (position, speed, attitude, heading) share wpfPlot42,
                // each with its own colour and legend label.
                myPlot42 = wpfPlot42.Plot.AddSignal(data42);
                myPlot43 = wpfPlot42.Plot.AddSignal(data43);
                myPlot44 = wpfPlot42.Plot.AddSignal(data44);
                myPlot45 = wpfPlot42.Plot.AddSignal(data45);

                myPlot51 = wpfPlot51.Plot.AddSignal(data51);
                myPlot52 = wpfPlot52.Plot.AddSignal(data52);
                myPlot53 = wpfPlot53.Plot.AddSignal(data53);

                myPlot61 = wpfPlot61.Plot.AddSignal(data61);
                myPlot62 = wpfPlot62.Plot.AddSignal(data62);
                myPlot63 = wpfPlot63.Plot.AddSignal(data63);

                // MaxRenderIndex starts at the sample count, so after a full reset nothing is
                // drawn. SetCurveData then raises it to the last slot as samples arrive.
                myPlot11.MaxRenderIndex = numIndex;
                myPlot12.MaxRenderIndex = numIndex;
                myPlot13.MaxRenderIndex = numIndex;
                myPlot21.MaxRenderIndex = numIndex;
                myPlot22.MaxRenderIndex = numIndex;
                myPlot23.MaxRenderIndex = numIndex;
                myPlot31.MaxRenderIndex = numIndex;
                myPlot32.MaxRenderIndex = numIndex;
                myPlot33.MaxRenderIndex = numIndex;

                myPlot42.MaxRenderIndex = numIndex;
                myPlot43.MaxRenderIndex = numIndex;
                myPlot44.MaxRenderIndex = numIndex;
                myPlot45.MaxRenderIndex = numIndex;

                myPlot51.MaxRenderIndex = numIndex;
                myPlot52.MaxRenderIndex = numIndex;
                myPlot53.MaxRenderIndex = numIndex;
                myPlot61.MaxRenderIndex = numIndex;
                myPlot62.MaxRenderIndex = numIndex;
                myPlot63.MaxRenderIndex = numIndex;

                myPlot42.Label = "位置";
                myPlot43.Label = "速度";
                myPlot44.Label = "姿态";
                myPlot45.Label = "航向";
                wpfPlot42.Plot.Legend().FontSize = 10;
                myPlot42.Color = System.Drawing.Color.Red;
                myPlot43.Color = System.Drawing.Color.Green;
                myPlot44.Color = System.Drawing.Color.RoyalBlue;
                myPlot45.Color = System.Drawing.Color.Orange;

                if (numLen == 0)
                {
                    
                    // After a full reset, X runs from −1 to the buffer length (1000) and each
                    // quantity gets a fixed starting Y range. SetAxisXY replaces these Y ranges at
                    // the next redraw.
                    wpfPlot11.Plot.SetAxisLimits(-1, dataX.Length, 0, 50);
                    wpfPlot12.Plot.SetAxisLimits(-1, dataX.Length, 0, 150);
                    wpfPlot13.Plot.SetAxisLimits(-1, dataX.Length, 0, 90);
                    wpfPlot21.Plot.SetAxisLimits(-1, dataX.Length, 113, 114);
                    wpfPlot22.Plot.SetAxisLimits(-1, dataX.Length, 21, 25);
                    wpfPlot23.Plot.SetAxisLimits(-1, dataX.Length, 0, 30);
                    wpfPlot31.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);
                    wpfPlot32.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);
                    wpfPlot33.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);
                    wpfPlot42.Plot.SetAxisLimits(-1, dataX.Length, -0.5, 1.5);
                    wpfPlot51.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);
                    wpfPlot52.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);
                    wpfPlot53.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);
                    wpfPlot61.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);
                    wpfPlot62.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);
                    wpfPlot63.Plot.SetAxisLimits(-1, dataX.Length, -10, 10);

                    wpfPlot11.Refresh(false);
                    wpfPlot12.Refresh(false);
                    wpfPlot13.Refresh(false);
                    wpfPlot21.Refresh(false);
                    wpfPlot22.Refresh(false);
                    wpfPlot23.Refresh(false);
                    wpfPlot31.Refresh(false);
                    wpfPlot32.Refresh(false);
                    wpfPlot33.Refresh(false);
                    wpfPlot42.Refresh(false);
                    wpfPlot51.Refresh(false);
                    wpfPlot52.Refresh(false);
                    wpfPlot53.Refresh(false);
                    wpfPlot61.Refresh(false);
                    wpfPlot62.Refresh(false);
                    wpfPlot63.Refresh(false);
                }
                else
                {
                    // When the buffers grow, the saved limits are restored and no refresh is made,
                    // so the plot looks the same until the next redraw.
                    wpfPlot11.Plot.SetAxisLimits(oldAxisLimit11.XMin, oldAxisLimit11.XMax, oldAxisLimit11.YMin, oldAxisLimit11.YMax);
                    wpfPlot12.Plot.SetAxisLimits(oldAxisLimit12.XMin, oldAxisLimit12.XMax, oldAxisLimit12.YMin, oldAxisLimit12.YMax);
                    wpfPlot13.Plot.SetAxisLimits(oldAxisLimit13.XMin, oldAxisLimit13.XMax, oldAxisLimit13.YMin, oldAxisLimit13.YMax);
                    wpfPlot21.Plot.SetAxisLimits(oldAxisLimit21.XMin, oldAxisLimit21.XMax, oldAxisLimit21.YMin, oldAxisLimit21.YMax);
                    wpfPlot22.Plot.SetAxisLimits(oldAxisLimit22.XMin, oldAxisLimit22.XMax, oldAxisLimit22.YMin, oldAxisLimit22.YMax);
                    wpfPlot23.Plot.SetAxisLimits(oldAxisLimit23.XMin, oldAxisLimit23.XMax, oldAxisLimit23.YMin, oldAxisLimit23.YMax);
                    wpfPlot31.Plot.SetAxisLimits(oldAxisLimit31.XMin, oldAxisLimit31.XMax, oldAxisLimit31.YMin, oldAxisLimit31.YMax);
                    wpfPlot32.Plot.SetAxisLimits(oldAxisLimit32.XMin, oldAxisLimit32.XMax, oldAxisLimit32.YMin, oldAxisLimit32.YMax);
                    wpfPlot33.Plot.SetAxisLimits(oldAxisLimit33.XMin, oldAxisLimit33.XMax, oldAxisLimit33.YMin, oldAxisLimit33.YMax);
                    wpfPlot42.Plot.SetAxisLimits(oldAxisLimit42.XMin, oldAxisLimit42.XMax, oldAxisLimit42.YMin, oldAxisLimit42.YMax);
                    wpfPlot51.Plot.SetAxisLimits(oldAxisLimit51.XMin, oldAxisLimit51.XMax, oldAxisLimit51.YMin, oldAxisLimit51.YMax);
                    wpfPlot52.Plot.SetAxisLimits(oldAxisLimit52.XMin, oldAxisLimit52.XMax, oldAxisLimit52.YMin, oldAxisLimit52.YMax);
                    wpfPlot53.Plot.SetAxisLimits(oldAxisLimit53.XMin, oldAxisLimit53.XMax, oldAxisLimit53.YMin, oldAxisLimit53.YMax);
                    wpfPlot61.Plot.SetAxisLimits(oldAxisLimit61.XMin, oldAxisLimit61.XMax, oldAxisLimit61.YMin, oldAxisLimit61.YMax);
                    wpfPlot62.Plot.SetAxisLimits(oldAxisLimit62.XMin, oldAxisLimit62.XMax, oldAxisLimit62.YMin, oldAxisLimit62.YMax);
                    wpfPlot63.Plot.SetAxisLimits(oldAxisLimit63.XMin, oldAxisLimit63.XMax, oldAxisLimit63.YMin, oldAxisLimit63.YMax);
                }
                retflag = true;
            }
            catch (Exception e1)
            {
                retflag = false;
            }
            // Returns true if every step succeeded and false if any of them threw; a partial
            // update is not rolled back.
            return retflag;
        }

        /// <summary>
        /// 重置曲线x轴坐标，从0开始计数
        /// </summary>
        /// <param name="numLen"></param>
        /// <returns></returns>
        public bool ResetCurveVar41(int numLen = 0)
        {
            // Same reset as ResetCurveVar, but only for the temperature buffer and wpfPlot41. A
            // full reset sets the default range X −1..1000, Y −1..30.
            bool retflag = false;
            int len = numLen + 1000;
            if (numLen == 0)
            {
                this.numIndex_41 = 0;
                this.dataX41 = null;
                this.data41 = null;
            }
            try
            {
                Array.Resize(ref dataX41, len);
                Array.Resize(ref data41, len);

                var oldAxisLimit41 = wpfPlot41.Plot.GetAxisLimits();
                wpfPlot41.Plot.Clear();
                myPlot41 = wpfPlot41.Plot.AddSignal(data41);
                myPlot41.MaxRenderIndex = numIndex_41;
                if (numLen == 0)
                {
                    wpfPlot41.Plot.SetAxisLimits(-1, dataX41.Length, -1, 30);
                    wpfPlot41.Refresh(false);
                }
                else
                {
                    wpfPlot41.Plot.SetAxisLimits(oldAxisLimit41.XMin, oldAxisLimit41.XMax, oldAxisLimit41.YMin, oldAxisLimit41.YMax);
                }
                retflag = true;
            }
            catch (Exception e1)
            {
                retflag = false;
            }
            return retflag;
        }

        /// <summary>
        /// 重置曲线
        /// </summary>
        /// <param name="numLen"></param>
        /// <returns></returns>
        public bool ResetCurveVar46(int numLen = 0)
        {
            // Same reset for the baseline buffer, which is drawn on the control wpfPlot43 (not on
            // myPlot43), with the same default range.
            bool retflag = false;
            int len = numLen + 1000;
            if (numLen == 0)
            {
                this.numIndex_46 = 0;
                this.dataX46 = null;
                this.data46 = null;
            }
            try
            {
                Array.Resize(ref dataX46, len);
                Array.Resize(ref data46, len);

                var oldAxisLimit46 = wpfPlot43.Plot.GetAxisLimits();
                wpfPlot43.Plot.Clear();
                myPlot46 = wpfPlot43.Plot.AddSignal(data46);
                myPlot46.MaxRenderIndex = numIndex_46;
                if (numLen == 0)
                {
                    wpfPlot43.Plot.SetAxisLimits(-1, dataX46.Length, -1, 30);
                    wpfPlot43.Refresh(false);
                }
                else
                {
                    wpfPlot43.Plot.SetAxisLimits(oldAxisLimit46.XMin, oldAxisLimit46.XMax, oldAxisLimit46.YMin, oldAxisLimit46.YMax);
                }
                retflag = true;
            }
            catch (Exception e1)
            {
                retflag = false;
            }
            return retflag;
        }

        /// <summary>
        /// Remember the plot and sample the popup last showed. When the hovered plot or sample
        /// changes, the popup is closed before it opens again with the new text.
        /// </summary>
        private int oldPlotIdx = -1;
        private string oldPlotName = string.Empty;
        private PlotValText GetValByName(string oName, int oIdx)
        {
            PlotValText ret = new PlotValText();
            // Indexes above 999 are clamped to the last slot of a 1000-slot buffer, so hovering
            // past the end shows the newest sample.
            oIdx = oIdx > 999 ? 999 : oIdx;  //1000点时为999
            try
            {
                // Maps the hovered control's name to its value and to a text listing the related
                // values of its group. An unknown name returns an empty PlotValText. An exception
                // returns whatever had been filled in so far.
                switch (oName)
                {
                    case "wpfPlot11":
                        ret.Value = data11[oIdx];
                        ret.Text = "序号：" + oIdx.ToString()+", 横滚角：" + data11[oIdx].ToString() + ", 俯仰角：" + data12[oIdx].ToString() + ", 航向角：" + data13[oIdx].ToString();
                        break;
                    case "wpfPlot12":
                        ret.Value = data12[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 横滚角：" + data11[oIdx].ToString() + ", 俯仰角：" + data12[oIdx].ToString() + ", 航向角：" + data13[oIdx].ToString();
                        break;
                    case "wpfPlot13":
                        ret.Value = data13[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 横滚角：" + data11[oIdx].ToString() + ", 俯仰角：" + data12[oIdx].ToString() + ", 航向角：" + data13[oIdx].ToString();
                        break;
                    case "wpfPlot21":
                        ret.Value = data21[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 经度：" + data21[oIdx].ToString() + ", 纬度：" + data22[oIdx].ToString() + ", 高度：" + data23[oIdx].ToString();
                        break;
                    case "wpfPlot22":
                        ret.Value = data22[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 经度：" + data21[oIdx].ToString() + ", 纬度：" + data22[oIdx].ToString() + ", 高度：" + data23[oIdx].ToString();
                        break;
                    case "wpfPlot23":
                        ret.Value = data23[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 经度：" + data21[oIdx].ToString() + ", 纬度：" + data22[oIdx].ToString() + ", 高度：" + data23[oIdx].ToString();
                        break;
                    case "wpfPlot31":
                        ret.Value = data31[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 东向速度：" + data31[oIdx].ToString() + ", 北向速度：" + data32[oIdx].ToString() + ", 天向速度：" + data33[oIdx].ToString();
                        break;
                    case "wpfPlot32":
                        ret.Value = data32[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 东向速度：" + data31[oIdx].ToString() + ", 北向速度：" + data32[oIdx].ToString() + ", 天向速度：" + data33[oIdx].ToString();
                        break;
                    case "wpfPlot33":
                        ret.Value = data33[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 东向速度：" + data31[oIdx].ToString() + ", 北向速度：" + data32[oIdx].ToString() + ", 天向速度：" + data33[oIdx].ToString();
                        break;
                    case "wpfPlot41":
                        ret.Value = data41[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 温度：" + data41[oIdx].ToString();
                        break;
                    case "wpfPlot42":
                        ret.Value = data42[oIdx];
                        // Removes the display offsets added in SetCurveData, so the popup shows
                        // the raw position, attitude and heading states.
                        ret.Text = "序号：" + oIdx.ToString() + ", 位置：" + (data42[oIdx]-.2).ToString() + ", 速度：" + data43[oIdx].ToString() + ", 姿态：" + (data44[oIdx]-.1).ToString() + ", 航向：" + (data45[oIdx]+.1).ToString();
                        break;
                    case "wpfPlot43":
                        ret.Value = data46[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", 基线长度：" + data46[oIdx].ToString();
                        break;
                    case "wpfPlot51":
                        ret.Value = data51[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", X：" + data51[oIdx].ToString() + ", Y：" + data52[oIdx].ToString() + ", Z：" + data53[oIdx].ToString();
                        break;
                    case "wpfPlot52":
                        ret.Value = data52[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", X：" + data51[oIdx].ToString() + ", Y：" + data52[oIdx].ToString() + ", Z：" + data53[oIdx].ToString();
                        break;
                    case "wpfPlot53":
                        ret.Value = data53[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", X：" + data51[oIdx].ToString() + ", Y：" + data52[oIdx].ToString() + ", Z：" + data53[oIdx].ToString();
                        break;
                    case "wpfPlot61":
                        ret.Value = data61[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", X：" + data61[oIdx].ToString() + ", Y：" + data62[oIdx].ToString() + ", Z：" + data63[oIdx].ToString();
                        break;
                    case "wpfPlot62":
                        ret.Value = data62[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", X：" + data61[oIdx].ToString() + ", Y：" + data62[oIdx].ToString() + ", Z：" + data63[oIdx].ToString();
                        break;
                    case "wpfPlot63":
                        ret.Value = data63[oIdx];
                        ret.Text = "序号：" + oIdx.ToString() + ", X：" + data61[oIdx].ToString() + ", Y：" + data62[oIdx].ToString() + ", Z：" + data63[oIdx].ToString();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e1)
            {
            }
            return ret;
        }

        private void wpfPlot_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ScottPlot.WpfPlot myPlot = (ScottPlot.WpfPlot)sender;
            (double mouseX, double mouseY) = myPlot.GetMouseCoordinates();
            // The mouse X is rounded to the nearest buffer slot; for example, 500.4 becomes slot
            // 500.
            int idx = (int)Math.Round(mouseX, 0);
            // Samples enter the 1000-point buffers at the right end, so n samples fill slots
            // 1000 - n to 999. No popup appears left of the first sample or right of the latest
            // one. Temperature and baseline are bounded by their own counters.
            if (idx < 0 || idx > 999 || idx < 1000 - numIndex || (myPlot.Name == "wpfPlot41" && idx < 1000 - numIndex_41)
                                          || (myPlot.Name == "wpfPlot43" && idx < 1000 - numIndex_46))
            {
                PlotPop1.IsOpen = false;
                // While the popup is hidden, its text holds the raw index.
                myPopupTxt1.Text = idx.ToString();
                return;
            }
            var pot = GetValByName(myPlot.Name, idx);
            double valY1 = pot.Value;
            double pixelY = myPlot.Plot.GetPixelY(valY1);
            double pixelY2 = myPlot.Plot.GetPixelY(mouseY);
            double pixelX = myPlot.Plot.GetPixelX(idx);
            // The popup appears only when the mouse is within 16 px horizontally of the sample
            // and, except on wpfPlot42, within 16 px vertically of its value. On wpfPlot42 any
            // height counts, because four offset lines share that plot.
            if (Math.Abs(myPlot.Plot.GetPixelX(mouseX) - pixelX) < 16)
            {
                if (myPlot.Name == "wpfPlot42" || Math.Abs(pixelY2 - pixelY) < 16)
                {
                    if (oldPlotName != myPlot.Name || oldPlotIdx != idx)
                    {
                        PlotPop1.IsOpen = false;
                    }
                    // Each ", "-separated item of the text is put on its own line in the popup.
                    myPopupTxt1.Text = pot.Text.Replace(", ","\r\n");
                    PlotPop1.IsOpen = true;
                    oldPlotIdx = idx;
                    oldPlotName = myPlot.Name;
                }
            }
        }

        private void wpfPlot_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {

            PlotPop1.IsOpen = false;
        }

        private void AxesChanged(object sender, EventArgs e)
        {
            // When one plot of the selected tab is panned or zoomed, its X range is copied to the
            // other two plots of that tab. Their AxesChanged events are switched off while each
            // one is updated, so the change does not fire this handler again and loop between the
            // plots.
            var myWpfPlot = (ScottPlot.WpfPlot)sender;
            var limits = myWpfPlot.Plot.GetAxisLimits(0, 0);
            if (this.ReportAtti.IsSelected)
            {
                WpfPlots = new ScottPlot.WpfPlot[] { this.wpfPlot11, this.wpfPlot12, this.wpfPlot13 };
            }
            else if (this.ReportPos.IsSelected)
            {
                WpfPlots = new ScottPlot.WpfPlot[] { wpfPlot21, wpfPlot22, wpfPlot23 };
            }
            else if (this.ReportSpeed.IsSelected)
            {
                WpfPlots = new ScottPlot.WpfPlot[] { wpfPlot31, wpfPlot32, wpfPlot33 };
            }
            else if (this.ReportState.IsSelected)
            {
                return;//1组数据不做同步处理
            }
            else if (this.ReportGyro.IsSelected)
            {
                WpfPlots = new ScottPlot.WpfPlot[] { wpfPlot51, wpfPlot52, wpfPlot53 };
            }
            else if (this.ReportAcc.IsSelected)
            {
                WpfPlots = new ScottPlot.WpfPlot[] { wpfPlot61, wpfPlot62, wpfPlot63 };
            }
            else
                return;

            foreach (var item in WpfPlots)
            {
                if (item != myWpfPlot)
                {
                    item.Configuration.AxesChangedEventEnabled = false;
                    item.Plot.SetAxisLimitsX(limits.XMin, limits.XMax);
                    item.Refresh(false);
                    item.Configuration.AxesChangedEventEnabled = true;
                }
            }
        }

        protected ScottPlot.WpfPlot[] WpfPlots;

        private void btnMenu_Connect_Click(object sender, RoutedEventArgs e)
        {
            MenuChange(myPageConnect);
        }
     
        private void btnMenu_Param_Click(object sender, RoutedEventArgs e)
        {
            MenuChange(myPageImuCmdTool);
        }

        private void btnMenu_Data_Click(object sender, RoutedEventArgs e)
        {
            // A new OTA window is opened modally each time, so nothing is kept between openings.
            PageOta info = new PageOta();
            info.ShowDialog();
        }

        private void btnMenu_Route_Click(object sender, RoutedEventArgs e)
        {
            if (GridMap.Visibility != Visibility.Visible)
            {
                // Opening the map shows the recorded-file list, where a NavData file is picked for
                // ShowMap to replay; the lines below uncheck the other menu buttons. The list is set
                // directly, because MenuChange would remove it when it is already shown.
                this.frm1.Content = myPageData;
                myPageData.ParentWindow = this;
                GridMap.Visibility = Visibility.Visible;
                MainPanel.Visibility = Visibility.Hidden;
                btnMenu_Route.IsChecked = true;
                // Map setup runs only on the first opening; later openings only change visibility.
                Map_Loaded();
            }
            else
            {
                // Hiding the map brings back the main panel and leaves the file list in frm1.
                GridMap.Visibility = Visibility.Hidden;
                MainPanel.Visibility = Visibility.Visible;
                btnMenu_Route.IsChecked = false;
            }
            btnMenu_Connect.IsChecked = false;
            btnMenu_Param.IsChecked = false;
            btnMenu_OTA.IsChecked = false;
            btnMenu_Set.IsChecked = false;
            btnMenu_addr.IsChecked = false;
        }

        private void btnMenu_Set_Click(object sender, RoutedEventArgs e)
        {
            MenuChange(myPageImuParm);
        }

        private void btnMenu_addr_Click(object sender, RoutedEventArgs e)
        {
            MenuChange(myPageAbout);
        }

        private void MenuChange(IParentWin p)
        {
            // Passing null clears the frame. Choosing a page of the same type as the one shown
            // toggles it off; the check compares type names, not instances.
            if (p == null)
            {
                this.frm1.Content = "";
            }
            else
            {
                if (this.frm1.Content != null && this.frm1.Content.GetType().Name == p.GetType().Name)
                    this.frm1.Content = "";
                else
                {
                    this.frm1.Content = p;
                    p.ParentWindow = this;
                }
            }

            // Every menu button whose page is not p is unchecked. Pages without a button (TCP,
            // CAN, settings, device parameters, calibration) therefore uncheck all five. The OTA
            // button is paired with myPageData here.
            if (p != this.myPageConnect)
                this.btnMenu_Connect.IsChecked = false;
            if (p != this.myPageImuCmdTool)
                this.btnMenu_Param.IsChecked = false;
            if (p != this.myPageData)
                this.btnMenu_OTA.IsChecked = false;
            if (p != this.myPageImuParm)
                this.btnMenu_Set.IsChecked = false;
            if (p != this.myPageAbout)
                this.btnMenu_addr.IsChecked = false;
        }

        private void BtnMapClear_Click(object sender, RoutedEventArgs e)
        {
            this.BtnMapClear.IsChecked = false;

            try
            {
                mh.Clear();
            }
            catch (Exception e1)
            {

            }
        }

        private void BtnSatelite_Click(object sender, RoutedEventArgs e)
        {
            // Satellite on selects the hybrid provider when the road-net box is checked and the
            // plain satellite provider otherwise. Satellite off returns to the standard map and
            // hides the road-net button. A provider set to EmptyProvider is left unchanged.
            if (BtnSatelite.IsChecked == true)
            {
                BtnRoadNet.Visibility = Visibility.Visible;
                if (ckShowRoadNet.IsChecked == true)
                {
                    if (MainMap != null && MainMap.MapProvider != GMapProviders.EmptyProvider)
                        MainMap.MapProvider = QuaneRo.GIS.MapProviders.AMapHybirdProvider.Instance;
                }
                else
                {
                    if (MainMap != null && MainMap.MapProvider != GMapProviders.EmptyProvider)
                        MainMap.MapProvider = QuaneRo.GIS.MapProviders.AMapSateliteProvider.Instance;
                }
            }
            else
            {
                BtnRoadNet.Visibility = Visibility.Hidden;
                if (MainMap != null && MainMap.MapProvider != GMapProviders.EmptyProvider)
                    MainMap.MapProvider = QuaneRo.GIS.MapProviders.AMapProvider.Instance;
            }
        }

        private void BtnRoadNet_Click(object sender, RoutedEventArgs e)
        {
            // The road-net button unchecks itself at once, so it does not stay pressed.
            this.BtnRoadNet.IsChecked = false;
        }

        

        private void ckShowRoadNet_Checked(object sender, RoutedEventArgs e)
        {
            // Switches between the hybrid and plain satellite providers to match the road-net
            // checkbox.
            if (ckShowRoadNet.IsChecked == true)
            {
                if (MainMap.MapProvider != GMapProviders.EmptyProvider)
                    MainMap.MapProvider = QuaneRo.GIS.MapProviders.AMapHybirdProvider.Instance;
            }
            else
            {
                if (MainMap.MapProvider != GMapProviders.EmptyProvider)
                    MainMap.MapProvider = QuaneRo.GIS.MapProviders.AMapSateliteProvider.Instance;
            }
        }

        private void BtnCloseMap_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the map brings back the main panel and unchecks the route button. The replay
            // state is left unchanged.
            this.BtnCloseMap.IsChecked = false;
            GridMap.Visibility = Visibility.Hidden;
            MainPanel.Visibility = Visibility.Visible;
            btnMenu_Route.IsChecked = false;
        }

        /// <summary>
        /// 关闭软件
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 程序最大化
        /// </summary>
        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// 程序最小化
        /// </summary>
        private void BtnMini_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 展开菜单
        /// </summary>
        private void BtnMenu_Click(object sender, RoutedEventArgs e)
        {
            Menu.IsOpen = true;
        }

        private void BtnMenu_SoftSet_Click(object sender, RoutedEventArgs e)
        {
            Menu.IsOpen = false;
            MenuChange(myPageSet);
        }

        private void BtnMenu_DevParm_Click(object sender, RoutedEventArgs e)
        {
            Menu.IsOpen = false;
            MenuChange(myPageDevParm);
        }

        /// <summary>
        /// 鼠标左键拖拽
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The top 50 px of the window act as a title bar for dragging.
            Point p = Mouse.GetPosition(this);
            if (p.Y <= 50)
            {
                DragMove();
            }
        }
        /// <summary>
        /// 双击标题菜单栏最大化还原切换
        /// </summary>
        private void MainWin_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The position is relative to the element that raised the event, so the 0–30 px
                // band is measured from that element, not from the window.
                Point p = Mouse.GetPosition((e.Source as FrameworkElement));//获取鼠标相对于事件源的位置
                if (p.Y >= 0 && p.Y <= 30)
                {
                    if (this.WindowState == WindowState.Normal)
                        this.WindowState = WindowState.Maximized;
                    else
                        this.WindowState = WindowState.Normal;
                }
            }
        }

        private void MainWin_Closing(object sender, CancelEventArgs e)
        {
            // The dialog's default answer is No. On Yes, any replay is asked to stop and the map
            // is disposed. Environment.Exit then ends the process at once, so the rest of the
            // closing sequence does not run.
            if (MessageBox.Show("确定要退出软件吗？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                isStopMapRoute = true;
                DispatcherHelper.Delay(50);
                if (this.MainMap != null)
                {
                    this.MainMap.Dispose();
                }
                Environment.Exit(0);
            }
            else
            {
                e.Cancel = true;
            }
         }

        private void btnMenu_Connect_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void btnMenu_ConnectTcp_Click(object sender, RoutedEventArgs e)
        {
            MenuChange(myPageTcp);
        }
        private void btnMenu_ConnectCan_Click(object sender, RoutedEventArgs e)
        {
            MenuChange(myPageCan);
        }

        private void btnMenu_Route_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void btnMenu_Data_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void btnMenu_Calibrate_Click(object sender, RoutedEventArgs e)
        {
            MenuChange(myPageImuCalibrate);
        }

        private void btnMenu_OTA_Click(object sender, RoutedEventArgs e)
        {
            PageOta info = new PageOta();
            info.ShowDialog();
        }

        /// <summary>
        /// Holds the last decoded system state. The two DecodeGetSysState overloads fill different
        /// members, so values from an earlier frame stay until they are overwritten.
        /// </summary>
        private ImuSysState mImuSysState = new ImuSysState();

        bool DecodeGetSysState(byte[] data, UInt16 msgid)
        {
            try
            {
                // A frame is accepted only if it starts with the two ImuHead bytes and its last
                // four bytes equal Safe.crc_crc32 over all bytes before them. It returns false
                // only on those two checks; a frame too short to read throws, the exception is
                // caught, and it returns true.
                if (data[0] != ComImuMsgTypes.ImuHead[0] || data[1] != ComImuMsgTypes.ImuHead[1])
                {
                    return false;
                }
                UInt32 crc1 = BitConverter.ToUInt32(data, data.Length - 4);
                UInt32 crc2 = Safe.crc_crc32(1, data, (uint)(data.Length - 4));
                if (crc1 != crc2)
                {
                    return false;
                }
 
                // This layout holds numeric versions: software at byte 6, hardware at 10, board at
                // 14, three serial words at 16, 20 and 24, and a reserved field at 28. The version
                // values are shown in labels whose names say latitude, status and height.
                mImuSysState.ImuSoftwareVer  = BitConverter.ToUInt32(data, 6);
                mImuSysState.ImuHardwareVer = BitConverter.ToUInt32(data, 10);
                mImuSysState.ImuBoardVersion = BitConverter.ToUInt16(data, 14);
                mImuSysState.Sn0 = BitConverter.ToUInt32(data, 16);
                mImuSysState.Sn1 = BitConverter.ToUInt32(data, 20);
                mImuSysState.Sn2 = BitConverter.ToUInt32(data, 24);
                mImuSysState.rev = BitConverter.ToUInt16(data, 28);

                txtLatitude.Content = mImuSysState.ImuSoftwareVer.ToString();
                txtSysStatus.Content = mImuSysState.ImuHardwareVer.ToString();
                txtHeight.Content = mImuSysState.ImuBoardVersion.ToString();
                tbSn.Text = @"sn0:" + mImuSysState.Sn0.ToString() + "\n" +
                    "sn1:" + mImuSysState.Sn1.ToString() + "\n" +
                    "sn2:" + mImuSysState.Sn2.ToString();
            }
            catch (Exception e1)
            {

            }
            return true;
        }
        bool DecodeGetSysState(byte[] data)
        {
            try
            {
                if (data[0] != ComImuMsgTypes.ImuHead[0] || data[1] != ComImuMsgTypes.ImuHead[1])
                {
                    return false;
                }
                UInt32 crc1 = BitConverter.ToUInt32(data, data.Length - 4);
                UInt32 crc2 = Safe.crc_crc32(1, data, (uint)(data.Length - 4));
                if (crc1 != crc2)
                {
                    return false;
                }

                // In this layout each version is three bytes shown as ver{a}.{b}.{c}; for example,
                // bytes 1, 2, 3 give "ver1.2.3". Software is at bytes 7–9, hardware at 10–12 and
                // board at 13–15.
                var aV3 = data[7];
                var bV3 = data[8];
                var cV3 = data[9];  
                mImuSysState.strImuSoftwareVer = string.Format("ver{0}.{1}.{2}", aV3, bV3, cV3);

                var aV4 = data[10];
                var bV4 = data[11];
                var cV4 = data[12];
                mImuSysState.strImuHardwareVer = string.Format("ver{0}.{1}.{2}", aV4, bV4, cV4);

                var aV5 = data[13];
                var bV5 = data[14];
                var cV5 = data[15];
                mImuSysState.strImuBoardVersion = string.Format("ver{0}.{1}.{2}", aV5, bV5, cV5);

                // Twelve 32-bit words from byte 16 to byte 63 form three serial strings of four
                // parts each, joined with '-'. A frame too short for them throws, and the catch
                // drops it.
                UInt32 srn1 = BitConverter.ToUInt32(data, 16);
                UInt32 srn2 = BitConverter.ToUInt32(data, 20);
                UInt32 srn3 = BitConverter.ToUInt32(data, 24);
                UInt32 srn4 = BitConverter.ToUInt32(data, 28);

                UInt32 srn5 = BitConverter.ToUInt32(data, 32);
                UInt32 srn6 = BitConverter.ToUInt32(data, 36);
                UInt32 srn7 = BitConverter.ToUInt32(data, 40);
                UInt32 srn8 = BitConverter.ToUInt32(data, 44);

                UInt32 srn9 = BitConverter.ToUInt32(data, 48);
                UInt32 srn10 = BitConverter.ToUInt32(data, 52);
                UInt32 srn11 = BitConverter.ToUInt32(data, 56);
                UInt32 srn12 = BitConverter.ToUInt32(data, 60);

                mImuSysState.strSn0 = string.Format("SN={0}-{1}-{2}-{3}", srn1, srn2, srn3, srn4);
                mImuSysState.strSn1 = string.Format("SN1={0}-{1}-{2}-{3}", srn5, srn6, srn7, srn8);
                mImuSysState.strSn2 = string.Format("SN2={0}-{1}-{2}-{3}", srn9, srn10, srn11, srn12);

                txtLatitude.Content = mImuSysState.strImuSoftwareVer;
                txtSysStatus.Content = mImuSysState.strImuHardwareVer;
                txtHeight.Content = mImuSysState.strImuBoardVersion;
                tbSn.Text = mImuSysState.strSn0 + "\n" + mImuSysState.strSn1 + "\n" + mImuSysState.strSn2;
            }
            catch (Exception e1)
            {

            }
            return true;
        }

        private void btnMenu_AutoCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // Shows the auto-calibration page, which also receives the turntable state and the
            // calibration frames with non-zero ids.
            MenuChange(myPageAutoCalibrate);
        }
    }
}
