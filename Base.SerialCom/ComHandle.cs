/*
 * Turns raw byte chunks from serial, TCP and CAN links into framed messages and raises events for
 * them. Each Decode method appends the chunk to a receive buffer and repeatedly finds a known head
 * pattern. It cuts out one complete frame, decodes it into a GroupNavData or a header-plus-body
 * struct, and removes it, leaving any incomplete tail for the next call. Navigation frames go to
 * OnNavDataReceived on thread-pool threads, throttled by the shared RefreshTime; replies and other
 * IMU frames go synchronously to OnDataReceived, and turntable frames to OnTurntableDataReceived.
 * Static counters record good, gap and CRC-failed frames per link, and each decoder drops the
 * oldest 2 KB once its buffer passes 5 KB. All decoders except the demo-kit one share BufList,
 * which is an unsynchronized List<byte>, so calls must come one at a time, and bytes left by one
 * decoder are seen by whichever is called next.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Base.Helper;
using System.IO;
using Base.BLL;

namespace Base.SerialCom
{
    /// <summary>
    /// Shared decoder. Callers get it through GetInstence, subscribe to its events, then pass each
    /// received chunk to the Decode method for that link.
    /// </summary>
    public class ComHandle
    {
        #region 结构体定
        /// <summary>
        /// Single instance held for the life of the process; GetInstence sets it on first use.
        /// </summary>
        private static ComHandle com = null;
        /// <summary>
        /// Fixed size in bytes of one frame that starts with ComMsgTypes.NavHead. DecodeMsgEx uses
        /// this one, DecodeMsg and DecodeMsgTcp use the TCP constant and DecodeMsgCan the CAN one,
        /// all 92.
        /// </summary>
        private const int NavByteLength = 92;  //一个完整的定位信息
        private const int NavByteLengthTcp = 92;  //一个完整的定位信息
        private const int NavByteLengthCan = 92;  //一个完整的定位信息
        /// <summary>
        /// In an IMU head, bytes 2-3 hold the message id and bytes 5-6 the payload length. A full
        /// frame is 7 + payload + 4 CRC bytes, e.g. a 40-byte payload gives 51.
        /// </summary>
        private const int ImuByteLength = 7; //Imu头长度
        private const int ImuCrcLength = 4; //Imu Crc
        /// <summary>
        /// Turntable frames have this fixed length; DecodeImuMsg accepts one only when the end
        /// marker begins 54 bytes after the head.
        /// </summary>
        private const int TurntableByteLength = 55; //转台数据长度
        #endregion
        //数据来引用
        public event SerialPortByte OnDataReceived;
        /// <summary>
        /// Decoded navigation frames arrive here asynchronously and at a throttled rate. Replies
        /// and non-navigation IMU frames go synchronously through OnDataReceived, and turntable
        /// frames through OnTurntableDataReceived.
        /// </summary>
        public event SerialPortNavData OnNavDataReceived;
        public event TurntableDataReceived OnTurntableDataReceived;

        #region
        /// <summary>
        /// Counters are static and never reset here, so they grow across calls. Ok and Error follow
        /// the head-position gap test in each decoder, and Crc counts frames whose GroupNavData CRC
        /// check fails. DecodeImuMsg, DecodeDemoKitImuMsg, DecodeMsgGpchc and DecodeMsgEx all add
        /// to Serial_Crc_Count.
        /// </summary>
        public static int Serial_Ok_Count = 0;
        public static int Serial_Error_Count = 0;
        public static int Serial_Crc_Count = 0;
        public static int Tcp_Ok_Count = 0;
        public static int Tcp_Error_Count = 0;
        public static int Tcp_Crc_Count = 0;
        public static int Can_Ok_Count = 0;
        public static int Can_Error_Count = 0;
        public static int Can_Crc_Count = 0;

        #region 2019-01-30 修改高速计数下，数据包统计的问题
        /// <summary>
        /// Buffer index of the last navigation head, shared by the decoders that count gaps. A new
        /// head found more than one frame length past it counts as an error, e.g. previous 0 and
        /// new 150 gives 150 &gt; 92.
        /// </summary>
        public int n_PreviousIndex = 0;
        #endregion 
        
        #endregion
        /// <summary>
        /// Passed unchanged to every GroupNavData built here, together with a mode number.
        /// </summary>
        public bool IsRecord = true; //是否记录
        /// <summary>
        /// Scratch list for the frame being decoded; it is cleared before each reuse.
        /// </summary>
        private List<byte> NavList = new List<byte>();
        /// <summary>
        /// Receive buffer shared by every decoder except DecodeDemoKitImuMsg; incomplete frames
        /// wait here for the next chunk.
        /// </summary>
        private List<byte> BufList = new List<byte>();
        FileHelper FH = new FileHelper(); //文件写类
        /// <summary>
        /// Separate buffers used only by DecodeDemoKitImuMsg, so demo-kit bytes never mix with
        /// BufList.
        /// </summary>
        private List<byte> DMNavList = new List<byte>();
        private List<byte> DMBufList = new List<byte>();
        GroupNavData navData = new GroupNavData();
        SerialPortEvents evt = new SerialPortEvents();

        /// <summary>
        /// When true, DecodeImuMsg pulls turntable frames out of the buffer before it looks for IMU
        /// frames.
        /// </summary>
        private bool bEnableTurntable = false;    //是否启用了转台解析

        /// <summary>
        /// Returns the single instance, creating it on the first call.
        /// </summary>
        public static ComHandle GetInstence()
        {
            if(com == null)
            {
                com = new ComHandle();
            }
            return com;
        }
        /// <summary>
        /// Accessors for the serial counters; the TCP and CAN counters are read from their public
        /// static fields.
        /// </summary>
        public static int GetSerialOkCount()
        {
            return Serial_Ok_Count;
        }
        public static int GetSerialErrorCount()
        {
            return Serial_Error_Count;
        }

        public static int GetSerialCrcCount()
        {
            return Serial_Crc_Count;
        }
        /// <summary>
        /// Takes effect on the next DecodeImuMsg call.
        /// </summary>
        public void SetEnableTurntable(bool state)
        {
            bEnableTurntable = state;
        }

        #region 解析csan口数据
        /// <summary>
        /// 解析csan口数据
        /// </summary>
        /// <param name="data"></param>
        public void DecodeMsgCan(byte[] data)
        {
            try
            {
                // New bytes go behind anything left from earlier calls, so a frame split across
                // two chunks is completed here.
                BufList.AddRange(data);
                int intIndex = -1;
                // Each pass removes one 92-byte frame. The loop ends when no head is found or the
                // head is too close to the end for a full frame, leaving those bytes for later.
                while (BufList.Count >= NavByteLengthCan)
                {
                    // Each pass copies the whole buffer to an array and searches from the start;
                    // bytes before the head stay in the buffer.
                    intIndex = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypes.NavHead, 0);
                    if (intIndex == -1 || intIndex + NavByteLengthCan > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        #region 2019-01-21 高速计数 计数出来的数据不对

                        // Gap test: a head more than one frame length past the last one means
                        // bytes were skipped, and the frame counts as an error. Example: last head
                        // at 0 and new head at 0 gives 0, counted ok.
                        if (intIndex - n_PreviousIndex > NavByteLengthCan)
                        {
                            Can_Error_Count++;
                        }
                        else
                        {
                            Can_Ok_Count++;
                        }
                        n_PreviousIndex = intIndex;

                        #endregion
                        // The frame is copied out and removed before decoding, so an exception in
                        // GroupNavData does not leave it to be found again.
                        NavList.Clear();
                        NavList.AddRange(BufList.GetRange(intIndex, NavByteLengthCan));
                        BufList.RemoveRange(intIndex, NavByteLengthCan);
                        
                        {
                            // The last argument is the mode: 2 here, 1 for TCP, 0 for plain serial
                            // and DecodeMsgEx, 3 for GPCHC and 4 for IMU frames.
                            GroupNavData gndCanData = new GroupNavData(NavList.ToArray(), IsRecord, 2);
                            if (!gndCanData.GetCanCrc()) //自己解析出来的crc和传过来的crc要一致
                            {
                                Can_Crc_Count++; //当crc不正确时
                            }
                            //交付给主工程解析
                            if (DateTime.Now >= RefreshTime.AddMilliseconds(100))
                            {
                                RefreshTime = DateTime.Now;
                                SerialPortEvents evt = new SerialPortEvents(gndCanData);
                                CalNavDataReceived(evt); //数据到达后产生一个委托给主界面 
                                evt = null;
                            }
                            gndCanData = null;
                        }
                    }
                }
                // Full collection after the navigation pass. DecodeImuMsg, DecodeDemoKitImuMsg and
                // DecodeMsgEx use the time-limited Collect instead.
                GC.Collect();
                int xHead = -1;
                int xEnd = -1;

                //检测是否是接收指令的数据
                while (BufList.Count >= 6)
                {
                    // A reply runs from ReplyHead to ReplyEnd. The end is searched from the head
                    // position, so an end marker before the head is not paired with it.
                    xHead = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesEx.ReplyHead, 0);
                    xEnd = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesEx.ReplyEnd, xHead);

                    // The span excludes the end marker, which is added back when cutting. A
                    // missing marker, a zero span or a span past the buffer end stops the loop
                    // until more bytes arrive.
                    int xFrameLength = xEnd - xHead;
                    if (xHead == -1 || xEnd == -1 || xFrameLength == 0 || xHead + xFrameLength + ComMsgTypesEx.ReplyEnd.Length > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        // The inner loop drops everything before the last ReplyHead inside the
                        // copied span, so only the newest reply is reported when several heads
                        // come before one end marker.
                        List<byte> ReplyList = BufList.GetRange(xHead, xFrameLength + ComMsgTypesEx.ReplyEnd.Length);
                        while (true)
                        {
                            // The search starts at offset 1 so the head at position 0 is not found
                            // again, which ends the loop. Example: heads at 0 and 10 remove 10
                            // bytes, then the search from 1 finds none.
                            int intRPH = Safe.ByteIndexOf(ReplyList.ToArray(), ComMsgTypesEx.ReplyHead, 1);
                            if (intRPH < 0)
                            {
                                break;
                            }
                            else
                            {
                                ReplyList.RemoveRange(0, intRPH);//跳过去;
                            }
                        }
                        SerialPortEvents evt = new SerialPortEvents(ReplyList.ToArray(), EvtMsgTypes.DevParm);
                        CalOtherDataReceived(evt); //数据到达后产生一个委托给主界面
                        // The whole span is removed from the buffer, including any earlier heads
                        // dropped from the event copy.
                        BufList.RemoveRange(xHead, xFrameLength + ComMsgTypesEx.ReplyEnd.Length);
                        evt = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception the method logs and returns early, skipping the buffer trim
                // below; bytes already removed stay removed.
                FH.log("解析数据DecodeMsgCan错误：" + ex.ToString(), "ComHandle");
                return;
            }
            // Caps the buffer when bytes never form frames: above 5120 bytes the oldest 2048 are
            // dropped, which may cut a frame in two.
            if (BufList.Count > 5 * 1024)
            {
                BufList.RemoveRange(0, 2 * 1024);
            }
        }
        #endregion
        #region 解析网口数据
        /// <summary>
        /// 解析网口数据
        /// </summary>
        /// <param name="data"></param>
        public void DecodeMsgTcp(byte[] data)
        {
            try
            {
                // Same framing as DecodeMsgCan, but replies use ComMsgTypes markers, and two kinds
                // of text records are extracted afterwards.
                BufList.AddRange(data);
                int index = -1;
                while (BufList.Count >= NavByteLengthTcp)
                {
                    index = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypes.NavHead, 0);
                    if (index == -1 || index + NavByteLengthTcp > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        #region 2019-01-30 高速计数 计数出来的数据不对

                        // Gap test feeding the TCP counters, with the same rule as the CAN path.
                        if (index - n_PreviousIndex > NavByteLengthTcp)
                        {
                            Tcp_Error_Count++;
                        }
                        else
                        {
                            Tcp_Ok_Count++;
                        }
                        n_PreviousIndex = index;

                        #endregion
                        NavList.Clear();
                        NavList.AddRange(BufList.GetRange(index, NavByteLengthTcp));
                        BufList.RemoveRange(index, NavByteLengthTcp);
                        
                        {
                            // GetTcpCrc supplies the CRC comparison for frames built in mode 1.
                            GroupNavData gnd = new GroupNavData(NavList.ToArray(), IsRecord,1);
                            if (!gnd.GetTcpCrc()) //自己解析出来的crc和传过来的crc要一致
                            {
                                Tcp_Crc_Count++; //当crc不正确时
                            }
                            //交付给主工程解析
                            if (DateTime.Now >= RefreshTime.AddMilliseconds(100))
                            {
                                RefreshTime = DateTime.Now;
                                SerialPortEvents evt = new SerialPortEvents(gnd);
                                CalNavDataReceived(evt); //数据到达后产生一个委托给主界面 
                                evt = null;
                            }
                            gnd = null;
                        }
                    }
                }
                GC.Collect();
                int xHead = -1;
                int xEnd = -1;

                //检测是否是接收指令的数据
                while (BufList.Count >= 6)
                {
                    // Replies on this link use the ComMsgTypes markers, not the ComMsgTypesEx ones
                    // used by the CAN, Ex and GPCHC decoders.
                    xHead = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypes.ReplyHead, 0);
                    xEnd = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypes.ReplyEnd, xHead);

                    int xFrameLength = xEnd - xHead;
                    if (xHead == -1 || xEnd == -1 || xFrameLength == 0 || xHead + xFrameLength + ComMsgTypes.ReplyEnd.Length > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        List<byte> ReplyList = BufList.GetRange(xHead, xFrameLength + ComMsgTypes.ReplyEnd.Length);
                        while (true)
                        {
                            int intRPH = Safe.ByteIndexOf(ReplyList.ToArray(), ComMsgTypes.ReplyHead, 1);
                            if (intRPH < 0)
                            {
                                break;
                            }
                            else
                            {
                                ReplyList.RemoveRange(0, intRPH);//跳过去;
                            }
                        }
                        SerialPortEvents evt = new SerialPortEvents(ReplyList.ToArray(), EvtMsgTypes.DevParm);
                        CalOtherDataReceived(evt); //数据到达后产生一个委托给主界面
                        BufList.RemoveRange(xHead, xFrameLength + ComMsgTypes.ReplyEnd.Length);
                        evt = null;
                    }
                }
                // Text records: the bytes between this header and the next CRLF are written out as
                // one CSV line. Only buffers longer than 20 bytes are searched.
                byte[] headerGps = new byte[] { 0x23, 0x6E, 0x61, 0x76, 0x67, 0x70, 0x73, 0x2c }; //#navgps,
                byte[] endStr = new byte[] { 0x0d, 0x0a };   //  \r\n
                int intNavStart = -1; //头部指定开始位置
                int intNavEnd = -1;  //尾部指令结束位置
                while (BufList.Count > 20)
                {
                    intNavStart = Safe.ByteIndexOf(BufList.ToArray(), headerGps, 0);
                    // The end is searched from the header position, so the first CRLF after the
                    // header closes the record.
                    intNavEnd = Safe.ByteIndexOf(BufList.ToArray(), endStr, intNavStart);
                    int navFrame = intNavEnd - intNavStart;
                    if (intNavStart == -1 || intNavEnd == -1 || navFrame == 0 || intNavStart + navFrame + endStr.Length > BufList.Count)
                    {
                        break;
                    }
                    // The payload excludes both header and CRLF; with the header at 0 and the CRLF
                    // at 50 it is bytes 8 to 49, 42 bytes.
                    List<byte> navData = BufList.GetRange(intNavStart + headerGps.Length, navFrame - headerGps.Length);
                    while (true)
                    {
                        // If another header appears inside the payload, everything up to and
                        // including it is dropped, so only the text after the last header is kept.
                        int intR = Safe.ByteIndexOf(navData.ToArray(), headerGps, 0);
                        if (intR < 0)
                        {
                            break;
                        }
                        else
                        {
                            navData.RemoveRange(0, intR + headerGps.Length);
                        }
                    }
                    // Bytes become text through the system default code page.
                    string resData = Encoding.Default.GetString(navData.ToArray());
                    BufList.RemoveRange(intNavStart, navFrame + endStr.Length);
                    // Appended to a file named by the current local date, so records after
                    // midnight start a new file. The third argument is 2 here and 3 for the second
                    // record kind.
                    FH.WriteTxt(resData, "Gps" + DateTime.Now.ToString("yyyyMMdd") + ".csv", 2);
                }

                // Same extraction for the second header kind, written to its own dated file.
                byte[] imuheaderGps = new byte[] { 0x23, 0x69, 0x6d, 0x75, 0x67, 0x70, 0x73, 0x2c }; //#imugps,
                byte[] imuendStr = new byte[] { 0x0d, 0x0a };   //  \r\n
                int imuintNavStart = -1; //头部指定开始位置
                int imuintNavEnd = -1;  //尾部指令结束位置
                while (BufList.Count > 20)
                {
                    imuintNavStart = Safe.ByteIndexOf(BufList.ToArray(), imuheaderGps, 0);
                    imuintNavEnd = Safe.ByteIndexOf(BufList.ToArray(), imuendStr, imuintNavStart);
                    int navFrame = imuintNavEnd - imuintNavStart;
                    if (imuintNavStart == -1 || imuintNavEnd == -1 || navFrame == 0 || imuintNavStart + navFrame + imuendStr.Length > BufList.Count)
                    {
                        break;
                    }
                    List<byte> navData = BufList.GetRange(imuintNavStart + imuheaderGps.Length, navFrame - imuheaderGps.Length);
                    while (true)
                    {
                        int intR = Safe.ByteIndexOf(navData.ToArray(), imuheaderGps, 0);
                        if (intR < 0)
                        {
                            break;
                        }
                        else
                        {
                            navData.RemoveRange(0, intR + imuheaderGps.Length);
                        }
                    }
                    string resData = Encoding.Default.GetString(navData.ToArray());
                    BufList.RemoveRange(imuintNavStart, navFrame + imuendStr.Length);
                    FH.WriteTxt(resData, "ImuGps" + DateTime.Now.ToString("yyyyMMdd") + ".csv", 3);
                }
            }
            catch (Exception ex)
            {
                FH.log("解析数据DecodeMsgTcp错误：" + ex.ToString(), "ComHandle");
                return;
            }
            if (BufList.Count > 5 * 1024)
            {
                BufList.RemoveRange(0, 2 * 1024);
            }
        }
        #endregion
        #region 解析串口数据
        /// <summary>
        /// 解析串口数据
        /// </summary>
        /// <param name="data"></param>
        public void DecodeMsg(byte[] data)
        {
            try
            {
                // Serial navigation path with no gap counting and no CRC check. Frames use the TCP
                // length constant and mode 0, and the reply and text passes match DecodeMsgTcp.
                BufList.AddRange(data);
                int intIndex = -1;
                while (BufList.Count >= NavByteLengthTcp)
                {
                    intIndex = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypes.NavHead, 0);
                    if (intIndex == -1 || intIndex + NavByteLengthTcp > BufList.Count)
                    {
                        break;
                    }
                    {
                        NavList.Clear();
                        NavList.AddRange(BufList.GetRange(intIndex, NavByteLengthTcp));
                        BufList.RemoveRange(intIndex, NavByteLengthTcp);
                        
                        {
                            // No CRC comparison is made here, so Serial_Crc_Count does not change
                            // on this path.
                            GroupNavData gnd = new GroupNavData(NavList.ToArray(), IsRecord,0);
                            //交付给主工程解析
                            if (DateTime.Now >= RefreshTime.AddMilliseconds(100))
                            {
                                RefreshTime = DateTime.Now;
                                SerialPortEvents evt = new SerialPortEvents(gnd);
                                CalNavDataReceived(evt); //数据到达后产生一个委托给主界面 
                                evt = null;
                            }
                            gnd = null;
                        }
                    }
                }
                GC.Collect();
                int xHead = -1;
                int xEnd = -1;

                //检测是否是接收指令的数据
                while (BufList.Count >= 6)
                {
                    // Uses the ComMsgTypes reply markers, as DecodeMsgTcp does.
                    xHead = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypes.ReplyHead, 0);
                    xEnd = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypes.ReplyEnd, xHead);

                    int xFrameLength = xEnd - xHead;
                    if (xHead == -1 || xEnd == -1 || xFrameLength == 0 || xHead + xFrameLength + ComMsgTypes.ReplyEnd.Length > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        List<byte> ReplyList = BufList.GetRange(xHead, xFrameLength + ComMsgTypes.ReplyEnd.Length);
                        while (true)
                        {
                            int intRPH = Safe.ByteIndexOf(ReplyList.ToArray(), ComMsgTypes.ReplyHead, 1);
                            if (intRPH < 0)
                            {
                                break;
                            }
                            else
                            {
                                ReplyList.RemoveRange(0, intRPH);//跳过去;
                            }
                        }
                        SerialPortEvents evt = new SerialPortEvents(ReplyList.ToArray(), EvtMsgTypes.DevParm);
                        CalOtherDataReceived(evt); //数据到达后产生一个委托给主界面
                        BufList.RemoveRange(xHead, xFrameLength + ComMsgTypes.ReplyEnd.Length);
                        evt = null;
                    }
                }
                // Same text-record extraction and file names as in DecodeMsgTcp.
                byte[] headerGps = new byte[] { 0x23, 0x6E, 0x61, 0x76, 0x67, 0x70, 0x73, 0x2c }; //#navgps,
                byte[] endStr = new byte[] { 0x0d, 0x0a };   //  \r\n
                int intNavStart = -1; //头部指定开始位置
                int intNavEnd = -1;  //尾部指令结束位置
                while (BufList.Count > 20)
                {
                    intNavStart = Safe.ByteIndexOf(BufList.ToArray(), headerGps, 0);
                    intNavEnd = Safe.ByteIndexOf(BufList.ToArray(), endStr, intNavStart);
                    int navFrame = intNavEnd - intNavStart;
                    if (intNavStart == -1 || intNavEnd == -1 || navFrame == 0 || intNavStart + navFrame + endStr.Length > BufList.Count)
                    {
                        break;
                    }
                    List<byte> navData = BufList.GetRange(intNavStart + headerGps.Length, navFrame - headerGps.Length);
                    while (true)
                    {
                        int intR = Safe.ByteIndexOf(navData.ToArray(), headerGps, 0);
                        if (intR < 0)
                        {
                            break;
                        }
                        else
                        {
                            navData.RemoveRange(0, intR + headerGps.Length);
                        }
                    }
                    string resData = Encoding.Default.GetString(navData.ToArray());
                    BufList.RemoveRange(intNavStart, navFrame + endStr.Length);
                    FH.WriteTxt(resData, "Gps" + DateTime.Now.ToString("yyyyMMdd") + ".csv", 2);
                }

                byte[] imuheaderGps = new byte[] { 0x23, 0x69, 0x6d, 0x75, 0x67, 0x70, 0x73, 0x2c }; //#imugps,
                byte[] imuendStr = new byte[] { 0x0d, 0x0a };   //  \r\n
                int imuintNavStart = -1; //头部指定开始位置
                int imuintNavEnd = -1;  //尾部指令结束位置
                while (BufList.Count > 20)
                {
                    imuintNavStart = Safe.ByteIndexOf(BufList.ToArray(), imuheaderGps, 0);
                    imuintNavEnd = Safe.ByteIndexOf(BufList.ToArray(), imuendStr, imuintNavStart);
                    int navFrame = imuintNavEnd - imuintNavStart;
                    if (imuintNavStart == -1 || imuintNavEnd == -1 || navFrame == 0 || imuintNavStart + navFrame + imuendStr.Length > BufList.Count)
                    {
                        break;
                    }
                    List<byte> navData = BufList.GetRange(imuintNavStart + imuheaderGps.Length, navFrame - imuheaderGps.Length);
                    while (true)
                    {
                        int intR = Safe.ByteIndexOf(navData.ToArray(), imuheaderGps, 0);
                        if (intR < 0)
                        {
                            break;
                        }
                        else
                        {
                            navData.RemoveRange(0, intR + imuheaderGps.Length);
                        }
                    }
                    string resData = Encoding.Default.GetString(navData.ToArray());
                    BufList.RemoveRange(imuintNavStart, navFrame + imuendStr.Length);
                    FH.WriteTxt(resData, "ImuGps" + DateTime.Now.ToString("yyyyMMdd") + ".csv", 3);
                }
            }
            catch (Exception ex)
            {
                FH.log("解析数据DecodeMsg错误：" + ex.ToString(), "ComHandle");
                return;
            }
            if (BufList.Count > 5 * 1024)
            {
                BufList.RemoveRange(0, 2 * 1024);
            }
        }
        #endregion

        #region 解析串口IMU
        /// <summary>
        /// 解析串口IMU
        /// </summary>
        /// <param name="data"></param>
        public void DecodeImuMsg(byte[] data)
        {
            try
            {
                BufList.AddRange(data);
                int intIndex = -1;

                // Turntable frames are removed first, so their bytes are not scanned for IMU
                // heads.
                if (bEnableTurntable)
                {
                    int headerIndex = -1;
                    int tailIndex = -1;
                    while (BufList.Count >= 6)
                    {
                        // Head and tail are searched separately. A frame is taken only when the
                        // tail begins exactly 54 bytes after the head, giving 55 bytes.
                        headerIndex = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesEx.TurntablHead, 0);
                        tailIndex = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesEx.TurntablEnd, headerIndex);
                        // If the first tail found is at any other offset, or the frame is
                        // incomplete, the loop stops and those bytes stay in the buffer.
                        if (headerIndex == -1 || tailIndex == -1 || headerIndex + TurntableByteLength > BufList.Count
                            || (tailIndex - headerIndex != TurntableByteLength - 1))
                        {
                            break;
                        }
                        else
                        {
                            NavList.Clear();
                            NavList.AddRange(BufList.GetRange(headerIndex, TurntableByteLength));

                            // The raw 55 bytes are sent tagged EvtMsgTypes.DevParm, and handlers
                            // run before the frame is removed from the buffer.
                            SerialPortEvents evt1 = new SerialPortEvents(NavList.ToArray(), EvtMsgTypes.DevParm);
                            CalTurntableDataReceived(evt1); //转台数据数据到达后产生一个委托给主界面
                            BufList.RemoveRange(headerIndex, TurntableByteLength);
                            evt1 = null;
                            NavList.Clear();
                        }
                    }

                }

                while (BufList.Count >= ImuByteLength)
                {
                    // Each pass handles one variable-length frame whose size comes from its own
                    // head.
                    intIndex = Safe.ByteIndexOf(BufList.ToArray(), ComImuMsgTypes.ImuHead, 0);
                    if (intIndex == -1 || intIndex + ImuByteLength > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        NavList.Clear();
                        NavList.AddRange(BufList.GetRange(intIndex, ImuByteLength));

                        UInt16 nId = 0;
                        UInt16 nLen = 0;
                        // Reads id and payload length from the 7 head bytes before the full length
                        // is known.
                        DecodeImuHeadData(NavList.ToArray(), ref nId, ref nLen);
                        // Waits for the whole frame, head plus payload plus 4 CRC bytes; with the
                        // head at 10 and nLen 40 the buffer needs 61 bytes.
                        if (BufList.Count < intIndex + ImuByteLength + nLen + ImuCrcLength)
                        {
                            break;
                        }
                        {
                            NavList.Clear();
                            NavList.AddRange(BufList.GetRange(intIndex, ImuByteLength + nLen + ImuCrcLength));
                            BufList.RemoveRange(intIndex, ImuByteLength + nLen + ImuCrcLength);

                            //当nId为导航数据再解析
                            if ((nId == 512) ||
                                (nId == 260))
                            {
                                // Ids 512 and 260 are decoded as navigation frames in mode 4 and
                                // CRC-checked. Every other id goes out raw through OnDataReceived,
                                // with the id as its type.
                                GroupNavData gndSerial = new GroupNavData(NavList.ToArray(), IsRecord,4);
                                if (!gndSerial.GetSerialCrc()) //自己解析出来的crc和传过来的crc要一致
                                {
                                    Serial_Crc_Count++; //当crc不正确时
                                }
                                //交付给主工程解析
                                if (DateTime.Now >= RefreshTime.AddMilliseconds(30))
                                {
                                    // IMU navigation events are throttled to one per 30 ms, using
                                    // the same RefreshTime as the 100 ms decoders.
                                    RefreshTime = DateTime.Now;
                                    SerialPortEvents evt = new SerialPortEvents(gndSerial);
                                    CalNavDataReceived(evt); //数据到达后产生一个委托给主界面 
                                    evt = null;

                                }
                                gndSerial = null;
                                NavList.Clear();
                            }
                            else
                            {
                                SerialPortEvents evt = new SerialPortEvents(NavList.ToArray(), nId);
                                CalOtherDataReceived(evt); //数据到达后产生一个委托给主界面

                                evt = null;
                                NavList.Clear();
                            }
                        }
                    }
                }
                // Collection runs at most once per 500 ms here.
                Collect();
            }
            catch (Exception ex)
            {
                // Logged under the DecodeMsgEx label, the same label DecodeMsgEx and
                // DecodeMsgGpchc use.
                FH.log("解析数据DecodeMsgEx错误：" + ex.ToString(), "ComHandle");
                return;
            }
            if (BufList.Count > 5 * 1024)
            {
                BufList.RemoveRange(0, 2 * 1024);
            }
        }
        /// <summary>
        /// Same IMU framing as DecodeImuMsg, on its own buffers and without a turntable pass.
        /// boardid and imuid only tag the raw events.
        /// </summary>
        public void DecodeDemoKitImuMsg(byte[] data, UInt16 boardid, UInt16 imuid)
        {
            try
            {
                DMBufList.AddRange(data);
                int intIndex = -1;
                while (DMBufList.Count >= ImuByteLength)
                {
                    intIndex = Safe.ByteIndexOf(DMBufList.ToArray(), ComImuMsgTypes.ImuHead, 0);
                    if (intIndex == -1 || intIndex + ImuByteLength > DMBufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        DMNavList.Clear();
                        DMNavList.AddRange(DMBufList.GetRange(intIndex, ImuByteLength));

                        UInt16 nId = 0;
                        UInt16 nLen = 0;
                        DecodeImuHeadData(DMNavList.ToArray(), ref nId, ref nLen);
                        if (DMBufList.Count < intIndex + ImuByteLength + nLen + ImuCrcLength)
                        {
                            break;
                        }
                        {
                            DMNavList.Clear();
                            DMNavList.AddRange(DMBufList.GetRange(intIndex, ImuByteLength + nLen + ImuCrcLength));
                            DMBufList.RemoveRange(intIndex, ImuByteLength + nLen + ImuCrcLength);

                            //当nId为导航数据再解析
                            if ((nId == 2) || (nId == 513) ||
                                (nId == 512))
                            {
                                // Navigation ids on this path are 2, 513 and 512, a different set
                                // from DecodeImuMsg. CRC failures still add to the shared
                                // Serial_Crc_Count.
                                GroupNavData gndSerial = new GroupNavData(DMNavList.ToArray(), IsRecord,4);
                                if (!gndSerial.GetSerialCrc()) //自己解析出来的crc和传过来的crc要一致
                                {
                                    Serial_Crc_Count++; //当crc不正确时
                                }
                                //交付给主工程解析
                                if (DateTime.Now >= RefreshTime.AddMilliseconds(30))
                                {
                                    // Shares RefreshTime with every other decoder, so a delivery
                                    // here also delays the next one from BufList paths.
                                    RefreshTime = DateTime.Now;
                                    SerialPortEvents evt = new SerialPortEvents(gndSerial);
                                    CalNavDataReceived(evt); //数据到达后产生一个委托给主界面 
                                    evt = null;
                                }
                                gndSerial = null;
                                DMNavList.Clear();
                            }
                            else
                            {
                                SerialPortEvents evt = new SerialPortEvents(DMNavList.ToArray(), nId);
                                // Only raw, non-navigation events carry the board and IMU ids.
                                evt.BoardID = boardid;
                                evt.ImuID = imuid;
                                CalOtherDataReceived(evt); //数据到达后产生一个委托给主界面
                                evt = null;
                                DMNavList.Clear();
                            }
                        }
                    }

                }
                Collect();
            }
            catch (Exception ex)
            {
                FH.log("解析数据DecodeMsgEx错误：" + ex.ToString(), "ComHandle");
                return;
            }
            if (DMBufList.Count > 5 * 1024)
            {
                DMBufList.RemoveRange(0, 2 * 1024);
            }
        }
        /// <summary>
        /// nId comes from bytes 2-3 and nLen from bytes 5-6, in BitConverter's host byte order;
        /// data must hold at least 7 bytes.
        /// </summary>
        void DecodeImuHeadData(byte[] data, ref UInt16 nId, ref UInt16 nLen)
        {
            nId = BitConverter.ToUInt16(data, 2);
            nLen = BitConverter.ToUInt16(data, 5);
        }
        #endregion

        /// <summary>
        /// 解析串口数据包
        /// </summary>
        /// <param name="data"></param>
        public void DecodeMsgEx(byte[] data)
        {
            try
            {
                // Fixed 92-byte serial navigation frames with gap counting and CRC check, then
                // ComMsgTypesEx replies; no text-record pass.
                BufList.AddRange(data);
                int intIndex = -1;
                while (BufList.Count >= NavByteLength)
                {
                    intIndex = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypes.NavHead, 0);
                    if (intIndex == -1 || intIndex + NavByteLength > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        #region 2019-01-21 高速计数 计数出来的数据不对

                        // Gap test feeding the serial Ok and Error counters.
                        if (intIndex - n_PreviousIndex > NavByteLength)
                        {
                            Serial_Error_Count++;
                        }
                        else
                        {
                            Serial_Ok_Count++;
                        }
                        n_PreviousIndex = intIndex;

                        #endregion
                        NavList.Clear();
                        NavList.AddRange(BufList.GetRange(intIndex, NavByteLength));
                        BufList.RemoveRange(intIndex, NavByteLength);
                        
                        {
                            GroupNavData gndSerial = new GroupNavData(NavList.ToArray(), IsRecord,0); 
                            if (!gndSerial.GetSerialCrc()) //自己解析出来的crc和传过来的crc要一致
                            {
                                Serial_Crc_Count++; //当crc不正确时
                            }
                            //交付给主工程解析
                            if (DateTime.Now >= RefreshTime.AddMilliseconds(100))
                            {
                                RefreshTime = DateTime.Now;
                                SerialPortEvents evt = new SerialPortEvents(gndSerial);
                                CalNavDataReceived(evt); //数据到达后产生一个委托给主界面 
                                evt = null;
                            }
                            gndSerial = null;
                            // Cleared right after use here, unlike the TCP, CAN and plain serial
                            // paths, which clear it only before the next frame.
                            NavList.Clear();
                        }
                    }
                }
                Collect();
                int xHead = -1;
                int xEnd = -1;

                //检测是否是接收指令的数据
                while (BufList.Count >= 6)
                {
                    xHead = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesEx.ReplyHead, 0);
                    xEnd = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesEx.ReplyEnd, xHead);

                    int xFrameLength = xEnd - xHead;
                    if (xHead == -1 || xEnd == -1 || xFrameLength == 0 || xHead + xFrameLength + ComMsgTypesEx.ReplyEnd.Length > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        List<byte> ReplyList = BufList.GetRange(xHead, xFrameLength + ComMsgTypesEx.ReplyEnd.Length);
                        while (true)
                        {
                            int intRPH = Safe.ByteIndexOf(ReplyList.ToArray(), ComMsgTypesEx.ReplyHead, 1);
                            if (intRPH < 0)
                            {
                                break;
                            }
                            else
                            {
                                ReplyList.RemoveRange(0, intRPH);//跳过去;
                            }
                        }
                        SerialPortEvents evt = new SerialPortEvents(ReplyList.ToArray(), EvtMsgTypes.DevParm);
                        CalOtherDataReceived(evt); //数据到达后产生一个委托给主界面
                        BufList.RemoveRange(xHead, xFrameLength + ComMsgTypesEx.ReplyEnd.Length);
                        evt = null;
                    }
                }
            }
            catch (Exception ex)
            {
                FH.log("解析数据DecodeMsgEx错误：" + ex.ToString(), "ComHandle");
                return;
            }
            if (BufList.Count > 5 * 1024)
            {
                BufList.RemoveRange(0, 2 * 1024);
            }
        }

        /// <summary>
        /// 解析gpchc数据包
        /// </summary>
        /// <param name="data"></param>
        public void DecodeMsgGpchc(byte[] data)
        {
            try
            {
                BufList.AddRange(data);
                int intHead = -1, intEnd = -1;
                int intFrame = -1;
                // Frames are variable length, delimited by the GPCHC head and end markers, and
                // need at least 8 buffered bytes to search.
                while (BufList.Count >= 8)
                {
                    intHead = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesGpchc.NavHead, 0); //从0开始查找定位头
                    intEnd = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesGpchc.NavEnd, intHead);
                    intFrame = intEnd - intHead;
                    if (intHead == -1 || intEnd == -1 || intFrame == 0 || intHead + intFrame + ComMsgTypesGpchc.NavEnd.Length > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        #region 2019-01-21 高速计数 计数出来的数据不对

                        // The head position is stored, but no Ok or Error counter changes on this
                        // path.
                        n_PreviousIndex = intHead;

                        #endregion
                        NavList.Clear();
                        // The frame keeps its end marker; with the head at 0 and the end found at
                        // 120, it takes 120 bytes plus the marker length.
                        NavList.AddRange(BufList.GetRange(intHead, intFrame + ComMsgTypesGpchc.NavEnd.Length));
                        BufList.RemoveRange(intHead, intFrame + ComMsgTypesGpchc.NavEnd.Length);
                        
                        {
                            // Mode 3; the CRC result still counts against the serial counter.
                            GroupNavData gndSerial = new GroupNavData(NavList.ToArray(), IsRecord,3);
                            if (!gndSerial.GetSerialCrc()) //自己解析出来的crc和传过来的crc要一致
                            {
                                Serial_Crc_Count++; //当crc不正确时
                            }
                            //交付给主工程解析
                            if (DateTime.Now >= RefreshTime.AddMilliseconds(100))
                            {
                                RefreshTime = DateTime.Now;
                                SerialPortEvents evt = new SerialPortEvents(gndSerial);
                                CalNavDataReceived(evt); //数据到达后产生一个委托给主界面 
                                evt = null;
                            }
                            gndSerial = null;
                        }
                    }
                }
                GC.Collect();
                int xHead = -1;
                int xEnd = -1;

                //检测是否是接收指令的数据
                while (BufList.Count >= 6)
                {
                    xHead = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesEx.ReplyHead, 0);
                    xEnd = Safe.ByteIndexOf(BufList.ToArray(), ComMsgTypesEx.ReplyEnd, xHead);

                    int xFrameLength = xEnd - xHead;
                    if (xHead == -1 || xEnd == -1 || xFrameLength == 0 || xHead + xFrameLength + ComMsgTypesEx.ReplyEnd.Length > BufList.Count)
                    {
                        break;
                    }
                    else
                    {
                        List<byte> ReplyList = BufList.GetRange(xHead, xFrameLength + ComMsgTypesEx.ReplyEnd.Length);
                        while (true)
                        {
                            int intRPH = Safe.ByteIndexOf(ReplyList.ToArray(), ComMsgTypesEx.ReplyHead, 1);
                            if (intRPH < 0)
                            {
                                break;
                            }
                            else
                            {
                                ReplyList.RemoveRange(0, intRPH);//跳过去;
                            }
                        }
                        SerialPortEvents evt = new SerialPortEvents(ReplyList.ToArray(), EvtMsgTypes.DevParm);
                        CalOtherDataReceived(evt); //数据到达后产生一个委托给主界面
                        BufList.RemoveRange(xHead, xFrameLength + ComMsgTypesEx.ReplyEnd.Length);
                        evt = null;
                    }
                }
            }
            catch (Exception ex)
            {
                FH.log("解析数据DecodeMsgEx错误：" + ex.ToString(), "ComHandle");
                return;
            }
            if (BufList.Count > 5 * 1024)
            {
                BufList.RemoveRange(0, 2 * 1024);
            }
        }

        /// <summary>
        /// 手动GC  如果是连续计数 可以降低CPU
        /// </summary>
        public void Collect()
        {
            // Full collection with a finalizer wait runs at most once per 500 ms via CollectTime,
            // so frequent callers do not force one on every chunk.
            if (DateTime.Now >= CollectTime.AddMilliseconds(500))
            {
                CollectTime = DateTime.Now;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        #region 数据结构
        /// <summary>
        /// Header of the frame last examined by DecodeMsgCanEx; GetMsgHead overwrites it for every
        /// candidate, and its sync bytes are the search pattern.
        /// </summary>
        public MsgHeaderTypeDef msgHeadType = new MsgHeaderTypeDef();
        /// <summary>
        /// Header size in bytes; a complete CAN-Ex frame is 28 + msgLen + 4 trailing bytes.
        /// </summary>
        public int msgHeadLen = 28;

        public BestGnssPosTypeDef bestGnssPosType = new BestGnssPosTypeDef();
        /// <summary>
        /// Body length: 28 + 72 + 4 = 104, the exact size required for msgID 42.
        /// </summary>
        public int besGnssPosLen = 72;

        public RawImuTypeDef rawImuType = new RawImuTypeDef();
        /// <summary>
        /// 28 + 40 + 4 = 72, the size required for msgID 268.
        /// </summary>
        public int rawImuLen = 40;

        public CorrImuTypeDef corrImuType = new CorrImuTypeDef();
        /// <summary>
        /// 28 + 60 + 4 = 92, the size required for msgID 812.
        /// </summary>
        public int corrImuLen = 60;

        public PvaTypeDef pvaType = new PvaTypeDef();
        /// <summary>
        /// 28 + 88 + 4 = 120, the size required for msgID 507.
        /// </summary>
        public int pvaLen = 88;

        public PvaXTypeDef pvaXType = new PvaXTypeDef();
        /// <summary>
        /// 28 + 126 + 4 = 158, the size required for msgID 1465.
        /// </summary>
        public int pvaXLen = 126;
        #endregion

        /// <summary>
        /// Shared by every decoder for event throttling, so an event from one link also holds back
        /// the next one from any other.
        /// </summary>
        private DateTime RefreshTime = DateTime.Now;//刷新数据 
        /// <summary>
        /// Time of the last collection run by Collect.
        /// </summary>
        private DateTime CollectTime = DateTime.Now;  //手动GC 清理内存垃圾 
        /// <summary>
        /// Holds the frame being decoded by DecodeMsgCanEx.
        /// </summary>
        private List<byte> CanMessageList = new List<byte>();
        /// <summary>
        /// 解析can数据包
        /// </summary>
        /// <param name="data"></param>
        public void DecodeMsgCanEx(byte[] data)
        {
            // Unlike the other decoders, this one has no try/catch, so exceptions from the decode
            // methods reach the caller and the buffer trim is skipped.
            BufList.AddRange(data);
            int intIndex = -1;

            while (BufList.Count >= msgHeadLen)
            {
                intIndex = Safe.ByteIndexOf(BufList.ToArray(), msgHeadType.sync, 0);
                if (intIndex == -1 || intIndex + msgHeadLen > BufList.Count)
                {
                    break;
                }
                else
                {
                    // The header is parsed into msgHeadType before the body length is known. A
                    // failed check ends this call with the bytes still buffered, until later calls
                    // or the size trim remove them.
                    if (!GetMsgHead(BufList.GetRange(intIndex, msgHeadLen).ToArray()))
                    {
                        break;
                    }

                    // A full frame is the header, msgLen body bytes and a 4-byte trailer.
                    if (BufList.Count < intIndex + msgHeadLen + msgHeadType.msgLen + 4)
                    {
                        break;
                    }
                    else
                    {
                        CanMessageList.Clear();
                        // The frame is removed even when its id is unknown or its size does not
                        // match, so such frames are discarded.
                        CanMessageList.AddRange(BufList.GetRange(intIndex, msgHeadLen + msgHeadType.msgLen + 4));
                        BufList.RemoveRange(intIndex, msgHeadLen + msgHeadType.msgLen + 4);

                        // Id and exact size must both match before a frame is decoded; each size
                        // is 28 + body + 4, as declared above.
                        if (msgHeadType.msgID == 268)
                        {
                            if (CanMessageList.Count == 72)
                            {
                                DecodeRawImuType(CanMessageList.ToArray());
                            }
                        }
                        else if (msgHeadType.msgID == 812)
                        {
                            if (CanMessageList.Count == 92)
                            {
                                DecodeCorrImuType(CanMessageList.ToArray());
                            }
                        }
                        else if (msgHeadType.msgID == 42)
                        {
                            if (CanMessageList.Count == 104)
                            {
                                DecodeBestGnssPosType(CanMessageList.ToArray());
                            }
                        }
                        else if (msgHeadType.msgID == 507)
                        {
                            if (CanMessageList.Count == 120)
                            {
                                DecodePvaType(CanMessageList.ToArray());
                            }
                        }
                        else if (msgHeadType.msgID == 1465)
                        {
                            if (CanMessageList.Count == 158)
                            {
                                DecodePvaXType(CanMessageList.ToArray());
                            }
                        }
                    }
                }
            }

            if (BufList.Count > 5 * 1024)
            {
                BufList.RemoveRange(0, 2 * 1024);
            }
        }
        #region 异步抛出事件
        /// <summary>
        /// 解析完些数据在ComHandle类里异步抛出事件
        /// </summary>
        /// <param name="e"></param>
        void CalNavDataReceived(SerialPortEvents e)
        {
            // With no subscribers, the empty-array fallback makes the loop start nothing.
            try
            {
                #region 2018 12 03修改内存溢出
                // BeginInvoke runs each handler on a thread-pool thread, so this decoder never
                // waits for the UI. A multicast delegate can't be begun as a whole, so each
                // subscriber is begun on its own. Exceptions thrown inside a handler are not
                // seen here.
                foreach (SerialPortNavData handler in OnNavDataReceived?.GetInvocationList() ?? new Delegate[0])
                    handler.BeginInvoke(e, null, null);
                #endregion
            }
            catch (Exception ex)
            {
                FH.log("解析数据CalNavDataReceived错误：" + ex.ToString(), "ComHandle");
                return;
            }
        }
        /// <summary>
        /// 解析完些数据在ComHandle类里抛出事件
        /// </summary>
        /// <param name="e"></param>
        void CalOtherDataReceived(SerialPortEvents e)
        {
            try
            {
                #region 2018 12 03修改内存溢出
                // Handlers run on the decoding thread before the decoder continues. If one throws,
                // later subscribers are skipped and the exception is only logged.
                OnDataReceived?.Invoke(e);
                #endregion
            }
            catch (Exception ex)
            {
                FH.log("解析数据CalOtherDataReceived错误：" + ex.ToString(), "ComHandle");
                return;
            }
        }

        /// <summary>
        /// 转台数据抛出
        /// </summary>
        /// <param name="e"></param>
        void CalTurntableDataReceived(SerialPortEvents e)
        {
            try
            {
                #region 2018 12 03修改内存溢出
                // Handlers run synchronously, before DecodeImuMsg removes the turntable frame from
                // the buffer.
                OnTurntableDataReceived?.Invoke(e);
                #endregion
            }
            catch (Exception ex)
            {
                FH.log("解析数据CalOtherDataReceived错误：" + ex.ToString(), "ComHandle");
                return;
            }
        }
        #endregion

        #region 结构体
        /// <summary>
        /// Fills msgHeadType from a 28-byte header: three sync bytes, then header length, id, type,
        /// port, body length, sequence, idle time, time status, week, milliseconds, receiver
        /// status, reserved and version at fixed offsets. Returns false when data is null or under
        /// 24 bytes, when the sync bytes differ, or when a read runs past the array.
        /// </summary>
        private bool GetMsgHead(byte[] data)
        {
            try
            {
                if (data == null || data.Length < 24)
                {
                    return false;
                }
                // Only the first three sync bytes are compared here.
                if (data[0] != msgHeadType.sync[0] || data[1] != msgHeadType.sync[1] || data[2] != msgHeadType.sync[2])
                {
                    return false;
                }
                msgHeadType.headerLen = data[3];
                msgHeadType.msgID = BitConverter.ToUInt16(data, 4);
                msgHeadType.msgType = data[6];
                msgHeadType.portAdrr = data[7];
                msgHeadType.msgLen = BitConverter.ToUInt16(data, 8);
                msgHeadType.sequence = BitConverter.ToUInt16(data, 10);
                msgHeadType.idleTime = data[12];
                msgHeadType.timeStatus = data[13];
                msgHeadType.week = BitConverter.ToUInt16(data, 14);
                msgHeadType.mSec = BitConverter.ToUInt32(data, 16);
                msgHeadType.recvStatus = BitConverter.ToUInt32(data, 20);
                msgHeadType.reserved = BitConverter.ToUInt16(data, 24);
                msgHeadType.recvVersion = BitConverter.ToUInt16(data, 26);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads body fields at fixed offsets after the 28-byte header, up to the 4-byte value at
        /// 100, so data must hold 104 bytes. Writes one CSV line through RecordData with type 1 and
        /// a timestamped hex dump to the log, and always returns true.
        /// </summary>
        public bool DecodeBestGnssPosType(byte[] data)
        {
            bestGnssPosType.solstaus = BitConverter.ToUInt32(data, 28);
            bestGnssPosType.postype = BitConverter.ToUInt32(data, 32);
            bestGnssPosType.lat = BitConverter.ToDouble(data, 36);
            bestGnssPosType.lon = BitConverter.ToDouble(data, 44);
            bestGnssPosType.alt = BitConverter.ToDouble(data, 52);
            bestGnssPosType.undulation = BitConverter.ToSingle(data, 60);
            bestGnssPosType.datumid = BitConverter.ToUInt32(data, 64);
            bestGnssPosType.latstd = BitConverter.ToSingle(data, 68);
            bestGnssPosType.lonstd = BitConverter.ToSingle(data, 72);
            bestGnssPosType.altstd = BitConverter.ToSingle(data, 76);
            // The four station bytes are copied into the existing stationid array, which must
            // already hold at least four elements.
            bestGnssPosType.stationid[0] = data[80];
            bestGnssPosType.stationid[1] = data[81];
            bestGnssPosType.stationid[2] = data[82];
            bestGnssPosType.stationid[3] = data[83];
            bestGnssPosType.diffage = BitConverter.ToSingle(data, 84);
            bestGnssPosType.solage = BitConverter.ToSingle(data, 88);
            bestGnssPosType.numstat = data[92];
            bestGnssPosType.numsolnstat = data[93];
            bestGnssPosType.numsolnl1stat = data[94];
            bestGnssPosType.numsolnmultistat = data[95];
            bestGnssPosType.reserved = data[96];
            bestGnssPosType.extsolstatus = data[97];
            bestGnssPosType.gagbsigmask = data[98];
            bestGnssPosType.gpglsigmask = data[99];
            bestGnssPosType.crc = BitConverter.ToUInt32(data, 100);

            string resData = Safe.GetHexStr(data);
            // Fields are joined in read order with commas, formatted with the current culture's
            // number format.
            string line = bestGnssPosType.solstaus.ToString() + "," + bestGnssPosType.postype.ToString() + "," +
                bestGnssPosType.lat.ToString() + "," + bestGnssPosType.lon.ToString() + "," +
                bestGnssPosType.alt.ToString() + "," + bestGnssPosType.undulation.ToString() + "," +
                bestGnssPosType.datumid.ToString() + "," + bestGnssPosType.latstd.ToString() + "," +
                bestGnssPosType.lonstd.ToString() + "," + bestGnssPosType.altstd.ToString() + "," +
                bestGnssPosType.stationid[0].ToString() + "," + bestGnssPosType.stationid[1].ToString() + "," +
                bestGnssPosType.stationid[2].ToString() + "," + bestGnssPosType.stationid[3].ToString() + "," +
                bestGnssPosType.diffage.ToString() + "," + bestGnssPosType.solage.ToString() + "," +
                bestGnssPosType.numstat.ToString() + "," + bestGnssPosType.numsolnstat.ToString() + "," +
                bestGnssPosType.numsolnl1stat.ToString() + "," + bestGnssPosType.numsolnmultistat.ToString() + "," +
                bestGnssPosType.reserved.ToString() + "," + bestGnssPosType.extsolstatus.ToString() + "," +
                bestGnssPosType.gagbsigmask.ToString() + "," + bestGnssPosType.gpglsigmask.ToString() + "," +
                bestGnssPosType.crc.ToString();
            RecordData(line, "BestGnssPosType", 1);
            // The hex dump of the whole frame is logged beside the CSV line, stamped to tenths of
            // a second.
            FH.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.f,") + resData, "BestGnssPosType");
            return true;
        }

        /// <summary>
        /// The body starts at offset 28, right after the header; the last value at 68 ends the
        /// 72-byte frame. CSV type 2.
        /// </summary>
        public bool DecodeRawImuType(byte[] data)
        {
            rawImuType.week = BitConverter.ToUInt32(data, 28);
            rawImuType.sec = BitConverter.ToDouble(data, 32);
            rawImuType.imuStatus = BitConverter.ToUInt32(data, 40);
            rawImuType.accZ = BitConverter.ToInt32(data, 44);
            rawImuType.accY = BitConverter.ToInt32(data, 48);
            rawImuType.accX = BitConverter.ToInt32(data, 52);
            rawImuType.gyroZ = BitConverter.ToInt32(data, 56);
            rawImuType.gyroY = BitConverter.ToInt32(data, 60);
            rawImuType.gyroX = BitConverter.ToInt32(data, 64);
            rawImuType.crc = BitConverter.ToUInt32(data, 68);

            string resData = Safe.GetHexStr(data);
            string line = rawImuType.week.ToString() + "," + rawImuType.sec.ToString() + "," +
                rawImuType.imuStatus.ToString() + "," + rawImuType.accZ.ToString() + "," +
                rawImuType.accY.ToString() + "," + rawImuType.accX.ToString() + "," +
                rawImuType.gyroZ.ToString() + "," + rawImuType.gyroY.ToString() + "," +
                rawImuType.gyroX.ToString() + "," + rawImuType.crc.ToString();
            RecordData(line, "RawImuType", 2);
            FH.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.f,") + resData, "RawImuType");
            return true;
        }

        /// <summary>
        /// 92-byte frame: six doubles from offset 40 to 87, then the trailing value at 88. CSV type
        /// 3.
        /// </summary>
        public bool DecodeCorrImuType(byte[] data)
        {
            corrImuType.week = BitConverter.ToUInt32(data, 28);
            corrImuType.sec = BitConverter.ToDouble(data, 32);
            corrImuType.pitchRate = BitConverter.ToDouble(data, 40);
            corrImuType.rollRate = BitConverter.ToDouble(data, 48);
            corrImuType.yawRate = BitConverter.ToDouble(data, 56);
            corrImuType.accLat = BitConverter.ToDouble(data, 64);
            corrImuType.accLon = BitConverter.ToDouble(data, 72);
            corrImuType.accAlt = BitConverter.ToDouble(data, 80);
            corrImuType.crc = BitConverter.ToUInt32(data, 88);

            string resData = Safe.GetHexStr(data);
            string line = corrImuType.week.ToString() + "," + corrImuType.sec.ToString() + "," +
                corrImuType.pitchRate.ToString() + "," + corrImuType.rollRate.ToString() + "," +
                corrImuType.yawRate.ToString() + "," + corrImuType.accLat.ToString() + "," +
                corrImuType.accLon.ToString() + "," + corrImuType.accAlt.ToString() + "," +
                corrImuType.crc.ToString();
            RecordData(line, "CorrImuType", 3);
            FH.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.f,") + resData, "CorrImuType");
            return true;
        }

        /// <summary>
        /// 120-byte frame of doubles between the week and the status field; the trailing value sits
        /// at 116. CSV type 4.
        /// </summary>
        public bool DecodePvaType(byte[] data)
        {
            pvaType.week = BitConverter.ToUInt32(data, 28);
            pvaType.sec = BitConverter.ToDouble(data, 32);
            pvaType.lat = BitConverter.ToDouble(data, 40);
            pvaType.lon = BitConverter.ToDouble(data, 48);
            pvaType.alt = BitConverter.ToDouble(data, 56);
            pvaType.vn = BitConverter.ToDouble(data, 64);
            pvaType.ve = BitConverter.ToDouble(data, 72);
            pvaType.vu = BitConverter.ToDouble(data, 80);
            pvaType.roll = BitConverter.ToDouble(data, 88);
            pvaType.pitch = BitConverter.ToDouble(data, 96);
            pvaType.yaw = BitConverter.ToDouble(data, 104);
            pvaType.status = BitConverter.ToUInt32(data, 112);
            pvaType.crc = BitConverter.ToUInt32(data, 116);

            string resData = Safe.GetHexStr(data);
            string line = pvaType.week.ToString() + "," + pvaType.sec.ToString() + "," +
                pvaType.lat.ToString() + "," + pvaType.lon.ToString() + "," + pvaType.alt.ToString() + "," +
                pvaType.vn.ToString() + "," + pvaType.ve.ToString() + "," + pvaType.vu.ToString() + "," +
                pvaType.roll.ToString() + "," + pvaType.pitch.ToString() + "," + pvaType.yaw.ToString() + "," +
                pvaType.status.ToString() + "," + pvaType.crc.ToString();
            RecordData(line, "PvaType", 4);
            FH.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.f,") + resData, "PvaType");
            return true;
        }

        /// <summary>
        /// 158-byte frame; a 2-byte field at 152 is followed by the 4-byte value at 154. CSV type
        /// 5.
        /// </summary>
        public bool DecodePvaXType(byte[] data)
        {
            pvaXType.insStatus = BitConverter.ToUInt32(data, 28);
            pvaXType.posType = BitConverter.ToUInt32(data, 32);
            pvaXType.lat = BitConverter.ToDouble(data, 36);
            pvaXType.lon = BitConverter.ToDouble(data, 44);
            pvaXType.alt = BitConverter.ToDouble(data, 52);
            pvaXType.undulation = BitConverter.ToSingle(data, 60);
            pvaXType.vn = BitConverter.ToDouble(data, 64);
            pvaXType.ve = BitConverter.ToDouble(data, 72);
            pvaXType.vu = BitConverter.ToDouble(data, 80);
            pvaXType.roll = BitConverter.ToDouble(data, 88);
            pvaXType.pitch = BitConverter.ToDouble(data, 96);
            pvaXType.yaw = BitConverter.ToDouble(data, 104);
            pvaXType.latStd = BitConverter.ToSingle(data, 112);
            pvaXType.lonStd = BitConverter.ToSingle(data, 116);
            pvaXType.altStd = BitConverter.ToSingle(data, 120);
            pvaXType.vnStd = BitConverter.ToSingle(data, 124);
            pvaXType.veStd = BitConverter.ToSingle(data, 128);
            pvaXType.vuStd = BitConverter.ToSingle(data, 132);
            pvaXType.rollStd = BitConverter.ToSingle(data, 136);
            pvaXType.pitchStd = BitConverter.ToSingle(data, 140);
            pvaXType.yawStd = BitConverter.ToSingle(data, 144);
            pvaXType.extSolStatus = BitConverter.ToUInt32(data, 148);
            pvaXType.timeUpdate = BitConverter.ToUInt16(data, 152);
            pvaXType.crc = BitConverter.ToUInt32(data, 154);

            string resData = Safe.GetHexStr(data);
            string line = pvaXType.insStatus.ToString() + "," + pvaXType.posType.ToString() + "," +
                pvaXType.lat.ToString() + "," + pvaXType.lon.ToString() + "," + pvaXType.alt.ToString() + "," +
                pvaXType.undulation.ToString() + "," + pvaXType.vn.ToString() + "," + pvaXType.ve.ToString() + "," +
                pvaXType.vu.ToString() + "," + pvaXType.roll.ToString() + "," + pvaXType.pitch.ToString() + "," +
                pvaXType.yaw.ToString() + "," + pvaXType.latStd.ToString() + "," + pvaXType.lonStd.ToString() + "," +
                pvaXType.altStd.ToString() + "," + pvaXType.vnStd.ToString() + "," + pvaXType.veStd.ToString() + "," +
                pvaXType.vuStd.ToString() + "," + pvaXType.rollStd.ToString() + "," + pvaXType.pitchStd.ToString() + "," +
                pvaXType.yawStd.ToString() + "," + pvaXType.extSolStatus.ToString() + "," +
                pvaXType.timeUpdate.ToString() + "," + pvaXType.crc.ToString();
            RecordData(line, "PvaXType", 5);
            FH.log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.f,") + resData, "PvaXType");
            return true;
        }

        /// <summary>
        /// 记录数据
        /// </summary>
        /// <param name="resData"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        private void RecordData(string resData, string name, int type)
        {
            #region 根据比较生成新的文件
            string NewFilePath = string.Empty;
            // The name comes from the message name and GroupNavData.NumSign padded to three
            // digits, e.g. NumSign 7 gives PvaType-007.csv.
            string filename = name + "-" + GroupNavData.NumSign.ToString().PadLeft(3, '0') + ".csv";
            if (!string.IsNullOrWhiteSpace(NewFilePath))
            {
                string dir = Path.GetDirectoryName(NewFilePath);
                if (!string.IsNullOrWhiteSpace(Path.GetFileName(NewFilePath)))
                {
                    filename = NewFilePath;
                }
                else if (!string.IsNullOrWhiteSpace(dir))
                {
                    filename = Path.Combine(dir, filename);
                }
            }
            #endregion
            // type is passed unchanged to WriteTxtEx along with the built file name.
            FH.WriteTxtEx(resData, filename, type);
            
        }

        #endregion
    }
}
