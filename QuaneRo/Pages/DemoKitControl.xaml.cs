/*
 * Runs a TCP server for one board that carries up to six IMUs, decodes the board's framed binary
 * messages, keeps board and per-IMU status, and shows that status on seven buttons. StartServer
 * starts the CSV writer task and a background receive thread. That thread accepts the board,
 * requests board info once per connection and passes each read to DecodeDemoKitMsg, which rebuilds
 * frames in BufList, checks two CRC layers and dispatches by command id. Decoded samples become
 * CSV rows in six concurrent queues, which OnWriteFileTask drains into one file per IMU. A task
 * started in the constructor repaints the buttons every 200 ms from m_DKInfo.
 */
using Base.BLL;
using Base.Helper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Base.SerialCom;

namespace QuaneRo.Pages
{
    /// <summary>
    /// DemoKitControl.xaml 的交互逻辑
    /// </summary>
    public partial class DemoKitControl : UserControl
    {
        /// <summary>
        /// Signature of RecevieData: the inner IMU message bytes, with the outer header and outer
        /// CRC removed but the inner CRC kept, followed by the board id and IMU id from the outer
        /// header.
        /// </summary>
        public delegate void RecevieDataHandle(byte[] msg, int bordid, int imuid);
        public delegate void GetImuIdHandle(int bordid, int imuid);
        /// <summary>
        /// A plain delegate field rather than an event; DecodeDemoKitMsg invokes it on the receive
        /// thread, so a handler that touches controls must marshal through a dispatcher.
        /// </summary>
        public RecevieDataHandle RecevieData;
        /// <summary>
        /// Raised by the left-click handlers on the UI thread, with the board id and the clicked
        /// IMU number from 1 to 6.
        /// </summary>
        public event GetImuIdHandle GetImuId;

        /// <summary>
        /// One queue per IMU, where queue n holds rows for IMU n. SetValuesImu enqueues CSV rows on
        /// the receive thread and OnWriteFileTask dequeues them on the writer task, so the queues
        /// are shared between two threads.
        /// </summary>
        private ConcurrentQueue<string> msgQueue1 = new ConcurrentQueue<string>();
        private ConcurrentQueue<string> msgQueue2 = new ConcurrentQueue<string>();
        private ConcurrentQueue<string> msgQueue3 = new ConcurrentQueue<string>();
        private ConcurrentQueue<string> msgQueue4 = new ConcurrentQueue<string>();
        private ConcurrentQueue<string> msgQueue5 = new ConcurrentQueue<string>();
        private ConcurrentQueue<string> msgQueue6 = new ConcurrentQueue<string>();

        private Task WriteMsgTask;

        /// <summary>
        /// Created anew by each StartWriteFileTask and cancelled by StopServer or by a failed
        /// StartServer; OnWriteFileTask checks IsCancellationRequested between write rounds.
        /// </summary>
        private System.Threading.CancellationTokenSource cts;
        /// <summary>
        /// Board and IMU state shared across threads. The receive thread writes online flags,
        /// receive times, versions and calibration flags, and the refresh task reads them to color
        /// buttons. ImuInfo index 0 to 5 holds IMU ids 1 to 6.
        /// </summary>
        private DemoKitInformation m_DKInfo = new DemoKitInformation();

        private DK_ImuCalibrate imuCalibrateInfo;

        /// <summary>
        /// Called from the receive thread, the writer task, the refresh action and the caller of
        /// StartServer, so a handler cannot assume it runs on the UI thread.
        /// </summary>
        public event AddLogHandle AddLog;
        public delegate void AddLogHandle(string msg);


        private TcpClient m_tcpclient;
        private TcpListener m_tcpserver;
        private TcpClient client;
        /// <summary>
        /// Loop flag of the receive thread. StartServer sets it and StopServer clears it, after
        /// which the loop exits on its next pass.
        /// </summary>
        private bool m_bthread = true;
        
        /// <summary>
        /// True while an accepted client socket looks alive. The refresh task colors the board
        /// button from it, and StopServer closes the client only when it is set.
        /// </summary>
        private bool m_bConnected = false;
        /// <summary>
        /// Fetched from the client on every live pass of the receive loop and set to null when the
        /// peer is gone. Both SendMessage overloads write only while it is non-null, so a command
        /// sent with no board connected is dropped.
        /// </summary>
        private NetworkStream m_clientstream;
        private NetworkStream m_serverstream;

        /// <summary>
        /// Scratch list for the inner payload of the frame being dispatched; it is cleared after
        /// each frame.
        /// </summary>
        private List<byte> ImuDataList = new List<byte>();
        /// <summary>
        /// Holds the header, and then the whole frame, that is being decoded.
        /// </summary>
        private List<byte> NavList = new List<byte>();
        /// <summary>
        /// Receive accumulator. Each read is appended here so that a frame split across two reads
        /// is completed by the next read. Consumed frames, and any junk before a head, are removed
        /// from the front.
        /// </summary>
        private List<byte> BufList = new List<byte>();

        /// <summary>
        /// Time of the last forced garbage collection; Collect runs again only once 500 ms have
        /// passed since this time.
        /// </summary>
        DateTime CollectTime = DateTime.Now;

        /// <summary>
        /// Together with m_nCurImuId, decides which IMU's payload reaches RecevieData: while this
        /// is true, only frames whose ImuId equals m_nCurImuId are forwarded.
        /// </summary>
        private bool m_bOutPutData = false;
        private int m_nCurImuId = 0;


        FileHelper FH = new FileHelper();

        /// <summary>
        /// Head bytes that SetValuesImu requires at the start of an inner IMU message; a message
        /// that starts with other bytes is not decoded as a sample.
        /// </summary>
        private readonly byte[] NavHead = { 0xAA, 0x55 };

        /// <summary>
        /// Outer header size. The head sits at offsets 0 and 1, followed by four 16-bit fields
        /// (command, length, board, IMU) at offsets 2, 4, 6 and 8. The length field counts every
        /// byte after this header, including the trailing CRC.
        /// </summary>
        private const int DemoKitByteLength = 10;

        /// <summary>
        /// Size of the CRC32 at the end of both outer frames and inner messages; each checksum
        /// covers every byte before it.
        /// </summary>
        private const int CrcLength = 4;

        private Task RefreshState;

        /// <summary>
        /// Cleared in StartServer and when a board reconnects, so board info is requested, and
        /// output switched on, once per connection.
        /// </summary>
        private bool m_bGetDemoKitInfo;

        /// <summary>
        /// Public fields holding the most recently decoded sample from whichever IMU was decoded
        /// last. SetValuesImu overwrites them on the receive thread, and a 513 message zeroes
        /// imuUs, Roll, Pitch and Yaw.
        /// </summary>
        public uint imuUs;
        public double imuTemp;
        public double Roll;
        public double Pitch;
        public double Yaw;
        public double Gyro_x;
        public double Gyro_y;
        public double Gyro_z;
        public double Acc_x;
        public double Acc_y;
        public double Acc_z;

        private double preTime;
        private bool bWriteCalibrate;

        public DemoKitControl()
        {
            InitializeComponent();

            // Repaint loop with no exit condition, so it keeps running for the life of the
            // control, including after StopServer. Every 200 ms it posts one UI action. That
            // action colors the board button from m_bConnected, marks as offline each IMU that
            // sent nothing for 500 ms, and repaints all six IMU buttons.
            RefreshState = new Task(() =>
            {
                while (true)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (m_bConnected)
                            {
                                btBord.Background = new SolidColorBrush(Colors.Green);
                            }
                            else
                            {
                                btBord.Background = new SolidColorBrush(Colors.Red);
                            }

                            for (int i = 0; i < 6; i++)
                            {
                                DK_ImuInformation info = m_DKInfo.ImuInfo[i];
                                // Offline timeout: an IMU whose last frame was stamped at time T
                                // is marked offline by the first repaint at or after T + 500 ms.
                                // The next frame from that IMU in DecodeDemoKitMsg sets the time
                                // again and sets bOnLine back to 1.
                                if (DateTime.Now >= info.RecvMsgTime.AddMilliseconds(500))
                                {
                                    info.bOnLine = 0;
                                }

                                // The button is chosen by the entry's bId, which this class sets
                                // only when an IMU info reply (inner id 261) is parsed, so an
                                // IMU's button changes only after that reply. UpdataImuState posts
                                // a further dispatcher action instead of painting directly.
                                UpdataImuState((int)info.bId, info.bOnLine, info.bSelect,info.bWriteCalibrate,info.bWriteFlash);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception during the repaint is logged, and the loop carries on
                            // at the next tick.
                            AddLog("DemoKitControl:" + ex.Message);
                        }


                    }));
                    Thread.Sleep(200);
                }
            });

            RefreshState.Start();


            // Initial tooltips shown until board and IMU info arrive; MakeDemoKitToolTip and
            // MakeImuToolTip replace them once the replies are parsed.
            btImu1.ToolTip = "软件版本:" + "aaa" + "\n硬件版本:" + "121231231" + "\nSN:" + "12312312657567";
            btBord.ToolTip = string.Format("DemoKit Id={0}\n 软件版本={1}\n 硬件版本={2}\n SN={3}\nIp={4}\nPort={5}",
                "1212", "V1.0", "V2.0", "123123123", "192.168.1.1", 5000);



        }

        public void StartWriteFileTask()
        {

            // StartServer calls this before the listener starts, so the six CSV files are
            // recreated on every server start.
            cts = new CancellationTokenSource();
            WriteMsgTask = new Task(() =>
            {
                OnWriteFileTask();
            }, cts.Token);

            WriteMsgTask.Start();
        }
        /// <summary>
        /// Recreates the six CSV files with a header row, then appends queued rows until cancelled.
        /// </summary>
        public void OnWriteFileTask()
        {
            // Files go into a data folder under the application base directory, one file per IMU,
            // named ImuData-<board id>-<IMU number>.csv. The board id is read from m_DKInfo.bId at
            // this point, and in this class only SetDemoKitId sets that field.
            string path = AppDomain.CurrentDomain.BaseDirectory + @"data\";

            string[] filename = new string[6];
            // The column order matches the rows built in SetValuesImu: attitude, three
            // accelerations, three gyro rates, time and temperature.
            string title = "Roll" + "," + "Pitch"+ "," + "Yaw"+ "," + "Acc_x"+ "," + "Acc_y"+ "," + "Acc_z"+ "," + "Gyro_x"+ "," + "Gyro_y"+ "," + "Gyro_z"+ "," + "imuUs"+ "," + "imuTemp";
            try
            {
                Directory.CreateDirectory(path);
                for (int i = 1; i <= 6; i++)
                {
                    filename[i - 1] = path + "ImuData-" + m_DKInfo.bId.ToString() + "-" + i.ToString() + ".csv";
                    // Deleting the file and then appending the header leaves each file holding
                    // only the header row; File.Delete does nothing when the file is absent.
                    File.Delete(filename[i - 1]);

                    using (StreamWriter sw = new StreamWriter(filename[i - 1], true, Encoding.Default))
                    {
                        sw.WriteLine(title);
                        sw.Flush();
                        sw.Close();

                    }
                }
            }
            catch (Exception ex)
            {
                // A failure creating the folder or any file ends the task here, before the write
                // loop starts, so rows queued afterwards are never written.
                AddLog("删除文件失败 !" + ex.Message);
                return;
            }
            // Each round opens every file in append mode, drains that IMU's queue into it and
            // closes it, then sleeps 1 ms, so the files stay closed between rounds. One catch
            // covers the whole round, so a failed open leaves that queue and the later queues
            // untouched until the next round.
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    using (StreamWriter sw1 = new StreamWriter(filename[0], true, Encoding.Default))
                    {
                        string msg1;
                        while (msgQueue1.TryDequeue(out msg1))
                            sw1.WriteLine(msg1);
                        sw1.Flush();
                        sw1.Close();
                    }
                    using (StreamWriter sw2 = new StreamWriter(filename[1], true, Encoding.Default))
                    {
                        string msg2;
                        while (msgQueue2.TryDequeue(out msg2))
                            sw2.WriteLine(msg2);
                        sw2.Flush();
                        sw2.Close();
                    }
                    using (StreamWriter sw3 = new StreamWriter(filename[2], true, Encoding.Default))
                    {
                        string msg3;
                        while (msgQueue3.TryDequeue(out msg3))
                            sw3.WriteLine(msg3);
                        sw3.Flush();
                        sw3.Close();
                    }
                    using (StreamWriter sw4 = new StreamWriter(filename[3], true, Encoding.Default))
                    {
                        string msg4;
                        while (msgQueue4.TryDequeue(out msg4))
                            sw4.WriteLine(msg4);
                        sw4.Flush();
                        sw4.Close();
                    }
                    using (StreamWriter sw5 = new StreamWriter(filename[4], true, Encoding.Default))
                    {
                        string msg5;
                        while (msgQueue5.TryDequeue(out msg5))
                            sw5.WriteLine(msg5);
                        sw5.Flush();
                        sw5.Close();
                    }
                    using (StreamWriter sw6 = new StreamWriter(filename[5], true, Encoding.Default))
                    {
                        string msg6;
                        while (msgQueue6.TryDequeue(out msg6))
                            sw6.WriteLine(msg6);
                        sw6.Flush();
                        sw6.Close();
                    }
                }
                catch (Exception ex)
                {
                }
                Thread.Sleep(1);
            }
            // Reached only after cancellation. The final round before this point has written
            // whatever was queued when that round ran.
            AddLog("WriteFileTask任务结束!");
        }
        /// <summary>
        /// Maps an IMU's state to its button color on the UI thread through BeginInvoke. Online and
        /// unselected gives green and online and selected gives yellow; offline with both
        /// bWriteCalibrate and bWriteFlash set gives light coral, and any other offline case gives
        /// red. Ids outside 1 to 6 and states other than 0 or 1 change nothing. Example: id 3,
        /// state 1, select true paints btImu3 yellow.
        /// </summary>
        public void UpdataImuState(int id, byte state, bool select,bool writecalibrate,bool saveflash)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (state == 1)
                {
                    if (!select)
                    {
                        switch (id)
                        {
                            case 1:
                                btImu1.Background = new SolidColorBrush(Colors.Green);
                                break;
                            case 2:
                                btImu2.Background = new SolidColorBrush(Colors.Green);
                                break;
                            case 3:
                                btImu3.Background = new SolidColorBrush(Colors.Green);
                                break;
                            case 4:
                                btImu4.Background = new SolidColorBrush(Colors.Green);
                                break;
                            case 5:
                                btImu5.Background = new SolidColorBrush(Colors.Green);
                                break;
                            case 6:
                                btImu6.Background = new SolidColorBrush(Colors.Green);
                                break;
                            default:
                                break;
                        }


                    }
                    else
                    {
                        switch (id)
                        {
                            case 1:
                                btImu1.Background = new SolidColorBrush(Colors.Yellow);
                                break;
                            case 2:
                                btImu2.Background = new SolidColorBrush(Colors.Yellow);
                                break;
                            case 3:
                                btImu3.Background = new SolidColorBrush(Colors.Yellow);
                                break;
                            case 4:
                                btImu4.Background = new SolidColorBrush(Colors.Yellow);
                                break;
                            case 5:
                                btImu5.Background = new SolidColorBrush(Colors.Yellow);
                                break;
                            case 6:
                                btImu6.Background = new SolidColorBrush(Colors.Yellow);
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (state == 0)
                {
                    // Both flags come from CheckCalibreateMsg replies with inner ids 4 and 5. In
                    // this class they are cleared only by ResetImuInfo or by a reply whose status
                    // byte is zero.
                    if (writecalibrate && saveflash)
                    {
                        switch (id)
                        {
                            case 1:
                                btImu1.Background = new SolidColorBrush(Colors.LightCoral);
                                break;
                            case 2:
                                btImu2.Background = new SolidColorBrush(Colors.LightCoral);
                                break;
                            case 3:
                                btImu3.Background = new SolidColorBrush(Colors.LightCoral);
                                break;
                            case 4:
                                btImu4.Background = new SolidColorBrush(Colors.LightCoral);
                                break;
                            case 5:
                                btImu5.Background = new SolidColorBrush(Colors.LightCoral);
                                break;
                            case 6:
                                btImu6.Background = new SolidColorBrush(Colors.LightCoral);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        switch (id)
                        {
                            case 1:
                                btImu1.Background = new SolidColorBrush(Colors.Red);
                                break;
                            case 2:
                                btImu2.Background = new SolidColorBrush(Colors.Red);
                                break;
                            case 3:
                                btImu3.Background = new SolidColorBrush(Colors.Red);
                                break;
                            case 4:
                                btImu4.Background = new SolidColorBrush(Colors.Red);
                                break;
                            case 5:
                                btImu5.Background = new SolidColorBrush(Colors.Red);
                                break;
                            case 6:
                                btImu6.Background = new SolidColorBrush(Colors.Red);
                                break;
                            default:
                                break;
                        }
                    }
                }

            }));




        }

        public bool StartServer(string sIp, string sPort)
        {
            try
            {

                preTime = (DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                // Clears the per-IMU flags and recreates the CSV files before listening, so a new
                // session starts with empty files and offline IMUs.
                ResetImuInfo();

                StartWriteFileTask();


                m_bGetDemoKitInfo = false;
                // Checks only the address format. A malformed address, or a non-numeric port on
                // the next line, throws FormatException, which the SocketException catch below
                // does not handle, so that exception reaches the caller. The listener binds every
                // local interface; sIp is only stored in m_DKInfo.
                IPAddress.Parse(sIp);
                m_tcpserver = new TcpListener(IPAddress.Any, Convert.ToInt32(sPort));
                // Address and port reuse are set before Start so that a restart can bind the same
                // port again soon after StopServer.
                m_tcpserver.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                m_tcpserver.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseUnicastPort, true);
                m_tcpserver.Start();
                m_bthread = true;
                AddLog(sIp + "," + sPort + "服务器端开启成功!");

                // Splits the dotted address into its four parts and stores each part as a byte in
                // m_DKInfo, next to the port and the string form.
                string[] Ip = sIp.Split('.');

                m_DKInfo.bIp_Param1 = Convert.ToByte(Ip[0]);
                m_DKInfo.bIp_Param2 = Convert.ToByte(Ip[1]);
                m_DKInfo.bIp_Param3 = Convert.ToByte(Ip[2]);
                m_DKInfo.bIp_Param4 = Convert.ToByte(Ip[3]);
                m_DKInfo.nPort = Convert.ToUInt32(sPort);
                m_DKInfo.strIp = sIp;


                // Receive thread. It blocks in AcceptTcpClient until the board connects, then
                // loops while m_bthread is set. Each pass checks the link, sends the board info
                // request once per connection and passes any bytes that arrived to
                // DecodeDemoKitMsg. If StopServer closes the listener while the accept is still
                // waiting, the accept throws, the outer catch absorbs it and the thread ends.
                Thread recvthread = new Thread(delegate ()
                {
                    // Each read takes at most 2048 bytes; any more waiting data is read on later
                    // passes.
                    byte[] data = new byte[2048];
                    byte[] buffer = new byte[2048];

                    try
                    {
                        client = m_tcpserver.AcceptTcpClient();
                        AddLog("客户端:" + client.Client.RemoteEndPoint.ToString() + "已连接！");
                        m_bConnected = true;

                        m_DKInfo.bOnLine = 1;

                        while (m_bthread)
                        {
                            try
                            {
                                //检查网络连接
                                if (client.Client.Poll(1000, SelectMode.SelectRead) && (client.Client.Available == 0) || !client.Client.Connected)
                                {
                                    // Reached when Poll, waiting at most 1000 microseconds,
                                    // reports the socket readable with zero bytes available, which
                                    // for TCP means the peer closed or the socket failed. It is
                                    // also reached when Connected is false.
                                    m_bConnected = false;
                                    m_DKInfo.bOnLine = 0;

                                    m_clientstream = null;


                                    // The dead client is replaced only when a new connection is
                                    // already pending; otherwise the loop keeps polling the closed
                                    // socket on every pass. Clearing m_bGetDemoKitInfo makes the
                                    // next live pass request board info again.
                                    if ((m_tcpserver.Pending()))
                                    {
                                        client.Close();
                                        client = m_tcpserver.AcceptTcpClient();
                                        m_bGetDemoKitInfo = false;
                                        AddLog("客户端:" + client.Client.RemoteEndPoint.ToString() + "已连接！");
                                        m_bConnected = true;
                                        m_DKInfo.bOnLine = 1;
                                    }
                                }
                                else
                                {
                                    // Fetched on every pass because the field is set to null on
                                    // disconnect and must follow whichever client is current.
                                    m_clientstream = client.GetStream();

                                    string reviceStr = string.Empty;//保存截取出来的正确字符串

                                    // Sent on the first live pass after each accept.
                                    // SendCmd_GetDemoKitInfoState sets the flag, and the board's
                                    // info reply later triggers the IMU info requests and the
                                    // output enable in DecodeDemoKitMsg.
                                    if (!m_bGetDemoKitInfo)
                                    {
                                        SendCmd_GetDemoKitInfoState();
                                    }

                                    if (m_clientstream.DataAvailable)
                                    {
                                        //count等于收到的字节数，当count为0时，说明关闭
                                        int count = m_clientstream.Read(data, 0, data.Length);
                                        string recvString = Encoding.UTF8.GetString(data, 0, count);

                                        if (count > 0)
                                        {

                                            // buffer is resized to exactly count bytes so that
                                            // DecodeDemoKitMsg gets only the fresh data: a 37-byte
                                            // read passes a 37-byte array.
                                            Array.Resize(ref buffer, count);
                                            Array.Copy(data, buffer, count);
                                            if (buffer.Length == 0)
                                            {
                                                continue;
                                            }

                                            DecodeDemoKitMsg(buffer);

                                        }


                                    }
    
                                }

                                double nowTime = (UInt32)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

                                preTime = nowTime;

                                // Each pass pauses 20 ms after Poll's wait of up to 1 ms. An
                                // exception inside a pass is absorbed by the catch below, and the
                                // loop goes on.
                                Thread.Sleep(20);
                            }
                            catch (Exception ex)
                            {

                            }
                        }

                    }
                    catch (Exception ex)
                    {

                    }
                });

                // A background thread, so it does not keep the process alive when the application
                // exits.
                recvthread.IsBackground = true;
                recvthread.Start();
            }
            catch (SocketException ex)
            {
                AddLog(ex.Message);
                AddLog("开启服务端失败!");
                // Stops the listener so the port is released when Start or a socket option fails.
                m_tcpserver.Stop();
                // The writer started above ends with the failed start.
                cts.Cancel();
                return false;
            }
            return true;
        }

        public void StopServer()
        {
            // The stop-output command goes out first, while the stream still exists, and the 500
            // ms wait gives the board time before the socket closes. With no client connected,
            // SendMessage drops the command.
            SendCmd_SetStopOutPut();
            Thread.Sleep(500);
            // The receive thread sees this on its next pass and exits; nothing here waits for it
            // to finish.
            m_bthread = false;
            try
            {
                if (m_bConnected)
                {
                    // The stream is null when the link has already dropped, and in that case the
                    // client is not closed here.
                    if (m_clientstream != null)
                    {
                        client.Client.Shutdown(SocketShutdown.Both);
                        Thread.Sleep(100);
                        m_clientstream.Close();
                        client.Close();
                        client.Dispose();
                        client = null;
                        m_clientstream = null;
                    }

                }
                if (m_tcpserver != null)
                {
                    // Closing the listener's socket and stopping it also makes a receive thread
                    // still blocked in AcceptTcpClient throw and end.
                    m_tcpserver.Server.Close();
                    m_tcpserver.Stop();
                }

                m_tcpserver = null;
                m_DKInfo.bOnLine = 0;
                m_bConnected = false;
                // The writer finishes its current round and then stops, so rows queued after that
                // round are not written.
                cts.Cancel();
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Reads the four 16-bit header fields at offsets 2, 4, 6 and 8 in the machine's byte
        /// order. The caller passes at least DemoKitByteLength bytes. The CRC field is left as the
        /// caller set it.
        /// </summary>
        public void DecodeDemoKitHeadData(byte[] data, ref DMKitMsg dmkitmsg)
        {
            dmkitmsg.CmdId = BitConverter.ToUInt16(data, 2);
            dmkitmsg.Len = BitConverter.ToUInt16(data, 4);
            dmkitmsg.BoardId = BitConverter.ToUInt16(data, 6);
            dmkitmsg.ImuId = BitConverter.ToUInt16(data, 8);
        }

        /// <summary>
        /// Finds the first full match of searchBytes in srcBytes at or after beginIdx and returns
        /// its start, or -1 if there is none. Null or empty input, or a pattern longer than the
        /// source, gives -1. Example: src {0x01, 0xAA, 0x55, 0x02} searched for NavHead returns 1;
        /// with beginIdx 2 it returns -1.
        /// </summary>
        public int ByteIndexOf(byte[] srcBytes, byte[] searchBytes, int beginIdx = 0)
        {
            if (srcBytes == null || searchBytes == null)
            {
                return -1;
            }

            if (srcBytes.Length == 0 || searchBytes.Length == 0)
                return -1;

            if (srcBytes.Length < searchBytes.Length)
            {
                return -1;
            }

            // The loop stops at Length - searchBytes.Length, so comparing the rest of the pattern
            // never reads past the end of srcBytes.
            for (int count = 0; count <= srcBytes.Length - searchBytes.Length; count++)
            {
                if (count >= beginIdx)
                {
                    if (srcBytes[count] == searchBytes[0])
                    {
                        if (searchBytes.Length == 1)
                        {
                            return count;
                        }
                        bool matched = true;
                        for (int left = 1; left < searchBytes.Length; left++)
                        {
                            if (srcBytes[count + left] != searchBytes[left])
                            {
                                matched = false;
                                break;
                            }
                        }
                        if (matched)
                        {
                            return count;
                        }
                    }
                }
            }


            return -1;
        }

        /// <summary>
        /// Appends one read to BufList and extracts every complete frame it can. For each frame it
        /// finds the head, drops the bytes before it, reads the 10-byte header, waits until 10 +
        /// Len bytes are buffered, cuts the frame out, verifies its CRC and dispatches by CmdId. A
        /// partial frame stays in BufList for the next call. Only the receive thread calls this, so
        /// the three lists are never used by two threads at once.
        /// </summary>
        public void DecodeDemoKitMsg(byte[] data)
        {
            try
            {
                BufList.AddRange(data);
                int i = -1;
                // Fewer bytes than one header cannot hold a frame start, so decoding waits for the
                // next read.
                while (BufList.Count >= DemoKitByteLength)
                {
                    try
                    {
                        // Searches a fresh array copy of the whole buffer on each iteration. If no
                        // head is found, the bytes stay in place for the size cap at the end.
                        i = ByteIndexOf(BufList.ToArray(), DMKitMsgHead.Head);
                        if (i == -1)
                        {
                            break;
                        }
                        else
                        {
                            // Bytes before the head belong to no frame and are dropped.
                            BufList.RemoveRange(0, i);
                            i = 0;
                            // The head was found but the header is not complete yet, so the bytes
                            // are kept until more arrive.
                            if ((i + DemoKitByteLength) > BufList.Count)
                            {
                                break;
                            }
                        }
                        NavList.Clear();
                        NavList.AddRange(BufList.GetRange(i, DemoKitByteLength));

                        DMKitMsg demokitMsg;
                        demokitMsg.CmdId = 0;
                        demokitMsg.Len = 0;
                        demokitMsg.BoardId = 0;
                        demokitMsg.ImuId = 0;
                        demokitMsg.Crc = 0;

                        DecodeDemoKitHeadData(NavList.ToArray(), ref demokitMsg);

                        // A frame spans 10 + Len bytes, since DemoKitByteLength - CrcLength + Len
                        // + CrcLength reduces to that. Example: Len 54 needs 64 buffered bytes;
                        // with only 40 buffered, the loop breaks and waits.
                        if (BufList.Count >= (i + DemoKitByteLength - CrcLength + demokitMsg.Len + CrcLength))
                        {
                            // The board's receive time is stamped for every complete frame, before
                            // its CRC is checked.
                            m_DKInfo.RecvMsgTime = System.DateTime.Now;


                            NavList.Clear();
                            NavList.AddRange(BufList.GetRange(i, DemoKitByteLength - CrcLength + demokitMsg.Len + CrcLength));

                            // The frame leaves the buffer before it is validated, so a frame that
                            // fails any check below is discarded rather than scanned again.
                            BufList.RemoveRange(i,DemoKitByteLength - CrcLength + demokitMsg.Len + CrcLength);

                            // The last 4 bytes hold the CRC32 of all the bytes before them,
                            // computed with the same first argument that the senders in this class
                            // use.
                            UInt32 recvcrc = BitConverter.ToUInt32(NavList.ToArray(), NavList.Count - CrcLength);
                            //计算校验和
                            UInt32 crcvalue = Safe.crc_crc32(1, NavList.ToArray(), (UInt32)(NavList.Count - CrcLength));

                            // A Len below 4 leaves no room for the frame's own CRC and would make
                            // the payload length negative, so such a frame is dropped as well.
                            if (recvcrc != crcvalue || demokitMsg.Len < CrcLength)
                            {
                                NavList.Clear();
                                continue;
                            }

                            if (demokitMsg.CmdId == DMKitMsgHead.ImuMsgId)
                            {
                                // ImuInfo is indexed by ImuId - 1, so only ids 1 to 6 are
                                // accepted.
                                if (demokitMsg.ImuId < 1 || demokitMsg.ImuId > 6)
                                {
                                    NavList.Clear();
                                    continue;
                                }

                                m_DKInfo.ImuInfo[demokitMsg.ImuId - 1].RecvMsgTime = System.DateTime.Now;
                                m_DKInfo.ImuInfo[demokitMsg.ImuId - 1].bOnLine = 1;

                                ImuDataList.Clear();
                                // The inner message is the Len - 4 bytes after the header, that
                                // is, the frame without its outer header and outer CRC; it carries
                                // its own head and CRC. Example: Len 54 gives a 50-byte inner
                                // message at frame offsets 10 to 59.
                                ImuDataList.AddRange(NavList.GetRange(DemoKitByteLength, demokitMsg.Len - CrcLength));

                                // An inner info reply (id 261) returns 1 and is consumed here. Any
                                // other inner message, including one with a bad inner CRC, goes on
                                // to the sample and calibration decoders, and each of them checks
                                // the inner CRC again.
                                int ret = CheckImuInfoMsg(ImuDataList.ToArray(), demokitMsg.ImuId);
                                if (ret != 1)
                                {
                                    SetValuesImu(ImuDataList.ToArray(), demokitMsg.BoardId, demokitMsg.ImuId);

                                    CheckCalibreateMsg(ImuDataList.ToArray(), demokitMsg.ImuId);

                                    // Raw inner bytes are forwarded only for the IMU last chosen
                                    // by a click while output is on, or for any IMU while
                                    // bWriteCalibrate is set.
                                    if ((m_bOutPutData && m_nCurImuId == demokitMsg.ImuId) || bWriteCalibrate)
                                    {
                                        RecevieData(ImuDataList.ToArray(), demokitMsg.BoardId, demokitMsg.ImuId);
                                    }
                                }
                            }
                            else if (demokitMsg.CmdId == DMKitMsgHead.DemoKitInfoMsgId)
                            {
                                // Board info reply: the versions and serial are stored, then each
                                // IMU's info is requested and output is switched on.
                                // SendCmd_GetImuInfoState sleeps 10 ms per IMU, so this holds up
                                // the receive thread for about 60 ms.
                                m_DKInfo.bOnLine = 1;
                                ImuDataList.Clear();
                                ImuDataList.AddRange(NavList.GetRange(DemoKitByteLength, demokitMsg.Len - CrcLength));

                                SetValuesDemoKit(ImuDataList.ToArray());

                                SendCmd_GetImuInfoState();
                                SendCmd_SetOutPut();

                            }
                            else if (demokitMsg.CmdId == DMKitMsgHead.DemoKitOutPutMsgId)
                            {

                            }
                            else if (demokitMsg.CmdId == DMKitMsgHead.DemoKitStopOutPutMsgId)
                            {

                            }

                            ImuDataList.Clear();
                            NavList.Clear();
                        }
                        else
                        {
                            break;
                        }

                    }
                    catch (Exception ex)
                    {

                    }

                }

                // Forced collection, which Collect limits to once per 500 ms.
                Collect();



            }
            catch (Exception ex)
            {
                // An exception outside the per-frame try returns early and skips the size cap
                // below.
                return;
            }

            // Caps the accumulator when frames cannot be extracted: above 5120 bytes, the oldest
            // 2560 are dropped. Example: 6000 buffered bytes with no head shrink to 3440.
            if (BufList.Count > 5 * 1024)
            {
                BufList.RemoveRange(0, 2560);
            }

        }

        /// <summary>
        /// Runs a full garbage collection and waits for pending finalizers once at least 500 ms
        /// have passed since the last run. It is called on the receive thread after each decode, so
        /// that thread pauses for the collection.
        /// </summary>
        public void Collect()
        {
            if (DateTime.Now >= CollectTime.AddMilliseconds(500))
            {
                try
                {
                    CollectTime = DateTime.Now;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                catch (Exception ex)
                {

                }

            }

        }

        /// <summary>
        /// Handles inner status replies. Once the inner CRC matches, inner id 4 sets the IMU's
        /// bWriteCalibrate and inner id 5 sets its bWriteFlash, each true when the byte at offset 4
        /// is nonzero. Id 5 is the inner id that SendCmd_SaveFlash sends. The caller has already
        /// limited imuid to 1 to 6.
        /// </summary>
        private void CheckCalibreateMsg(byte[] data, int imuid)
        {
            UInt32 recvcrc = BitConverter.ToUInt32(data, data.Length - CrcLength);
            //计算校验和
            UInt32 crcvalue = Safe.crc_crc32(1, data, (UInt32)(data.Length - CrcLength));

            if (recvcrc != crcvalue)
            {
                return;
            }


            ushort rcvmsgid = BitConverter.ToUInt16(data, 2);
            byte rcvsubmsgid = data[2 + 2];
            ushort rcvlen = BitConverter.ToUInt16(data, 2 + 3);

            if (rcvmsgid == 4)
            {
                m_DKInfo.ImuInfo[imuid - 1].bWriteCalibrate = rcvsubmsgid > 0;
            }
            else if (rcvmsgid == 5)
            {
                m_DKInfo.ImuInfo[imuid - 1].bWriteFlash = rcvsubmsgid > 0;
            }


        }


        /// <summary>
        /// Parses an inner info reply. It returns 1 when parsed, 2 on an inner CRC mismatch and 3
        /// for any other inner id. The id is at offset 2, three version triplets (IMU software, IMU
        /// hardware, board) fill bytes 7 to 15, and twelve 32-bit words from offset 16 form three
        /// serial numbers of four words each. A message shorter than 64 bytes makes BitConverter
        /// throw, and the caller's per-frame catch absorbs it.
        /// </summary>
        private int CheckImuInfoMsg(byte[] data, int imuid)
        {
            UInt32 recvcrc = BitConverter.ToUInt32(data, data.Length - CrcLength);
            //计算校验和
            UInt32 crcvalue = Safe.crc_crc32(1, data, (UInt32)(data.Length - CrcLength));

            if (recvcrc != crcvalue)
            {
                return 2;

            }

            ushort rcvmsgid = BitConverter.ToUInt16(data, 2);
            byte rcvsubmsgid = data[2 + 2];
            ushort rcvlen = BitConverter.ToUInt16(data, 2 + 3);

            if (rcvmsgid != 261)
            {
                return 3;
            }

            byte bImuSoftwareVer_Param1 = data[2 + 5];
            byte bImuSoftwareVer_Param2 = data[2 + 5 + 1];
            byte bImuSoftwareVer_Param3 = data[2 + 5 + 2];

            byte bImuHardwareVer_Param1 = data[2 + 5 + 3];
            byte bImuHardwareVer_Param2 = data[2 + 5 + 4];
            byte bImuHardwareVer_Param3 = data[2 + 5 + 5];

            byte bBoardVer_Param1 = data[2 + 5 + 6];
            byte bBoardVer_Param2 = data[2 + 5 + 7];
            byte bBoardVer_Param3 = data[2 + 5 + 8];

            UInt32 bsn1 = BitConverter.ToUInt32(data, 2 + 5 + 9);
            UInt32 bsn2 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 4);
            UInt32 bsn3 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 8);
            UInt32 bsn4 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 12);

            UInt32 bsn11 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 16);
            UInt32 bsn12 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 20);
            UInt32 bsn13 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 24);
            UInt32 bsn14 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 28);

            UInt32 bsn21 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 32);
            UInt32 bsn22 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 36);
            UInt32 bsn23 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 40);
            UInt32 bsn24 = BitConverter.ToUInt32(data, 2 + 5 + 9 + 44);


            m_DKInfo.ImuInfo[imuid - 1].bId = (UInt32)imuid;
            // Each serial is its four words in decimal joined by dashes: words 1, 2, 3, 4 give
            // SN=1-2-3-4.
            m_DKInfo.ImuInfo[imuid - 1].strSn = string.Format("SN={0}-{1}-{2}-{3}", bsn1, bsn2, bsn3, bsn4);
            m_DKInfo.ImuInfo[imuid - 1].strSn1 = string.Format("SN1={0}-{1}-{2}-{3}", bsn11, bsn12, bsn13, bsn14);
            m_DKInfo.ImuInfo[imuid - 1].strSn2 = string.Format("SN2={0}-{1}-{2}-{3}", bsn21, bsn22, bsn23, bsn24);

     

            // Each version string shows its three bytes: bytes 1, 2, 0 give Ver1.2.0.
            m_DKInfo.ImuInfo[imuid - 1].strImuSoftwareVer = string.Format("Ver{0}.{1}.{2}", bImuSoftwareVer_Param1, bImuSoftwareVer_Param2, bImuSoftwareVer_Param3);
            m_DKInfo.ImuInfo[imuid - 1].strImuHardwareVer = string.Format("Ver{0}.{1}.{2}", bImuHardwareVer_Param1, bImuHardwareVer_Param2, bImuHardwareVer_Param3);
            m_DKInfo.ImuInfo[imuid - 1].strBoardVer = string.Format("Ver{0}.{1}.{2}", bBoardVer_Param1, bBoardVer_Param2, bBoardVer_Param3);
            m_DKInfo.ImuInfo[imuid - 1].bOnLine = 1;

            // Invoke is synchronous, so the receive thread waits until the UI thread has rebuilt
            // all six tooltips.
            this.Dispatcher.Invoke(() =>
            {
                MakeImuToolTip();
            });

            return 1;
        }


        /// <summary>
        /// Decodes one inner sample message into the public sample fields and queues a CSV row for
        /// that IMU's file. It returns false on a wrong head, a bad inner CRC or a read past the
        /// end, and true otherwise, including for inner ids it does not handle. Three layouts are
        /// told apart by the inner id at offset 2: 513, 512 and 2.
        /// </summary>
        private bool SetValuesImu(byte[] data, int boardid,int imuid)
        {
            try
            {
                if (data[0] != NavHead[0] || data[1] != NavHead[1])
                {
                    return false;
                }


                UInt32 recvcrc = BitConverter.ToUInt32(data, data.Length - CrcLength);
                //计算校验和
                UInt32 crcvalue = Safe.crc_crc32(1, data, (UInt32)(data.Length - CrcLength));

                if (recvcrc != crcvalue)
                {
                    return false;
                }


                ushort rcvmsgid = BitConverter.ToUInt16(data, 2);

                // Id 513 carries temperature at offset 7, gyro rates at 11, 15 and 19 and
                // accelerations at 23, 27 and 31, all 32-bit floats. It has no time or attitude,
                // so those columns are written as 0.
                if (rcvmsgid == 513)
                {
                    byte bImuTempstatus = data[2 + 2];
                    ushort nImuExioStaus = BitConverter.ToUInt16(data, 2 + 3);
                    imuUs = 0;
                    Pitch = 0;
                    Roll = 0;
                    Yaw = 0;
                    // Every value is rounded to 4 decimals, so 0.123456 becomes 0.1235. The row
                    // text uses the current culture's number format.
                    imuTemp = Math.Round(BitConverter.ToSingle(data, 2 + 5), 4);

                    Gyro_x = Math.Round(BitConverter.ToSingle(data, 2 + 9), 4);
                    Gyro_y = Math.Round(BitConverter.ToSingle(data, 2 + 13), 4);
                    Gyro_z = Math.Round(BitConverter.ToSingle(data, 2 + 17), 4);
                    Acc_x = Math.Round(BitConverter.ToSingle(data, 2 + 21), 4);
                    Acc_y = Math.Round(BitConverter.ToSingle(data, 2 + 25), 4);
                    Acc_z = Math.Round(BitConverter.ToSingle(data, 2 + 29), 4);

                    string recvstr = string.Empty;

                    recvstr = Roll + ", " + Pitch + ", " + Yaw + ", " + Acc_x + ", " + Acc_y + ", " + Acc_z + ", " + Gyro_x + ", " + Gyro_y + ", " + Gyro_z + ", " + imuUs + ", " + imuTemp;


                    // An id outside 1 to 6 queues nothing; the caller has already limited ImuId to
                    // that range.
                    switch (imuid)
                    {
                        case 1:
                            msgQueue1.Enqueue(recvstr);
                            break;
                        case 2:
                            msgQueue2.Enqueue(recvstr);
                            break;
                        case 3:
                            msgQueue3.Enqueue(recvstr);
                            break;
                        case 4:
                            msgQueue4.Enqueue(recvstr);
                            break;
                        case 5:
                            msgQueue5.Enqueue(recvstr);
                            break;
                        case 6:
                            msgQueue6.Enqueue(recvstr);
                            break;
                        default:
                            break;
                    }


                }
                else if (rcvmsgid == 512)
                {
                    // Id 512 skips offsets 4 to 6, then has a 32-bit time at offset 7 and eleven
                    // floats from offset 11 to 47: pitch, roll, yaw, three accelerations, three
                    // gyro rates and temperature.
                    byte bImuTempstatus = data[2 + 2];
                    ushort nImuExioStaus = BitConverter.ToUInt16(data, 2 + 3);
                    imuUs = BitConverter.ToUInt32(data, 2 + 5);
                    Pitch = Math.Round(BitConverter.ToSingle(data, 2 + 9), 4);
                    Roll = Math.Round(BitConverter.ToSingle(data, 2 + 13), 4);
                    Yaw = Math.Round(BitConverter.ToSingle(data, 2 + 17), 4);
                    Acc_x = Math.Round(BitConverter.ToSingle(data, 2 + 21), 4);
                    Acc_y = Math.Round(BitConverter.ToSingle(data, 2 + 25), 4);
                    Acc_z = Math.Round(BitConverter.ToSingle(data, 2 + 29), 4);
                    Gyro_x = Math.Round(BitConverter.ToSingle(data, 2 + 33), 4);
                    Gyro_y = Math.Round(BitConverter.ToSingle(data, 2 + 37), 4);
                    Gyro_z = Math.Round(BitConverter.ToSingle(data, 2 + 41), 4);
                    imuTemp = Math.Round(BitConverter.ToSingle(data, 2 + 45), 4);

                    string recvstr = Roll + ", " + Pitch + ", " + Yaw + ", " + Acc_x + ", " + Acc_y + ", " + Acc_z + ", " + Gyro_x + ", " + Gyro_y + ", " + Gyro_z + ", " + imuUs + ", " + imuTemp;


                    switch (imuid)
                    {
                        case 1:
                            msgQueue1.Enqueue(recvstr);
                            break;
                        case 2:
                            msgQueue2.Enqueue(recvstr);
                            break;
                        case 3:
                            msgQueue3.Enqueue(recvstr);
                            break;
                        case 4:
                            msgQueue4.Enqueue(recvstr);
                            break;
                        case 5:
                            msgQueue5.Enqueue(recvstr);
                            break;
                        case 6:
                            msgQueue6.Enqueue(recvstr);
                            break;
                        default:
                            break;
                    }


                }
                else if (rcvmsgid == 2)
                {
                    // Id 2 has the same fields as 512 but starts one byte earlier: the 16-bit word
                    // sits at 4, the time at 6, and the floats run from 10 to 46.
                    ushort nImuExioStaus = BitConverter.ToUInt16(data, 2 + 2);
                    imuUs = BitConverter.ToUInt32(data, 2 + 4);
                    Pitch = Math.Round(BitConverter.ToSingle(data, 2 + 8), 4);
                    Roll = Math.Round(BitConverter.ToSingle(data, 2 + 12), 4);
                    Yaw = Math.Round(BitConverter.ToSingle(data, 2 + 16), 4);
                    Acc_x = Math.Round(BitConverter.ToSingle(data, 2 + 20), 4);
                    Acc_y = Math.Round(BitConverter.ToSingle(data, 2 + 24), 4);
                    Acc_z = Math.Round(BitConverter.ToSingle(data, 2 + 28), 4);
                    Gyro_x = Math.Round(BitConverter.ToSingle(data, 2 + 32), 4);
                    Gyro_y = Math.Round(BitConverter.ToSingle(data, 2 + 36), 4);
                    Gyro_z = Math.Round(BitConverter.ToSingle(data, 2 + 40), 4);
                    imuTemp = Math.Round(BitConverter.ToSingle(data, 2 + 44), 4);

                    string recvstr = Roll + ", " + Pitch + ", " + Yaw + ", " + Acc_x + ", " + Acc_y + ", " + Acc_z + ", " + Gyro_x + ", " + Gyro_y + ", " + Gyro_z + ", " + imuUs + ", " + imuTemp;


                    switch (imuid)
                    {
                        case 1:
                            msgQueue1.Enqueue(recvstr);
                            break;
                        case 2:
                            msgQueue2.Enqueue(recvstr);
                            break;
                        case 3:
                            msgQueue3.Enqueue(recvstr);
                            break;

                        case 4:
                            msgQueue4.Enqueue(recvstr);
                            break;
                        case 5:
                            msgQueue5.Enqueue(recvstr);
                            break;
                        case 6:
                            msgQueue6.Enqueue(recvstr);
                            break;

                        default:
                            break;
                    }



                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a message too short for its layout, returns false; fields
                // assigned before the failing read keep their new values.
                return false;
            }
        }

        private void ImuRecordData(int boardid, int imuid)
        {
            try
            {
                string sValues = Roll + ", " + Pitch + ", " + Yaw + ", " + Acc_x + ", " + Acc_y + ", " + Acc_z + ", " + Gyro_x + ", " + Gyro_y + ", " + Gyro_z + ", " + imuUs + ", " + imuTemp;
                string filename = "ImuData-" + boardid.ToString() + "-" + imuid.ToString() + ".csv";
                FH.WriteTxtEx(sValues, filename,6);
                sValues = null;
                filename = null;
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Parses the board info payload: an id byte at 0, software version in bytes 1 to 3,
        /// hardware version in bytes 4 to 6 and four 32-bit serial words from offset 7, so at least
        /// 23 bytes are needed. Example: version bytes 2, 1, 0 give ver2-1-0. A failure is logged
        /// and returns false.
        /// </summary>
        private bool SetValuesDemoKit(byte[] data)
        {
            byte id;
            try
            {
                id = data[0];
                byte bsw_ver1 = data[1];
                byte bsw_ver2 = data[2];
                byte bsw_ver3 = data[3];

                m_DKInfo.strDKSoftwareVer = string.Format("ver{0}-{1}-{2}", bsw_ver1, bsw_ver2, bsw_ver3);


                byte bhw_ver1 = data[4];
                byte bhw_ver2 = data[5];
                byte bhw_ver3 = data[6];

                m_DKInfo.strDKHardwareVer = string.Format("ver{0}-{1}-{2}", bhw_ver1, bhw_ver2, bhw_ver3);

                UInt32 sn1 = BitConverter.ToUInt32(data, 7);
                UInt32 sn2 = BitConverter.ToUInt32(data, 11);
                UInt32 sn3 = BitConverter.ToUInt32(data, 15);
                UInt32 sn4 = BitConverter.ToUInt32(data, 19);

                m_DKInfo.strSn = string.Format("ver{0}-{1}-{2}-{3}", sn1, sn2, sn3, sn4);


                this.Dispatcher.Invoke(() =>
                {
                    // The button shows the id taken from the payload, while the tooltip built next
                    // uses m_DKInfo.bId. Invoke blocks the receive thread until the UI thread has
                    // finished both steps.
                    btBord.Content = id;
                    MakeDemoKitToolTip();
                });
            }
            catch (Exception ex)
            {
                AddLog(ex.Message);
                return false;
            }

            
            return true;
        }

        /// <summary>
        /// Sets a control property, so it must run on the UI thread; SetValuesDemoKit calls it
        /// through Dispatcher.Invoke.
        /// </summary>
        private void MakeDemoKitToolTip()
        {
            btBord.ToolTip = string.Format("DemoKit Id:{0}\n 软件版本:{1}\n 硬件版本:{2}\n ", m_DKInfo.bId, m_DKInfo.strDKSoftwareVer, m_DKInfo.strDKHardwareVer) + "SN:" + m_DKInfo.strSn;

        }

        /// <summary>
        /// Rebuilds all six IMU tooltips from ImuInfo on the UI thread, into which CheckImuInfoMsg
        /// marshals the call.
        /// </summary>
        private void MakeImuToolTip()
        {
            btImu1.ToolTip = "软件版本:" + m_DKInfo.ImuInfo[0].strImuSoftwareVer + "\n硬件版本:" + m_DKInfo.ImuInfo[0].strImuHardwareVer + "\n底板版本:" + m_DKInfo.ImuInfo[0].strBoardVer + "\n IMU SN:" + m_DKInfo.ImuInfo[0].strSn + "\n IMU240 SN:" + m_DKInfo.ImuInfo[0].strSn1 + "\n IMU4311 SN:" + m_DKInfo.ImuInfo[0].strSn2;
            btImu2.ToolTip = "软件版本:" + m_DKInfo.ImuInfo[1].strImuSoftwareVer + "\n硬件版本:" + m_DKInfo.ImuInfo[1].strImuHardwareVer + "\n底板版本:" + m_DKInfo.ImuInfo[1].strBoardVer + "\n IMU SN:" + m_DKInfo.ImuInfo[1].strSn + "\n IMU240 SN:" + m_DKInfo.ImuInfo[1].strSn1 + "\n IMU4311 SN:" + m_DKInfo.ImuInfo[1].strSn2;
            btImu3.ToolTip = "软件版本:" + m_DKInfo.ImuInfo[2].strImuSoftwareVer + "\n硬件版本:" + m_DKInfo.ImuInfo[2].strImuHardwareVer + "\n底板版本:" + m_DKInfo.ImuInfo[2].strBoardVer + "\n IMU SN:" + m_DKInfo.ImuInfo[2].strSn + "\n IMU240 SN:" + m_DKInfo.ImuInfo[2].strSn1 + "\n IMU4311 SN:" + m_DKInfo.ImuInfo[2].strSn2;
            btImu4.ToolTip = "软件版本:" + m_DKInfo.ImuInfo[3].strImuSoftwareVer + "\n硬件版本:" + m_DKInfo.ImuInfo[3].strImuHardwareVer + "\n底板版本:" + m_DKInfo.ImuInfo[3].strBoardVer + "\n IMU SN:" + m_DKInfo.ImuInfo[3].strSn + "\n IMU240 SN:" + m_DKInfo.ImuInfo[3].strSn1 + "\n IMU4311 SN:" + m_DKInfo.ImuInfo[3].strSn2;
            btImu5.ToolTip = "软件版本:" + m_DKInfo.ImuInfo[4].strImuSoftwareVer + "\n硬件版本:" + m_DKInfo.ImuInfo[4].strImuHardwareVer + "\n底板版本:" + m_DKInfo.ImuInfo[4].strBoardVer + "\n IMU SN:" + m_DKInfo.ImuInfo[4].strSn + "\n IMU240 SN:" + m_DKInfo.ImuInfo[4].strSn1 + "\n IMU4311 SN:" + m_DKInfo.ImuInfo[4].strSn2;
            btImu6.ToolTip = "软件版本:" + m_DKInfo.ImuInfo[5].strImuSoftwareVer + "\n硬件版本:" + m_DKInfo.ImuInfo[5].strImuHardwareVer + "\n底板版本:" + m_DKInfo.ImuInfo[5].strBoardVer + "\n IMU SN:" + m_DKInfo.ImuInfo[5].strSn + "\n IMU240 SN:" + m_DKInfo.ImuInfo[5].strSn1 + "\n IMU4311 SN:" + m_DKInfo.ImuInfo[5].strSn2;


        }

        /// <summary>
        /// Encodes the string with Encoding.Default. Both overloads write synchronously to the
        /// current client stream, drop the message when there is no stream, and return true either
        /// way; a write on a broken connection throws to the caller.
        /// </summary>
        public bool SendMessage(string msg)
        {
            Byte[] msgbyte = Encoding.Default.GetBytes(msg);

            if (m_clientstream != null)
            {
                m_clientstream.Write(msgbyte, 0, msgbyte.Length);
            }

            return true;
        }

        public bool SendMessage(byte[] msg)
        {
            if (m_clientstream != null)
            {
                m_clientstream.Write(msg, 0, msg.Length);
            }

            return true;
        }


        /// <summary>
        /// Sets the board id used in outgoing frames, CSV file names and the board tooltip. It
        /// touches a control, so call it on the UI thread, and call it before StartServer so the
        /// file names carry the id.
        /// </summary>
        public void SetDemoKitId(byte bordid)
        {
            btBord.Content = bordid;
            m_DKInfo.bId = bordid;

        }

        /// <summary>
        /// Sets the board online flag and its button color directly; values other than 0 or 1 leave
        /// the color unchanged. The refresh task repaints the button from m_bConnected within 200
        /// ms anyway.
        /// </summary>
        public void SetDemoKitState(byte state)
        {
            m_DKInfo.bOnLine = state;

            if (m_DKInfo.bOnLine == 0)
            {
                btBord.Background = new SolidColorBrush(Colors.Red);
            }
            else if (m_DKInfo.bOnLine == 1)
            {
                btBord.Background = new SolidColorBrush(Colors.Green);
            }

        }

        /// <summary>
        /// Clears the online, selection, enable, version-number and calibration flags of all six
        /// IMUs. bId, receive times, version strings and serials are kept, so the button mapping
        /// and the tooltips stay as they were until new replies arrive.
        /// </summary>
        private void ResetImuInfo()
        {
            m_DKInfo.ImuInfo[0].bOnLine = 0;
            m_DKInfo.ImuInfo[0].bSelect = false;
            m_DKInfo.ImuInfo[0].bEnable = 0;
            m_DKInfo.ImuInfo[0].nImuSoftwareVer = 0;
            m_DKInfo.ImuInfo[0].nImuHardwareVer = 0;
            m_DKInfo.ImuInfo[0].nSn = 0;
            m_DKInfo.ImuInfo[0].bWriteCalibrate = false;
            m_DKInfo.ImuInfo[0].bWriteFlash = false;


            m_DKInfo.ImuInfo[1].bOnLine = 0;
            m_DKInfo.ImuInfo[1].bSelect = false;
            m_DKInfo.ImuInfo[1].bEnable = 0;
            m_DKInfo.ImuInfo[1].nImuSoftwareVer = 0;
            m_DKInfo.ImuInfo[1].nImuHardwareVer = 0;
            m_DKInfo.ImuInfo[1].nSn = 0;
            m_DKInfo.ImuInfo[1].bWriteCalibrate = false;
            m_DKInfo.ImuInfo[1].bWriteFlash = false;

            m_DKInfo.ImuInfo[2].bOnLine = 0;
            m_DKInfo.ImuInfo[2].bSelect = false;
            m_DKInfo.ImuInfo[2].bEnable = 0;
            m_DKInfo.ImuInfo[2].nImuSoftwareVer = 0;
            m_DKInfo.ImuInfo[2].nImuHardwareVer = 0;
            m_DKInfo.ImuInfo[2].nSn = 0;
            m_DKInfo.ImuInfo[2].bWriteCalibrate = false;
            m_DKInfo.ImuInfo[2].bWriteFlash = false;


            m_DKInfo.ImuInfo[3].bOnLine = 0;
            m_DKInfo.ImuInfo[3].bSelect = false;
            m_DKInfo.ImuInfo[3].bEnable = 0;
            m_DKInfo.ImuInfo[3].nImuSoftwareVer = 0;
            m_DKInfo.ImuInfo[3].nImuHardwareVer = 0;
            m_DKInfo.ImuInfo[3].nSn = 0;
            m_DKInfo.ImuInfo[3].bWriteCalibrate = false;
            m_DKInfo.ImuInfo[3].bWriteFlash = false;


            m_DKInfo.ImuInfo[4].bOnLine = 0;
            m_DKInfo.ImuInfo[4].bSelect = false;
            m_DKInfo.ImuInfo[4].bEnable = 0;
            m_DKInfo.ImuInfo[4].nImuSoftwareVer = 0;
            m_DKInfo.ImuInfo[4].nImuHardwareVer = 0;
            m_DKInfo.ImuInfo[4].nSn = 0;
            m_DKInfo.ImuInfo[4].bWriteCalibrate = false;
            m_DKInfo.ImuInfo[4].bWriteFlash = false;


            m_DKInfo.ImuInfo[5].bOnLine = 0;
            m_DKInfo.ImuInfo[5].bSelect = false;
            m_DKInfo.ImuInfo[5].bEnable = 0;
            m_DKInfo.ImuInfo[5].nImuSoftwareVer = 0;
            m_DKInfo.ImuInfo[5].nImuHardwareVer = 0;
            m_DKInfo.ImuInfo[5].nSn = 0;
            m_DKInfo.ImuInfo[5].bWriteCalibrate = false;
            m_DKInfo.ImuInfo[5].bWriteFlash = false;
        }

        /// <summary>
        /// Turns forwarding to RecevieData on or off. Turning it off also unselects every IMU, so
        /// online buttons go from yellow back to green on the next repaint; turning it on selects
        /// nothing.
        /// </summary>
        public void SetOutData(bool state)
        {
            m_bOutPutData = state;

            if (!state)
            {
                m_DKInfo.ImuInfo[0].bSelect = false;
                m_DKInfo.ImuInfo[1].bSelect = false;
                m_DKInfo.ImuInfo[2].bSelect = false;
                m_DKInfo.ImuInfo[3].bSelect = false;
                m_DKInfo.ImuInfo[4].bSelect = false;
                m_DKInfo.ImuInfo[5].bSelect = false;

            }
        }

        /// <summary>
        /// Toggles IMU 1's selection, clears the other five, routes output to IMU 1 and reports it
        /// through GetImuId. A second click unselects the button but leaves output routed to IMU 1.
        /// The other five click handlers do the same for their own IMU.
        /// </summary>
        private void btImu1_Click(object sender, RoutedEventArgs e)
        {
            m_nCurImuId = 1;
            m_DKInfo.ImuInfo[0].bSelect = !m_DKInfo.ImuInfo[0].bSelect;
            m_DKInfo.ImuInfo[1].bSelect =  false;
            m_DKInfo.ImuInfo[2].bSelect = false;
            m_DKInfo.ImuInfo[3].bSelect = false;
            m_DKInfo.ImuInfo[4].bSelect = false;
            m_DKInfo.ImuInfo[5].bSelect = false;
            m_bOutPutData = true;
            GetImuId(m_DKInfo.bId,m_nCurImuId);
        }

        private void btImu2_Click(object sender, RoutedEventArgs e)
        {
            m_nCurImuId = 2;
            m_DKInfo.ImuInfo[1].bSelect = !m_DKInfo.ImuInfo[1].bSelect;
            m_DKInfo.ImuInfo[0].bSelect = false;
            m_DKInfo.ImuInfo[2].bSelect = false;
            m_DKInfo.ImuInfo[3].bSelect = false;
            m_DKInfo.ImuInfo[4].bSelect = false;
            m_DKInfo.ImuInfo[5].bSelect = false;
            m_bOutPutData = true;
            GetImuId(m_DKInfo.bId,m_nCurImuId);
        }

        private void btImu5_Click(object sender, RoutedEventArgs e)
        {
            m_nCurImuId = 5;
            m_DKInfo.ImuInfo[4].bSelect = !m_DKInfo.ImuInfo[4].bSelect;
            m_DKInfo.ImuInfo[0].bSelect = false;
            m_DKInfo.ImuInfo[1].bSelect = false;
            m_DKInfo.ImuInfo[2].bSelect = false;
            m_DKInfo.ImuInfo[3].bSelect = false;
            m_DKInfo.ImuInfo[5].bSelect = false;
            m_bOutPutData = true;
            GetImuId(m_DKInfo.bId,m_nCurImuId);
        }

        private void btImu3_Click(object sender, RoutedEventArgs e)
        {
            m_nCurImuId = 3;
            m_DKInfo.ImuInfo[2].bSelect = !m_DKInfo.ImuInfo[2].bSelect;
            m_DKInfo.ImuInfo[0].bSelect = false;
            m_DKInfo.ImuInfo[1].bSelect = false;
            m_DKInfo.ImuInfo[3].bSelect = false;
            m_DKInfo.ImuInfo[4].bSelect = false;
            m_DKInfo.ImuInfo[5].bSelect = false;
            m_bOutPutData = true;
            GetImuId(m_DKInfo.bId,m_nCurImuId);
        }

        private void btImu4_Click(object sender, RoutedEventArgs e)
        {
            m_nCurImuId = 4;
            m_DKInfo.ImuInfo[3].bSelect = !m_DKInfo.ImuInfo[3].bSelect;
            m_DKInfo.ImuInfo[0].bSelect = false;
            m_DKInfo.ImuInfo[1].bSelect = false;
            m_DKInfo.ImuInfo[2].bSelect = false;
            m_DKInfo.ImuInfo[4].bSelect = false;
            m_DKInfo.ImuInfo[5].bSelect = false;
            m_bOutPutData = true;
            GetImuId(m_DKInfo.bId,m_nCurImuId);
        }

        private void btImu6_Click(object sender, RoutedEventArgs e)
        {
            m_nCurImuId = 6;
            m_DKInfo.ImuInfo[5].bSelect = !m_DKInfo.ImuInfo[5].bSelect;
            m_DKInfo.ImuInfo[0].bSelect = false;
            m_DKInfo.ImuInfo[1].bSelect = false;
            m_DKInfo.ImuInfo[2].bSelect = false;
            m_DKInfo.ImuInfo[3].bSelect = false;
            m_DKInfo.ImuInfo[4].bSelect = false;
            m_bOutPutData = true;
            GetImuId(m_DKInfo.bId,m_nCurImuId);
        }

        /// <summary>
        /// Sends one info request per IMU from 1 to 6. Each request is an inner message with id
        /// 261, length 0 and its own CRC, wrapped in an outer frame with command 1, Len 14, the
        /// board id and the IMU id. The outer CRC covers the header and the inner message. Replies
        /// come back as inner id 261 and CheckImuInfoMsg parses them.
        /// </summary>
        public void SendCmd_GetImuInfoState()
        {
            
            DMKitMsg demokitMsg;
            demokitMsg = new DMKitMsg();
            ImuMsgHead msg = new ImuMsgHead();
            List<byte> SendList = new List<byte>();
            List<byte> tempList = new List<byte>();

            for (int i = 1; i <= 6; i++)
            {
                demokitMsg.CmdId = 1;
                demokitMsg.Len = 14;
                demokitMsg.BoardId = m_DKInfo.bId;

                demokitMsg.ImuId = (UInt16)i;

                msg.Id = 261;
                msg.Len = 0;

                tempList.AddRange(msg.Head);
                tempList.AddRange(BitConverter.GetBytes(msg.Id));
                tempList.AddRange(BitConverter.GetBytes(msg.Len));

                msg.Crc = Safe.crc_crc32(1, tempList.ToArray(), (uint)(tempList.Count));

                tempList.AddRange(BitConverter.GetBytes(msg.Crc));


                SendList.AddRange(DMKitMsgHead.Head);
                SendList.AddRange(BitConverter.GetBytes(demokitMsg.CmdId));
                SendList.AddRange(BitConverter.GetBytes(demokitMsg.Len));
                SendList.AddRange(BitConverter.GetBytes(demokitMsg.BoardId));
                SendList.AddRange(BitConverter.GetBytes(demokitMsg.ImuId));
                SendList.AddRange(tempList.ToArray());

                demokitMsg.Crc = Safe.crc_crc32(1, SendList.ToArray(), (UInt32)SendList.Count);
                SendList.AddRange(BitConverter.GetBytes(demokitMsg.Crc));

                SendMessage(SendList.ToArray());

                // Both lists are cleared so each IMU's frame starts empty. The sleep reuses
                // DemoKitByteLength as 10 ms to space out the six requests.
                SendList.Clear();
                tempList.Clear();
                Thread.Sleep(DemoKitByteLength);
            }
            
        }


        /// <summary>
        /// Board info request: command 2 and Len 4, so only the CRC follows the header, with IMU id
        /// 0. Setting m_bGetDemoKitInfo stops the receive loop from sending it again on this
        /// connection.
        /// </summary>
        public void SendCmd_GetDemoKitInfoState()
        {
            DMKitMsg demokitMsg;
            demokitMsg = new DMKitMsg();

            demokitMsg.CmdId = 2;
            demokitMsg.Len = 4;
            demokitMsg.BoardId = m_DKInfo.bId;

            demokitMsg.ImuId = 0;
            List<byte> SendList = new List<byte>();
            SendList.AddRange(DMKitMsgHead.Head);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.CmdId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Len));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.BoardId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.ImuId));
            demokitMsg.Crc = Safe.crc_crc32(1, SendList.ToArray(), (UInt32)SendList.Count);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Crc));

            SendMessage(SendList.ToArray());
            SendList.Clear();

            m_bGetDemoKitInfo = true;
        }

        /// <summary>
        /// Asks the board to start output with command 3, Len 4 and board and IMU id 0.
        /// DecodeDemoKitMsg sends it after each board info reply.
        /// </summary>
        public void SendCmd_SetOutPut()
        {
            DMKitMsg demokitMsg;
            demokitMsg = new DMKitMsg();

            demokitMsg.CmdId = 3;
            demokitMsg.Len = 4;
            demokitMsg.BoardId = 0;
            demokitMsg.ImuId = 0;
            List<byte> SendList = new List<byte>();
            SendList.AddRange(DMKitMsgHead.Head);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.CmdId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Len));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.BoardId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.ImuId));
            demokitMsg.Crc = Safe.crc_crc32(1, SendList.ToArray(), (UInt32)(SendList.Count));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Crc));

            SendMessage(SendList.ToArray());
            SendList.Clear();


        }

        /// <summary>
        /// Stop-output command, built the same way with command 4; StopServer sends it before
        /// closing the socket.
        /// </summary>
        public void SendCmd_SetStopOutPut()
        {
            DMKitMsg demokitMsg;
            demokitMsg = new DMKitMsg();

            demokitMsg.CmdId = 4;
            demokitMsg.Len = 4;
            demokitMsg.BoardId = 0;
            demokitMsg.ImuId = 0;
            List<byte> SendList = new List<byte>();
            SendList.AddRange(DMKitMsgHead.Head);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.CmdId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Len));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.BoardId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.ImuId));
            demokitMsg.Crc = Safe.crc_crc32(1, SendList.ToArray(), (UInt32)(SendList.Count));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Crc));

            SendMessage(SendList.ToArray());
            SendList.Clear();
        }

        /// <summary>
        /// Clears the flag that forwards every IMU's payload to RecevieData regardless of
        /// selection.
        /// </summary>
        public void FinshWriteCalibrate()
        {
            bWriteCalibrate = false;
        }

        public void WriteCalibrate()
        {
        }



        /// <summary>
        /// Sends an inner command with id 5 and no data to the given IMU, framed like the info
        /// request. The status reply with inner id 5 is handled by CheckCalibreateMsg, which sets
        /// that IMU's bWriteFlash.
        /// </summary>
        public void SendCmd_SaveFlash(UInt16 id)
        {
           DMKitMsg demokitMsg;
            demokitMsg = new DMKitMsg();
            ImuSetMsgHead msg = new ImuSetMsgHead();
            List<byte> SendList = new List<byte>();
            List<byte> tempList = new List<byte>();

            demokitMsg.CmdId = 1;
            demokitMsg.Len = 14;
            demokitMsg.BoardId = m_DKInfo.bId;

            demokitMsg.ImuId = id;

            msg.Id = 5;
            msg.Len = 0;

            tempList.AddRange(msg.Head);
            tempList.AddRange(BitConverter.GetBytes(msg.Id));
            tempList.AddRange(BitConverter.GetBytes(msg.Len));

            msg.Crc = Safe.crc_crc32(1, tempList.ToArray(), (uint)(tempList.Count));

            tempList.AddRange(BitConverter.GetBytes(msg.Crc));


            SendList.AddRange(DMKitMsgHead.Head);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.CmdId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Len));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.BoardId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.ImuId));
            SendList.AddRange(tempList.ToArray());

            demokitMsg.Crc = Safe.crc_crc32(1, SendList.ToArray(), (UInt32)SendList.Count);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Crc));

            SendMessage(SendList.ToArray());

            SendList.Clear();
            tempList.Clear();
        }
        private void SendCmd_WriteCalibrate(UInt16 id, ImuCalibratePayLoad calibpayload)
        {
            DMKitMsg demokitMsg;
            demokitMsg = new DMKitMsg();
            ImuCalibrate msg = new ImuCalibrate();
            List<byte> SendList = new List<byte>();
            List<byte> tempList = new List<byte>();

            demokitMsg.CmdId = 1;
            demokitMsg.Len = 210;
            demokitMsg.BoardId = m_DKInfo.bId;

            demokitMsg.ImuId = id;

            tempList.AddRange(msg.Head);
            tempList.AddRange(BitConverter.GetBytes(msg.Id));
            tempList.AddRange(BitConverter.GetBytes(msg.Len));

            tempList.AddRange(BitConverter.GetBytes(calibpayload.bias_accx));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.bias_accy));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.bias_accz));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.scale_accx));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_accxy));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_accxz));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_accyx));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.scale_accy));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_accyz));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_acczx));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_acczy));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.scale_accz));

            tempList.AddRange(BitConverter.GetBytes(calibpayload.bias_gyrx));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.bias_gyry));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.bias_gyrz));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.scale_gyrx));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_gyrxy));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_gyrxz));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_gyryx));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.scale_gyry));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_gyryz));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_gyrzx));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.rotation_gyrzy));
            tempList.AddRange(BitConverter.GetBytes(calibpayload.scale_gyrz));
            UInt32 tempTime = (UInt32)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            tempList.AddRange(BitConverter.GetBytes(tempTime));

            msg.Crc = Safe.crc_crc32(1, tempList.ToArray(), (uint)(tempList.Count));

            tempList.AddRange(BitConverter.GetBytes(msg.Crc));


            SendList.AddRange(DMKitMsgHead.Head);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.CmdId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Len));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.BoardId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.ImuId));
            SendList.AddRange(tempList.ToArray());

            demokitMsg.Crc = Safe.crc_crc32(1, SendList.ToArray(), (UInt32)(SendList.Count));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Crc));

            SendMessage(SendList.ToArray());

            SendList.Clear();
            tempList.Clear();


        }

        public int GetDemoKitId()
        {
            return m_DKInfo.bId;
        }

        /// <summary>
        /// Right-click on IMU 5 routes output to IMU 5 and requests its calibration info, without
        /// changing any selection or raising GetImuId. The other right-click handlers do the same
        /// for their own IMU.
        /// </summary>
        private void btImu5_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bOutPutData = true;
            m_nCurImuId = 5;
            SendCmd_GetImuCalibrateInfo(5);
        }

        /// <summary>
        /// Requests inner id 263 from one IMU, framed like the info request; index is used as the
        /// IMU id from 1 to 6. A reply that is neither an info reply nor one of the sample layouts
        /// passes through to RecevieData when output is routed to this IMU, which the right-click
        /// handlers set up before calling.
        /// </summary>
        public void SendCmd_GetImuCalibrateInfo(int index)
        {
            DMKitMsg demokitMsg;
            demokitMsg = new DMKitMsg();
            ImuSetMsgHead msg = new ImuSetMsgHead();
            List<byte> SendList = new List<byte>();
            List<byte> tempList = new List<byte>();

            demokitMsg.CmdId = 1;
            demokitMsg.Len = 14;
            demokitMsg.BoardId = m_DKInfo.bId;

            demokitMsg.ImuId = (UInt16)index;

            msg.Id = 263;
            msg.Len = 0;

            tempList.AddRange(msg.Head);
            tempList.AddRange(BitConverter.GetBytes(msg.Id));
            tempList.AddRange(BitConverter.GetBytes(msg.Len));

            msg.Crc = Safe.crc_crc32(1, tempList.ToArray(), (uint)(tempList.Count));

            tempList.AddRange(BitConverter.GetBytes(msg.Crc));


            SendList.AddRange(DMKitMsgHead.Head);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.CmdId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Len));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.BoardId));
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.ImuId));
            SendList.AddRange(tempList.ToArray());

            demokitMsg.Crc = Safe.crc_crc32(1, SendList.ToArray(), (UInt32)SendList.Count);
            SendList.AddRange(BitConverter.GetBytes(demokitMsg.Crc));

            SendMessage(SendList.ToArray());

            SendList.Clear();
            tempList.Clear();


        }

        private void btImu6_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bOutPutData = true;
            m_nCurImuId = 6;
            SendCmd_GetImuCalibrateInfo(6);
        }

        private void btImu2_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bOutPutData = true;
            m_nCurImuId = 2;
            SendCmd_GetImuCalibrateInfo(2);
        }

        private void btImu4_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bOutPutData = true;
            m_nCurImuId = 4;
            SendCmd_GetImuCalibrateInfo(4);
        }

        private void btImu1_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bOutPutData = true;
            m_nCurImuId = 1;
            SendCmd_GetImuCalibrateInfo(1);
        }

        private void btImu3_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bOutPutData = true;
            m_nCurImuId = 3;
            SendCmd_GetImuCalibrateInfo(3);
        }
    }
}
