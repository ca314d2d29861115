// Stand-in for the USB-CAN adapter's receive thread: polls its channel on a background thread
// and raises RecvFDData with the frames read and their count.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZLGCAN;

namespace ZLGCANDemo
{
    public delegate void RecvFDDataEventHandler(ZCAN_ReceiveFD_Data[] data, uint len);

    public class recvdatathread
    {
        private const byte TypeCanFd = 1;

        private IntPtr channel_handle_;
        private volatile bool started_;
        private Thread thread_;

        public event RecvFDDataEventHandler RecvFDData;

        public void setChannelHandle(IntPtr channel_handle)
        {
            channel_handle_ = channel_handle;
        }

        public void setStart(bool start)
        {
            started_ = start;
            if (start && thread_ == null)
            {
                thread_ = new Thread(Run) { IsBackground = true };
                thread_.Start();
            }
        }

        private void Run()
        {
            int size = Marshal.SizeOf(typeof(ZCAN_ReceiveFD_Data));
            while (started_)
            {
                uint count = Method.ZCAN_GetReceiveNum(channel_handle_, TypeCanFd);
                if (count > 0)
                {
                    IntPtr buffer = Marshal.AllocHGlobal(size * (int)count);
                    try
                    {
                        uint read = Method.ZCAN_ReceiveFD(channel_handle_, buffer, count, 50);
                        var frames = new ZCAN_ReceiveFD_Data[read];
                        for (int i = 0; i < read; i++)
                        {
                            frames[i] = Marshal.PtrToStructure<ZCAN_ReceiveFD_Data>(buffer + i * size);
                        }
                        if (read > 0)
                        {
                            RecvFDData?.Invoke(frames, read);
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(buffer);
                    }
                }
                Thread.Sleep(10);
            }
            thread_ = null;
        }
    }
}
