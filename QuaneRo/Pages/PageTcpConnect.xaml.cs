/*
 * A page that uses one IP/port pair of text boxes to act as a TCP client that reconnects after
 * drops, as a TCP listener serving one accepted client at a time, or as a UDP receiver. Each mode
 * reads bytes on a background thread and logs them as hex to the page and to a file. The TCP
 * client and UDP threads also pass each received block to the shared ComHandle decoder. Worker
 * threads never touch LV_log; they queue timestamped lines through AddLog, and a one-second
 * DispatcherTimer on the UI thread moves those lines into the list. The disconnect buttons stop
 * the loops by setting flags before they close the sockets.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using Base.Helper;
using Base.SerialCom;

namespace QuaneRo.Pages
{
    /// <summary>
    /// TCP连接界面
    /// </summary>
    public partial class PageTcpConnect : Page, IParentWin
    {
        private MainWindow _parentWin;

        /// <summary>
        /// 父窗口
        /// </summary>
        public MainWindow ParentWindow
        {
            get => _parentWin;
            set => _parentWin = value;
        }

        /// <summary>
        /// 通讯线程
        /// </summary>
        private ComHandle comHandle = ComHandle.GetInstence();

        /// <summary>
        /// Tcp客户端
        /// </summary>
        private TcpClient m_tcpclient;

        /// <summary>
        /// 日志文件助手
        /// </summary>
        private FileHelper m_file;

        /// <summary>
        /// web_TCP连接是否断开
        /// </summary>
        public static bool m_bdisconnect = false;

        /// <summary>
        /// web_TCP是否正在重连
        /// </summary>
        public static bool m_bthread = true;

        private static object lock_obj = new object();

        /// <summary>
        /// Tcp重连使用的ip地址
        /// </summary>
        private string m_sIp;

        /// <summary>
        /// Tcp重连使用的port端口
        /// </summary>
        private string m_sPort;

        //定时器
        DispatcherTimer myTimer;

        /// <summary>
        /// UDP客户端
        /// </summary>
        private UdpClient udpClient;

        /// <summary>
        /// UDP断开连接
        /// </summary>
        public bool m_bUdpDisconnect;

        /// <summary>
        /// log同步锁队列
        /// </summary>
        private ConcurrentQueue<string> concurrentQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// tcp服务端
        /// </summary>
        TcpListener m_tcpserver;

        /// <summary>
        /// Starts true, so log lines are shown until the user unchecks cbShowLog.
        /// </summary>
        private bool m_bShowLog = true;
        
        /// <summary>
        /// 初始化Tcp页
        /// </summary>
        public PageTcpConnect()
        {
            InitializeComponent();
            m_file = new FileHelper();
            
            // Disconnect stays disabled until a client connection succeeds.
            BT_disconnect_.IsEnabled = false;
            InitTimer();
        }

        /// <summary>
        /// 析构Tcp页
        /// </summary>
        ~PageTcpConnect()
        {
            if (m_tcpclient != null)
            {
                m_tcpclient.Close();
            }
        }

        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void InitTimer()
        {
            if (myTimer == null)
            {
                myTimer = new DispatcherTimer();
                // The DispatcherTimer raises Tick on the UI thread, so ReadQueueMsgTask may update
                // LV_log directly.
                myTimer.Tick += new EventHandler(ReadQueueMsgTask);
                // Log lines therefore appear in batches, up to about a second after they were
                // queued.
                myTimer.Interval = TimeSpan.FromSeconds(1);
                myTimer.Start();
            }
        }

        /// <summary>
        /// 添加log
        /// </summary>
        /// <param name="msg"></param>
        public void AddLog(string msg)
        {
            // With logging switched off, messages are dropped, not held back. "HH" is the 24-hour
            // clock.
            if (m_bShowLog)
                concurrentQueue.Enqueue(DateTime.Now.ToString("HH:mm:ss") + " " + msg);
        }

        /// <summary>
        /// 日志记录文件读取任务
        /// </summary>
        private void ReadQueueMsgTask(object sender, EventArgs e)
        {
            string msg;
            // Empties the whole queue on each tick, in the order the lines were queued.
            while (concurrentQueue.TryDequeue(out msg))
            {
                // Once the list holds more than 200 lines it is cleared before the next line is
                // added. For example, 201 items become 1.
                if (LV_log.Items.Count > 200)
                {
                    LV_log.Items.Clear();
                }
                LV_log.Items.Add(msg);
            }
        }

        /// <summary>
        /// 连接服务器
        /// </summary>
        private void ConnectServer()
        {
            try
            {
                m_tcpclient = new TcpClient();
                m_tcpclient.Connect(TB_IP.Text, Convert.ToInt32(TB_PORT.Text));
                m_bdisconnect = false;
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// 连接服务器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BT_connect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                m_tcpclient = new TcpClient();
                // Connect blocks the UI thread until it succeeds or fails. A non-numeric port
                // makes Convert.ToInt32 throw, and the catch below handles it.
                m_tcpclient.Connect(TB_IP.Text, Convert.ToInt32(TB_PORT.Text));
                AddLog("连接服务器成功!");
                // Must be set again here because disconnecting sets it to false; otherwise a
                // second connect would start a loop that exits at once.
                m_bthread = true;
                BT_connect.IsEnabled = false;
                BT_disconnect_.IsEnabled = true;


                if (m_tcpclient.Connected)
                {
                    // The reconnect logic uses these saved values, so later edits to the text
                    // boxes do not change where it reconnects.
                    m_sIp = TB_IP.Text;
                    m_sPort = TB_PORT.Text;

                    //接收数据
                    Thread recvThread = new Thread(() =>
                    {
                        byte[] recvbytes = new byte[2048];//用来表示接收到的字节信息
                        byte[] streambytes = new byte[2048];//用来表示得到的字节信息
                        while (m_bthread)
                        {
                            try
                            {
                                // Poll waits up to 50 microseconds. A socket that reports readable
                                // but has zero bytes available means the peer has closed the
                                // connection.
                                if (m_tcpclient.Client.Poll(50, SelectMode.SelectRead) && (m_tcpclient.Client.Available == 0))
                                {
                                    m_bdisconnect = true;
                                    AddLog("与服务器端断开...");
                                }
                            }
                            catch (Exception)
                            {
                                // A disconnect closed the client after the loop's check; the read
                                // below fails the same way and the loop ends.
                            }

                            //尝试重连服务端
                            if (m_bdisconnect)
                            {
                                // The old client is discarded before each attempt. While the
                                // server is unreachable, an attempt runs on every pass of the
                                // loop, roughly every 20 ms plus the connect time, and each
                                // failure is logged.
                                m_tcpclient.Close();
                                m_tcpclient.Dispose();
                                try
                                {
                                    m_tcpclient = new TcpClient();
                                    m_tcpclient.Connect(m_sIp, Convert.ToInt32(m_sPort));
                                    m_bdisconnect = false;
                                    AddLog("连接服务器成功!");
                                    // The buttons belong to the UI thread, so the update is
                                    // marshalled there, and Invoke waits until it has run.
                                    Dispatcher.Invoke(() =>
                                    {
                                        BT_connect.IsEnabled = false;
                                        BT_disconnect_.IsEnabled = true;
                                    });
                                }
                                catch (Exception ex)
                                {
                                    AddLog(ex.Message);
                                }
                            }

                            //检查是否断开，以防客户端自动断开
                            try
                            {
                                // Skips reading while no connection is up, so Read is never called
                                // on a client that was just closed.
                                if (false == m_bdisconnect)
                                {
                                    // Read blocks until data arrives and returns 0 when the peer
                                    // closes. At most 2048 bytes are taken per call.
                                    int recvnum = m_tcpclient.GetStream().Read(recvbytes, 0, recvbytes.Length);
                                    string msg = Encoding.UTF8.GetString(recvbytes, 0, recvnum);

                                    if (msg.Length > 0)
                                    {
                                        // streambytes is set to null at the end of each pass, so
                                        // Array.Resize creates a new array of exactly recvnum
                                        // bytes. For example, a 5-byte read produces a 5-byte
                                        // array holding only the data received.
                                        Array.Resize(ref streambytes, recvnum);
                                        Array.Copy(recvbytes, streambytes, recvnum);

                                        string hex = Base.Helper.Safe.GetHexStr(streambytes);
                                        AddLog("recv-->" + hex);
                                        // The timestamp in the file has millisecond precision,
                                        // while the on-screen log shows whole seconds.
                                        m_file.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff,") + hex, "tcprecv");

                                        if (streambytes.Length != 0)
                                        {
                                            // The decoder receives only the bytes of this read.
                                            // Frames split across reads or merged into one read
                                            // arrive exactly as TCP delivered them.
                                            comHandle.DecodeMsgTcp(streambytes);
                                        }

                                        //清空缓存
                                        streambytes = null;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                AddLog(ex.Message);
                            }
                            // The short sleep keeps the loop from spinning while it is
                            // reconnecting or while the stream is closed.
                            Thread.Sleep(20);
                        }
                    });
                    //没有图标的是后台线程,任务栏不出现
                    recvThread.IsBackground = true;
                    // As a background thread it does not keep the process alive after the window
                    // closes.
                    recvThread.Start();
                }
            }
            catch (Exception ex)
            {
                // Closes the client just created so that a failed attempt leaves no socket open.
                // The buttons keep their previous state.
                m_tcpclient.Close();
                m_tcpclient.Dispose();
                System.Windows.MessageBox.Show(ex.Message);

                System.Windows.MessageBox.Show("连接服务端失败!");
            }
        }

        /// <summary>
        /// 断开服务器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BT_disconnect__Click(object sender, System.Windows.RoutedEventArgs e)
        {
            BT_connect.IsEnabled = true;
            BT_disconnect_.IsEnabled = false;
            // Clearing m_bdisconnect means the loop does not try to reconnect on its last pass.
            m_bdisconnect = false;
            m_bthread = false;
            // Closing the client makes a Read that is blocked on the worker thread throw. The
            // worker then logs the error and stops, because m_bthread is now false.
            m_tcpclient.Close();
            m_tcpclient.Dispose();
        }

        /// <summary>
        /// 开启tcp服务端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BT_server_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The listener binds to this local address, and text that is not an IP address
                // throws into the catch below.
                IPAddress IP = IPAddress.Parse(TB_IP.Text);
                m_tcpserver = new TcpListener(IP, Convert.ToInt32(TB_PORT.Text));
                m_tcpserver.Start();
                AddLog("服务器端开启成功!");
                // The thread keeps the listener it was started with, even when a later click
                // replaces m_tcpserver.
                TcpListener server = m_tcpserver;

                //接收数据
                Thread recvThread = new Thread(() =>
                {
                    byte[] recvbytes = new byte[2048];//用来表示接收到的字节信息
                    // The worker thread, not the UI, blocks here until the first client connects.
                    TcpClient m_stream = server.AcceptTcpClient();
                    AddLog("客户端:" + m_stream.Client.RemoteEndPoint.ToString() + "已连接！");
                    // The loop never ends on its own; the thread ends only with the process.
                    while (true)
                    {
                        try
                        {
                            // Same peer-closed test as the client. After a close, the thread waits
                            // for the next client, so only one client is served at a time.
                            if (m_stream.Client.Poll(50, SelectMode.SelectRead) && (m_stream.Client.Available == 0))
                            {
                                AddLog("客户端:" + m_stream.Client.RemoteEndPoint.ToString() + "已断开！");
                                m_stream.Close();
                                m_stream = server.AcceptTcpClient();
                                AddLog("客户端:" + m_stream.Client.RemoteEndPoint.ToString() + "已连接！");
                            }
                            int recvnum = m_stream.GetStream().Read(recvbytes, 0, recvbytes.Length);
                            string msg = Encoding.UTF8.GetString(recvbytes, 0, recvnum);
                            if (msg.Length > 0)
                            {
                                // The bytes are shown as comma-separated hex, for example 0x01,
                                // 0xAB gives "01,AB". Data received here is logged but not passed
                                // to the decoder.
                                string hex = BitConverter.ToString(recvbytes, 0, recvnum).Replace("-", ",");
                                AddLog("recv-->" + hex);
                                // This file timestamp uses tenths of a second, unlike the
                                // millisecond stamp in the other modes.
                                m_file.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.f,") + hex, "tcprecv");
                            }
                            Thread.Sleep(20);
                        }
                        catch
                        {
                            // After any read or socket error the current client is dropped and the
                            // thread waits for a new one.
                            m_stream.Close();
                            m_stream = server.AcceptTcpClient();
                        }
                    }
                });
                //没有图标的是后台线程,任务栏不出现
                recvThread.IsBackground = true;
                recvThread.Start();
            }
            catch (Exception ex)
            {
                // Stops whatever listener m_tcpserver holds; the null check covers a first click
                // that failed before any listener was created.
                m_tcpserver?.Stop();
                System.Windows.MessageBox.Show(ex.Message);
                System.Windows.MessageBox.Show("开启服务端失败!");
            }
        }

        /// <summary>
        /// 连接UDP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BT_UDP_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Binds to this local port on all interfaces. If the port is in use, the method
                // returns here before any button changes.
                udpClient = new UdpClient(Convert.ToInt32(TB_PORT.Text));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
            // Receive accepts any sender and overwrites this endpoint with the address of each
            // datagram's sender.
            IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, Convert.ToInt32(TB_PORT.Text));
            // The flag is cleared before the thread starts so that its loop runs.
            m_bUdpDisconnect = false;
            BT_UDP.IsEnabled = false;
            BT_UdpDisconnect.IsEnabled = true;

            //接收数据
            byte[] udpbytes = new byte[4096];//用来表示接收到的字节信息
            Thread recvThread = new Thread(() =>
            {
                while (!m_bUdpDisconnect)
                {
                    try
                    {
                        // Receive blocks until one datagram arrives and returns it whole as a new
                        // array.
                        byte[] recvbytes = udpClient.Receive(ref remoteIpEndPoint);
                        string msg = Encoding.UTF8.GetString(recvbytes);
                        if (recvbytes.Length > 0)
                        {
                            // The first pass resizes the initial 4096-byte buffer. Later passes
                            // start from null and get a new array sized to the datagram, so a
                            // 12-byte datagram gives a 12-byte udpbytes.
                            Array.Resize(ref udpbytes, recvbytes.Length);
                            Array.Copy(recvbytes, udpbytes, recvbytes.Length);

                            string hex = Base.Helper.Safe.GetHexStr(udpbytes);
                            AddLog("recv-->" + hex);
                            // UDP data goes to the same "tcprecv" log file as TCP data.
                            m_file.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff,") + hex, "tcprecv");

                            if (udpbytes.Length != 0)
                            {
                                comHandle.DecodeMsgTcp(udpbytes);
                            }

                            //清空缓存
                            udpbytes = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Closing from Button_Click makes Receive throw and lands here; the loop
                        // then exits because m_bUdpDisconnect is already set. Any other error is
                        // logged and receiving goes on.
                        AddLog(ex.Message);
                        if (m_bUdpDisconnect)
                        {
                            udpClient.Close();
                            udpClient.Dispose();
                        }
                    }
                }
            });
            //没有图标的是后台线程,任务栏不出现
            recvThread.IsBackground = true;
            recvThread.Start();
        }

        /// <summary>
        /// 断开UDP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            BT_UdpDisconnect.IsEnabled = false;
            BT_UDP.IsEnabled = true;
            // The flag is set before the socket is closed, so when the blocked Receive throws, the
            // worker sees the flag and exits.
            m_bUdpDisconnect = true;
            udpClient.Close();
            udpClient.Dispose();
        }

        private void cbShowLog_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unchecking stops new lines from being queued, but lines already in the queue are
            // still shown.
            m_bShowLog = cbShowLog.IsChecked.Value;
        }

        private void cbShowLog_Checked(object sender, System.Windows.RoutedEventArgs e)
        {

        }
    }
}
