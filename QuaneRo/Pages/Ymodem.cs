/*
 * Sends one file or a list of files to a receiver over a serial port with YMODEM, using CRC-16 and
 * 128- or 1024-byte blocks. Upload sums all file sizes for the progress percentage, opens the port
 * and runs SendFile for each file in turn, stopping at the first failure. After the last file it
 * sends the zero-filled block 0 that ends the batch. SendFile waits for the receiver's 'C', sends
 * the header and data blocks through SendBlock and closes each file with two EOTs. Every wait
 * reads through ReadReply, which turns a read timeout into -1, and all these methods share the
 * port and byte counters during one upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace QuaneRo.Pages
{
    /// <summary>
    /// YMODEM sender for the firmware update: sends one file (Path) or the three files in
    /// strFileName in one session over a serial port opened at PortName/BaudRate. Runs as a
    /// thread's start; progress (sender: percentage), the result (sender: boxed bool) and log
    /// lines are raised as events.
    /// </summary>
    public class Ymodem
    {
        private const byte SOH = 0x01;
        private const byte STX = 0x02;
        private const byte EOT = 0x04;
        private const byte ACK = 0x06;
        private const byte NAK = 0x15;
        private const byte CAN = 0x18;
        private const byte CharC = 0x43;
        private const byte PadByte = 0x1A;
        private const int MaxTries = 10;
        private const int ReplyTimeoutMs = 3000;
        private const int StartTimeoutMs = 60000;

        public string Path;
        public string PortName;
        public int BaudRate;
        public string[] strFileName;

        public event EventHandler NowDownloadProgressEvent;
        public event EventHandler DownloadResultEvent;
        public event Action<string> AddLogEvent;

        private SerialPort port;
        private readonly Crc16Ccitt crc = new Crc16Ccitt(InitialCrcValue.Zeros);
        /// <summary>
        /// Summed size of all files of the upload, while sentBytes counts the data bytes
        /// acknowledged so far, so the percentage runs across the whole batch; e.g. files of 3000
        /// and 1000 bytes reach 75 after the first.
        /// </summary>
        private long totalBytes;
        private long sentBytes;

        public void YmodemUploadFile()
        {
            Upload(new[] { Path });
        }

        public void YmodemUploadMoreFile()
        {
            // The files are read inside Upload's try, so a missing list fails like any other upload.
            Upload(strFileName);
        }

        private void Upload(string[] files)
        {
            bool result = false;
            try
            {
                totalBytes = 0;
                sentBytes = 0;
                foreach (string file in files)
                {
                    // A missing file throws here, before the port is opened, and ends in the catch
                    // with result false.
                    totalBytes += new FileInfo(file).Length;
                }
                port = new SerialPort(PortName, BaudRate) { ReadTimeout = ReplyTimeoutMs, WriteTimeout = ReplyTimeoutMs };
                port.Open();
                result = true;
                foreach (string file in files)
                {
                    if (!SendFile(file))
                    {
                        result = false;
                        break;
                    }
                }
                if (result)
                {
                    // The batch ends with a zero-filled block 0, sent once the receiver asks for
                    // it with 'C'; the && skips the block when no 'C' arrives.
                    result = WaitFor(CharC, StartTimeoutMs) && SendBlock(0, new byte[128], 128, 0);
                    Log(result ? "升级文件发送完成" : "结束传输失败");
                }
            }
            catch (Exception ex)
            {
                Log("升级失败：" + ex.Message);
                result = false;
            }
            finally
            {
                try
                {
                    if (port != null && port.IsOpen)
                    {
                        port.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            // Raised after every outcome, exceptions included, with the result boxed as sender, on
            // the upload's own thread.
            DownloadResultEvent?.Invoke(result, EventArgs.Empty);
        }

        /// <summary>
        /// Block 0 with the name and size, the data blocks, then EOT answered by NAK and ACK.
        /// </summary>
        private bool SendFile(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            string name = System.IO.Path.GetFileName(file);
            Log("等待接收端请求：" + name);
            if (!WaitFor(CharC, StartTimeoutMs))
            {
                Log("接收端无响应");
                return false;
            }
            // Header payload is the name, a zero byte, the size in decimal ASCII and another zero,
            // e.g. "fw.bin", 0, "2048", 0; SendBlock pads it with zeros to 128 bytes and cuts
            // anything longer.
            var header = new List<byte>(Encoding.ASCII.GetBytes(name)) { 0 };
            header.AddRange(Encoding.ASCII.GetBytes(data.Length.ToString()));
            header.Add(0);
            // After acknowledging the header the receiver must send another 'C' within one reply
            // timeout before data starts.
            if (!SendBlock(0, header.ToArray(), 128, 0) || !WaitFor(CharC, ReplyTimeoutMs))
            {
                Log("文件头发送失败：" + name);
                return false;
            }
            byte blockNumber = 1;
            for (int offset = 0; offset < data.Length; offset += 1024)
            {
                int count = Math.Min(1024, data.Length - offset);
                var block = new byte[count];
                Array.Copy(data, offset, block, 0, count);
                // A chunk of 128 bytes or fewer goes as a 128-byte SOH block and a larger one as a
                // 1024-byte STX block, both padded with 0x1A; e.g. 2100 bytes give 1024, 1024 and
                // 52 in a 128-byte block. The byte block number wraps from 255 to 0.
                if (!SendBlock(blockNumber++, block, count <= 128 ? 128 : 1024, PadByte))
                {
                    Log("数据发送失败：" + name);
                    return false;
                }
                sentBytes += count;
                // Math.Max keeps the division valid when all files are empty; the integer
                // percentage for 1024 of 4096 bytes is 25.
                NowDownloadProgressEvent?.Invoke((int)(sentBytes * 100 / Math.Max(1, totalBytes)), EventArgs.Empty);
            }
            // The receiver must answer the first EOT with NAK and the repeated one with ACK; any
            // other byte or a timeout fails the file.
            port.Write(new[] { EOT }, 0, 1);
            if (ReadReply(ReplyTimeoutMs) != NAK)
            {
                Log("结束确认失败：" + name);
                return false;
            }
            port.Write(new[] { EOT }, 0, 1);
            if (ReadReply(ReplyTimeoutMs) != ACK)
            {
                Log("结束确认失败：" + name);
                return false;
            }
            Log("文件发送完成：" + name);
            return true;
        }

        /// <summary>
        /// Sends one block (SOH for 128 bytes, STX for 1024) padded with pad, resending on NAK;
        /// gives up after MaxTries or on CAN.
        /// </summary>
        private bool SendBlock(byte number, byte[] payload, int size, byte pad)
        {
            var frame = new byte[3 + size + 2];
            frame[0] = size == 128 ? SOH : STX;
            frame[1] = number;
            frame[2] = (byte)~number;
            var body = new byte[size];
            for (int i = 0; i < size; i++)
            {
                body[i] = i < payload.Length ? payload[i] : pad;
            }
            Array.Copy(body, 0, frame, 3, size);
            // The CRC covers only the padded body, not the three leading bytes, and is sent high
            // byte first.
            ushort check = crc.ComputeChecksum(body);
            frame[3 + size] = (byte)(check >> 8);
            frame[4 + size] = (byte)check;
            // NAK, any other stray byte or a timeout (-1) resends the same frame; after MaxTries
            // sends the block fails.
            for (int tries = 0; tries < MaxTries; tries++)
            {
                port.Write(frame, 0, frame.Length);
                int reply = ReadReply(ReplyTimeoutMs);
                if (reply == ACK)
                {
                    return true;
                }
                if (reply == CAN)
                {
                    Log("接收端取消传输");
                    return false;
                }
                Log("重发数据包 " + number);
            }
            return false;
        }

        private bool WaitFor(byte expected, int timeoutMs)
        {
            // Wall-clock deadline: each read may wait ReplyTimeoutMs, so the loop can overrun
            // timeoutMs by up to one read, and bytes other than expected or CAN are dropped.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < end)
            {
                int reply = ReadReply(ReplyTimeoutMs);
                if (reply == expected)
                {
                    return true;
                }
                if (reply == CAN)
                {
                    return false;
                }
            }
            return false;
        }

        private int ReadReply(int timeoutMs)
        {
            try
            {
                // Setting the timeout on every call lets each caller pick its own; exceptions
                // other than a timeout, such as from a closed port, reach Upload's catch.
                port.ReadTimeout = timeoutMs;
                return port.ReadByte();
            }
            catch (TimeoutException)
            {
                return -1;
            }
        }

        private void Log(string msg)
        {
            AddLogEvent?.Invoke(msg);
        }
    }
}
