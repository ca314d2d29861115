/*
 * Wraps one SerialPort. Settings live in properties and are copied into the port only when
 * OpenPort runs, and each state change made by OpenPort or ClosePort raises SendSerialEvent with a
 * status text. Incoming bytes arrive on the port's DataReceived callback and go to the ComHandle
 * decoder first. They are then reported through AddLogEvent and appended to a log file, as text or
 * hex according to SetAsciiState. GetInstence returns one shared instance, built by the
 * parameterless constructor, which also reads an output protocol number from DeviceConfig.ini.
 */
using Base.Helper;
using System;
using System.IO.Ports;
using System.Text;

namespace Base.SerialCom
{
    public class ComServer
    {
        /// <summary>
        /// Starts as Wait, the zero value of SeralState, until OpenPort or ClosePort sets it.
        /// </summary>
        public SeralState State
        {
            get
            {
                return this.state;
            }
        }

        /// <summary>
        /// Changing this or the other settings has no effect until OpenPort runs again, and
        /// OpenPort skips reconfiguration while State is Open, so close the port first.
        /// </summary>
        public string PortName
        {
            get
            {
                return this._portName;
            }
            set
            {
                this._portName = value;
            }
        }

        public int BaudRate
        {
            get
            {
                return this._baudRate;
            }
            set
            {
                this._baudRate = value;
            }
        }

        public StopBits StopBits
        {
            get
            {
                return this._stopBits;
            }
            set
            {
                this._stopBits = value;
            }
        }

        public int DataBits
        {
            get
            {
                return this._dataBits;
            }
            set
            {
                this._dataBits = value;
            }
        }

        public Parity Parity
        {
            get
            {
                return this._parity;
            }
            set
            {
                this._parity = value;
            }
        }

        /// <summary>
        /// Only the first line is used: after carriage returns are removed, "5\r\n" splits into
        /// ["5", ""] and sets m_OutProtocol to 5. That line must parse as an Int32, because
        /// Convert.ToInt32 throws otherwise and nothing here catches it. An empty or null read
        /// leaves m_OutProtocol at 0.
        /// </summary>
        public void LoadDevicConfig()
        {
            string text = this.m_file.ReadConfig("DeviceConfig.ini");
            if (!string.IsNullOrEmpty(text))
            {
                this.config = text.Replace("\r", "").Split('\n');
                if (this.config != null && this.config.Length >= 1 && !string.IsNullOrWhiteSpace(this.config[0]))
                {
                    this.m_OutProtocol = Convert.ToInt32(this.config[0]);
                }
            }
        }

        /// <summary>
        /// The start stamp taken last names this instance's receive log file, "comrecv" followed by
        /// 14 digits.
        /// </summary>
        public ComServer()
        {
            this.Init();
            this.m_file = new FileHelper();
            this.LoadDevicConfig();
            this.m_strStartTime = DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// This overload skips the config load; it creates m_file so ReceiveMsg can log the data.
        /// </summary>
        public ComServer(string _portName, int _baudRate, StopBits _stopBits, int _dataBits, Parity _parity)
        {
            // m_strStartTime stays empty here, so received data is logged under the bare name
            // "comrecv".
            this.PortName = _portName;
            this.BaudRate = _baudRate;
            this.StopBits = _stopBits;
            this.DataBits = _dataBits;
            this.Parity = _parity;
            this.Init();
            this.m_file = new FileHelper();
        }

        /// <summary>
        /// Runs once per constructor; a second call would subscribe ReceiveMsg twice, and each
        /// chunk would be decoded and logged twice.
        /// </summary>
        private void Init()
        {
            this.sp.DataReceived += this.ReceiveMsg;
        }

        /// <summary>
        /// Returns true without touching the port or raising an event when State is already Open.
        /// Otherwise it closes a port left open, because SerialPort rejects a ReadBufferSize change
        /// while open. It then applies the stored settings, opens the port and sets Open. Any
        /// exception, such as a missing or busy port, sets Error and returns false.
        /// </summary>
        public bool OpenPort()
        {
            try
            {
                if (this.state != SeralState.Open)
                {
                    if (this.sp.IsOpen)
                    {
                        this.sp.Close();
                    }
                    this.sp.PortName = this.PortName;
                    this.sp.BaudRate = this.BaudRate;
                    this.sp.StopBits = this.StopBits;
                    this.sp.DataBits = this.DataBits;
                    this.sp.Parity = this.Parity;
                    // ReadTimeout is in milliseconds, so a blocking Read gives up after half a
                    // second.
                    this.sp.ReadTimeout = 500;
                    this.sp.ReadBufferSize = 65536;
                    this.sp.Open();
                    this.SetState(SeralState.Open);
                }
            }
            catch (Exception)
            {
                this.SetState(SeralState.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// When the port is not Open, nothing is touched and State becomes Wait, not Close, while
        /// the event is still raised; so a second call after a close leaves State at Wait.
        /// </summary>
        public bool ClosePort()
        {
            try
            {
                if (this.state == SeralState.Open)
                {
                    this.sp.Close();
                    this.SetState(SeralState.Close);
                }
                else
                {
                    this.SetState(SeralState.Wait);
                }
            }
            catch (Exception)
            {
                this.SetState(SeralState.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// state must be assigned before OnHandleEvent, because the event reads this.state to pick
        /// its text.
        /// </summary>
        private void SetState(SeralState s)
        {
            this.state = s;
            this.OnHandleEvent();
        }

        /// <summary>
        /// The text is the port name followed by a status word (waiting for operation, opened,
        /// closed, error, not connected); Invalid has no case and gets the not-connected text. With
        /// no subscribers, nothing is built. Handlers run synchronously on the thread that changed
        /// the state.
        /// </summary>
        private void OnHandleEvent()
        {
            if (this.SendSerialEvent != null)
            {
                string text = this.PortName;
                switch (this.state)
                {
                    case SeralState.Wait:
                        text += "等待操作";
                        break;
                    case SeralState.Open:
                        text += "已打开";
                        break;
                    case SeralState.Close:
                        text += "关闭";
                        break;
                    case SeralState.Error:
                        text += "错误";
                        break;
                    case SeralState.None:
                        text += "未连接";
                        break;
                    default:
                        text += "未连接";
                        break;
                }
                COMSrvEventArgs e = new COMSrvEventArgs(text, this.state, this._portName);
                this.SendSerialEvent(e);
            }
        }

        public void SetAsciiState(bool bState)
        {
            this.m_bAscii = bState;
        }

        /// <summary>
        /// Runs on the thread SerialPort uses for DataReceived, so AddLogEvent handlers run there
        /// too. It takes the amount BytesToRead reports at entry; with 0 bytes, nothing is decoded
        /// or logged. Each log line is a "yyyy-MM-dd HH:mm:ss.fff," timestamp followed by the data,
        /// and errors go to a separate "comServer" log.
        /// </summary>
        public void ReceiveMsg(object sender, SerialDataReceivedEventArgs e)
        {
            string text = string.Empty;
            try
            {
                if (this.sp.IsOpen)
                {
                    int bytesToRead = this.sp.BytesToRead;
                    // After the first call, data is null here, and Array.Resize then allocates a
                    // fresh array of exactly this size, so the decoder never sees bytes left over
                    // from an earlier chunk.
                    Array.Resize<byte>(ref this.data, bytesToRead);
                    this.sp.Read(this.data, 0, bytesToRead);
                    if (this.data.Length != 0)
                    {
                        // Decoding comes before logging, so an exception from the decoder skips
                        // this chunk's log line and is written to the comServer log instead.
                        this.comHandle.DecodeImuMsg(this.data);
                        string hexStr = Safe.GetHexStr(this.data);
                        text = Encoding.UTF8.GetString(this.data, 0, this.data.Length);
                        if (this.m_bAscii)
                        {
                            this.AddLogEvent?.Invoke(text);
                            this.m_file.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff,") + text, "comrecv" + this.m_strStartTime);
                        }
                        else
                        {
                            this.AddLogEvent?.Invoke(hexStr);
                            this.m_file.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff,") + hexStr, "comrecv" + this.m_strStartTime);
                        }
                        hexStr = null;
                        text = null;
                    }
                    this.data = null;
                }
            }
            catch (Exception ex)
            {
                new FileHelper().log("读取串口数据ReceiveMsg错误：" + ex.ToString(), "comServer");
            }
        }
        /// <summary>
        /// SerialPort.Write(string) encodes with the port's Encoding, which is ASCII by default, so
        /// non-ASCII characters go out as '?'. Failures, such as writing to a closed port, are
        /// logged and return false.
        /// </summary>
        public bool SendMsg(string msgstr)
        {
            try
            {
                this.sp.Write(msgstr);
            }
            catch (Exception ex)
            {
                new FileHelper().log("给串口写入数据SendMsg错误：" + ex.ToString(), "comServer");
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null buf throws at buf.Length inside the try, so it is logged and returns false, like
        /// any other write failure.
        /// </summary>
        public bool SendMsg(byte[] buf)
        {
            try
            {
                this.sp.Write(buf, 0, buf.Length);
            }
            catch (Exception ex)
            {
                new FileHelper().log("给串口写入数据SendMsg错误：" + ex.ToString(), "comServer");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The first call builds the instance with the parameterless constructor, including its
        /// DeviceConfig.ini read; later calls return that same object. Instances made with the
        /// other constructor are separate and are never returned here.
        /// </summary>
        public static ComServer GetInstence()
        {
            if (com == null)
            {
                com = new ComServer();
            }
            return com;
        }

        public event ComRunHdl SendSerialEvent;
        public event AddLogEventHandler AddLogEvent;

        private SerialPort sp = new SerialPort();

        private string _portName = "COM1";

        private int _baudRate = 9600;

        private StopBits _stopBits = StopBits.One;

        private int _dataBits = 8;

        private static ComServer com;

        private FileHelper m_file;

        private bool m_bAscii;

        /// <summary>
        /// The initial 4096-byte array is replaced on the first receive; ReceiveMsg then sizes a
        /// buffer per chunk and clears it afterwards.
        /// </summary>
        private byte[] data = new byte[4096];

        private SeralState state;

        /// <summary>
        /// Replaced by the split lines of DeviceConfig.ini, so its length follows the file, not 15.
        /// </summary>
        private string[] config = new string[15];

        private Parity _parity;

        /// <summary>
        /// In this class it is set only from the first line of DeviceConfig.ini and stays 0
        /// otherwise.
        /// </summary>
        private int m_OutProtocol;

        private string m_strStartTime = string.Empty;

        public delegate void ComRunHdl(COMSrvEventArgs e);

        public delegate void AddLogEventHandler(string msg);

        /// <summary>
        /// ComHandle.GetInstence() runs during field initialization, before either constructor
        /// body, once for each ComServer.
        /// </summary>
        private ComHandle comHandle = ComHandle.GetInstence();
    }
}
