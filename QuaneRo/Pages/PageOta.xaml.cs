/*
 * Updates device firmware over a serial port. A start click first listens at 115200 for repeated
 * 'C' bytes. Without them, it reopens the port at the chosen baud rate, sends an upgrade command
 * frame and releases the port. The chosen file then goes to a Ymodem transfer on a background
 * thread. For type #821, a zip is unpacked into a temp folder whose three bin paths go to the
 * transfer; the folder is removed on close. Progress, results and log lines come back through
 * events handled on the UI thread. Port, baud rate and type persist in OtaConfig.ini.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Shapes;
using Base.Helper;
using Base.SerialCom;
using MessageBox = System.Windows.MessageBox;


namespace QuaneRo.Pages
{
    /// <summary>
    /// PageOta.xaml 的交互逻辑
    /// </summary>
    public partial class PageOta : Window
    {

        public string m_strName = "";
        /// <summary>
        /// A new instance is created for each start, and its events are wired to this window before
        /// the thread runs.
        /// </summary>
        Ymodem ymodem = null;

         Thread downloadThread = null;

        /// <summary>
        /// Used only for the probe and the upgrade command. It is closed before the Ymodem
        /// transfer, which receives just the port name and baud rate.
        /// </summary>
        private SerialPort serialPort = new SerialPort();
        /// <summary>
        /// Holds the lines of OtaConfig.ini after LoadConfig; until then it holds ten null entries.
        /// </summary>
        private string[] config = new string[10];
        FileHelper myfile = new FileHelper();

        List<string> baudratelist = new List<string>() { "9600", "19200", "28800", "38400", "43000", "56000", "57600",
            "115200", "128000", "153600", "230400", "384000", "460800", "614400", "750000", "921600","1500000","2000000"};
        /// <summary>
        /// Set only when a #821 zip is selected, to the three extracted bin paths. Choosing a bin
        /// file leaves whatever was there before, null included.
        /// </summary>
        string[] strFileName = null;
        int nDeviceType = 0;
        public PageOta()
        {
            InitializeComponent();
            GetPortList();
            cbBaudRate.ItemsSource = baudratelist;
            cbBaudRate.SelectedIndex = 7;  //115200
            cbType.SelectedIndex = 0;

            // Runs after the lists are filled, so the saved baud rate and type can select existing
            // items.
            LoadConfig();
        }

        private void GetPortList()
        {
            try
            {
                string[] portlist;
                portlist = SerialPort.GetPortNames();
                // Sorting compares strings, so COM10 comes before COM2.
                Array.Sort(portlist);
                cbSerialPort.ItemsSource = portlist;
                cbSerialPort.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private static object lock_obj = new object();

        /// <summary>
        /// Can be called from any thread. BeginInvoke queues the update on the UI thread and
        /// returns at once, which is why Ymodem's AddLogEvent is hooked straight to it.
        /// </summary>
        public void AddLog(string msg)
        {
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    lock (lock_obj)
                    {
                        // Past 2000 entries the whole list is emptied rather than trimmed, so the
                        // next line starts a fresh log.
                        if (LV_log.Items.Count > 2000)
                        {
                            LV_log.Items.Clear();
                        }
                        // "HH" is the 24-hour clock.
                        LV_log.Items.Add(DateTime.Now.ToString("HH:mm:ss") + " " + msg);

                        // Scrolls to the line just added so the newest entry stays visible.
                        object selectedItem = LV_log.Items[LV_log.Items.Count - 1];
                        LV_log.ScrollIntoView(selectedItem);
                    }
                }
                ));
        }
        /// <summary>
        /// Writes three CRLF-terminated lines (port, baud rate, type index) in the order LoadConfig
        /// reads them back. An empty selection writes an empty line.
        /// </summary>
        private void SaveConfig()
        {
            string tempstring = cbSerialPort.SelectedValue?.ToString()+ "\r\n";
            tempstring += cbBaudRate.SelectedValue?.ToString()+ "\r\n";
            tempstring += cbType.SelectedIndex.ToString()+ "\r\n";
            myfile.WriteConfig(tempstring, "OtaConfig.ini");
        }

        private void LoadConfig()
        {
            string tempstring = myfile.ReadConfig("OtaConfig.ini");
            if (!string.IsNullOrEmpty(tempstring))
            {
                // Removing CR before splitting on LF turns the trailing CRLF into an empty last
                // element. For example, "COM3\r\n115200\r\n0\r\n" becomes four entries ending in
                // "", hence the at-least-three check.
                config = tempstring.Replace("\r", "").Split('\n');
                if (config != null && config.Length >= 3)
                {
                    if (!string.IsNullOrWhiteSpace(config[0]))
                    {
                        cbSerialPort.Text = config[0];
                    }
                    if (!string.IsNullOrWhiteSpace(config[1]))
                    {
                        cbBaudRate.SelectedValue = config[1];
                    }
                    if (!string.IsNullOrWhiteSpace(config[2]))
                    {
                        cbType.SelectedIndex = Convert.ToInt32(config[2]);
                    }


                }
            }
        }

        /// <summary>
        /// The dialog filter follows the device type: #821 expects a zip, and #812 and #IMU expect
        /// a bin. Any other type keeps the dialog's default filter.
        /// </summary>
        private void btOpenFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();

            if (cbType.Text == "#821")
            {
                openFileDlg.Multiselect = false;
                openFileDlg.Filter = "压缩文件ZIP|*.zip";
            }
            else if (cbType.Text == "#812" || cbType.Text == "#IMU")
            {
                openFileDlg.Multiselect = false;
                openFileDlg.Filter = "BIN文件|*.bin";
            }

            if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (cbType.Text == "#821")
                {
                    //解压文件到目录\temp
                    string filepath = null;
                    //获取程序的目录地址
                    filepath = AppDomain.CurrentDomain.BaseDirectory;

                    // The temp folder is recreated empty every time, so bin files from an earlier
                    // zip cannot pass the existence check below.
                    if (!Directory.Exists(filepath + "\\temp"))
                    {
                        Directory.CreateDirectory(filepath + "\\temp");
                    }
                    else
                    {
                        Directory.Delete(filepath + "\\temp", true);
                        Directory.CreateDirectory(filepath + "\\temp");
                    }
                    // A file that is not a readable zip is refused like one without the three files.
                    try
                    {
                        System.IO.Compression.ZipFile.ExtractToDirectory(openFileDlg.FileName, filepath + "\\temp");
                    }
                    catch (Exception)
                    {
                        tbFileName.Text = "";
                        MessageBox.Show("选择的压缩包文件不符合要求,请重新选择!");
                        return;
                    }

                    //判断如果文件不存直接退出
                    if (!System.IO.File.Exists(filepath + "\\temp\\sf.bin")
                        || !System.IO.File.Exists(filepath + "\\temp\\sx0.bin")
                        || !System.IO.File.Exists(filepath + "\\temp\\sx1.bin"))
                    {
                        tbFileName.Text = "";
                        MessageBox.Show("选择的压缩包文件不符合要求,请重新选择!");
                        return;
                    }

                    // The text box shows the zip path, while strFileName carries the three
                    // extracted files.
                    tbFileName.Text = openFileDlg.FileName;

                    // The order sf, sx0, sx1 is kept in strFileName and handed to Ymodem as is.
                    strFileName = new string[3];
                    strFileName[0] = filepath + "\\temp\\sf.bin";
                    strFileName[1] = filepath + "\\temp\\sx0.bin";
                    strFileName[2] = filepath + "\\temp\\sx1.bin";
                }
                else if (cbType.Text == "#812" || cbType.Text == "#IMU")
                {
                    tbFileName.Text = openFileDlg.FileName;
                }
            }
        }

        private void btOta_Click(object sender, RoutedEventArgs e)
        {

            // The button text acts as the busy flag. It changes at once to the downloading text,
            // so further clicks do nothing until UploadFileResult puts the start text back.
            // Nothing happens if no file is chosen.
            if (btOta.Content.ToString() == "开始升级" && tbFileName.Text.Length > 0)
            {
                LV_log.Items.Clear();
                AddLog("正在升级中......");

                btOta.Content = "正在下载";

                //打开端口
                try
                {
                    serialPort.PortName = cbSerialPort.Text;
                    serialPort.BaudRate = Convert.ToInt32(cbBaudRate.SelectedItem.ToString());
                    // The second assignment wins, so the probe always listens at 115200 whatever
                    // baud rate is selected.
                    serialPort.BaudRate = 115200;
                    serialPort.Open();
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("端口错误，请检查串口是否被占用");
                    AddLog("端口错误，请检查串口是否被占用,退出升级!");
                    btOta.Content = "开始升级";
                    return;

                }


                //2、接收设备发送的字符C，接收到连续的C关闭端口
                int rcount = 0;
                // flag marks that the previous byte was 'C', and rcount counts the repeats after
                // the first. Four Cs in a row reach 3, and any other byte resets both counters.
                // The sequence C C X C C C C stops on its last byte.
                bool flag = false;

                DateTime start = DateTime.Now;
                DateTime end = DateTime.Now;
                bool bOpenCom = true;

                // Seconds is only the seconds part of the span. The loop runs until more than
                // three whole seconds have passed, or it exits early when the run of Cs is seen.
                while ((end - start).Seconds <= 3)
                {
                    try
                    {
                        if (serialPort.BytesToRead > 0)
                        {
                            byte reValue = (byte)serialPort.ReadByte();
                            if (reValue == 'C')
                            {
                                if (flag)
                                {
                                    rcount++;
                                }
                                flag = true;
                            }
                            else
                            {
                                flag = false;
                                rcount = 0;
                            }

                            if (rcount >= 3)
                            {
                                bOpenCom = false;
                                break;
                            }
                        }
                        end = DateTime.Now;
                    }
                    catch (Exception)
                    {
                        // A failing port still lets the four seconds run out.
                        end = DateTime.Now;
                    }



                    // The wait runs on the UI thread. DoEvents keeps the window processing
                    // messages while the loop polls every 20 ms.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(20);
                }
                serialPort.Close();
                Thread.Sleep(200);
                // Only when no run of Cs arrived is the port reopened at the selected baud rate
                // and the upgrade command sent. A detected run goes straight to the transfer.
                if (bOpenCom)
                {

                    //打开端口
                    try
                    {
                        serialPort.PortName = cbSerialPort.Text;
                        serialPort.BaudRate = Convert.ToInt32(cbBaudRate.SelectedItem.ToString());
                        serialPort.Open();
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show("端口错误，请检查串口是否被占用");
                        btOta.Content = "开始升级";
                        return;
                    }
                    //发送升级命令

                    ImuSetMsgHead msghead = new ImuSetMsgHead();

                    List<byte> ByteList = new List<byte>();
                    // Id 7 with length 0, framed like PageImuParm's commands: Head, id, length,
                    // then a CRC32 over those bytes.
                    msghead.Id = 7;
                    msghead.Len = 0;
                    ByteList.AddRange(msghead.Head);
                    ByteList.AddRange(BitConverter.GetBytes(msghead.Id));
                    ByteList.AddRange(BitConverter.GetBytes(msghead.Len));
                    msghead.Crc = Safe.crc_crc32(1, ByteList.ToArray(), (uint)ByteList.Count);
                    ByteList.AddRange(BitConverter.GetBytes(msghead.Crc));

                    // Up to five tries, 500 ms apart. A reply of at least 15 bytes with a nonzero
                    // byte 4 ends the tries early. The transfer starts afterwards either way.
                    for (int i = 0; i < 5; i++)
                    {
                        serialPort.Write(ByteList.ToArray(), 0, ByteList.Count);
                        Thread.Sleep(500);
                        int count = serialPort.BytesToRead;
                        byte[] recvData = new byte[count];
                        serialPort.Read(recvData, 0, count);
                        if (recvData.Length >= 15)
                        {
                            ushort msgID = BitConverter.ToUInt16(recvData, 2);
                            if (recvData[4] > 0)
                            {
                                break;
                            }
                        }
                    }
                    Thread.Sleep(200);
                    // Closing the port and waiting a second releases it before the transfer thread
                    // receives the port name.
                    serialPort.Close();
                    Thread.Sleep(1000);
                }


                //3、正式开始下载
                btOta.Content = "正在下载";
                ymodem = new Ymodem();
                ymodem.Path = tbFileName.Text.ToString();
                ymodem.PortName = cbSerialPort.SelectedItem.ToString();
                // The transfer speed is fixed at 115200, like the probe, regardless of the
                // selected baud rate.
                ymodem.BaudRate = 115200;
                if (cbType.Text == "#812" || cbType.Text == "#IMU")
                {
                    downloadThread = new Thread(ymodem.YmodemUploadFile);
                }
                else if (cbType.Text == "#821")
                {
                    downloadThread = new Thread(ymodem.YmodemUploadMoreFile);
                }
                // Handlers are attached before Start, so events raised as soon as the thread
                // begins reach this window.
                ymodem.NowDownloadProgressEvent += NowDownloadProgressEvent;
                ymodem.DownloadResultEvent += DownloadFinishEvent;
                ymodem.AddLogEvent += AddLog;
                ymodem.strFileName = strFileName;
                downloadThread.Start();
                // IsBackground still takes effect when set after Start, so the thread does not
                // keep the process alive after the application exits.
                downloadThread.IsBackground = true;
            }
        }

        private void NowDownloadProgressEvent(object sender, EventArgs e)
        {
            // The progress value arrives as the sender argument. Dispatcher.Invoke blocks the
            // download thread until the bar is updated on the UI thread.
            int count = Convert.ToInt32(sender);
            NowDownloadProgress method = UploadFileProgress;
            this.Dispatcher.Invoke(method, count);
        }

        private delegate void NowDownloadProgress(int nowValue);
        /// <summary>
        /// 每次下载进度
        /// </summary>
        private void UploadFileProgress(int count)
        {
            DownloadProgressBar.Value = count;
        }

        private void DownloadFinishEvent(object sender, EventArgs e)
        {
            // The result also arrives as sender and must be a boxed bool, or the cast throws on
            // the download thread.
            bool result = (bool)sender;
            DownloadFinish method = UploadFileResult;
            this.Dispatcher.Invoke(method, result);
        }

        private delegate void DownloadFinish(bool finish);
        /// <summary>
        /// 是否下载成功
        /// </summary>
        /// <param name="result"></param>
        private void UploadFileResult(bool result)
        {
            // Both outcomes restore the start text, which lets btOta_Click run again, and reset
            // the bar.
            if (result == true)
            {
                System.Windows.Forms.MessageBox.Show("下载成功");
                btOta.Content = "开始升级";
                DownloadProgressBar.Value = 0;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("下载失败");
                btOta.Content = "开始升级";
                DownloadProgressBar.Value = 0;
            }
        }


        private void cbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Kept in step with cbType, though the other handlers compare cbType.Text instead.
            nDeviceType = cbType.SelectedIndex;
        }

        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            SaveConfig();
            // The temp folder is removed only if #821 is still selected at close, so a zip
            // unpacked before switching types stays on disk.
            if (cbType.Text == "#821")
            {
                string filepath = null;
                //获取程序的目录地址
                filepath = AppDomain.CurrentDomain.BaseDirectory;
                if (Directory.Exists(filepath + "\\temp"))
                {
                    Directory.Delete(filepath + "\\temp", true);
                }
               
            }
        }
    }
}
