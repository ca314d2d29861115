// Stand-in for the USB-CAN adapter's P/Invoke layer (zlgcan.dll). No adapter is attached here:
// a USBCANFD-200U (device type 41) opens as a simulated device whose started channels loop every
// transmitted frame back to themselves, in order, with a timestamp. Unknown handles are refused
// (0), and a reset or closed channel delivers nothing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZLGCAN
{
    public static class Method
    {
        private const uint USBCANFD_200U = 41;

        private class Channel
        {
            public IntPtr Device;
            public bool Started;
            public readonly ConcurrentQueue<ZCAN_ReceiveFD_Data> Received = new ConcurrentQueue<ZCAN_ReceiveFD_Data>();
        }

        private static readonly object Sync = new object();
        private static readonly HashSet<IntPtr> Devices = new HashSet<IntPtr>();
        private static readonly Dictionary<IntPtr, Channel> Channels = new Dictionary<IntPtr, Channel>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static long nextHandle = 0x100;

        /// <summary>
        /// Opens for any device_index without hardware and gives each call a new handle, whereas
        /// zlgcan.dll fails when no adapter is attached.
        /// </summary>
        public static IntPtr ZCAN_OpenDevice(uint device_type, uint device_index, uint reserved)
        {
            if (device_type != USBCANFD_200U)
            {
                return IntPtr.Zero;
            }
            lock (Sync)
            {
                var handle = new IntPtr(nextHandle++);
                Devices.Add(handle);
                return handle;
            }
        }

        /// <summary>
        /// Ignores path and value and only reports whether the device handle is open, whereas
        /// zlgcan.dll applies the named setting.
        /// </summary>
        public static uint ZCAN_SetValue(IntPtr device_handle, string path, byte[] value)
        {
            lock (Sync)
            {
                return Devices.Contains(device_handle) ? 1u : 0u;
            }
        }

        public static IntPtr ZCAN_InitCAN(IntPtr device_handle, uint can_index, IntPtr pInitConfig)
        {
            lock (Sync)
            {
                if (!Devices.Contains(device_handle))
                {
                    return IntPtr.Zero;
                }
                var handle = new IntPtr(nextHandle++);
                Channels[handle] = new Channel { Device = device_handle };
                return handle;
            }
        }

        public static uint ZCAN_StartCAN(IntPtr channel_handle)
        {
            return SetStarted(channel_handle, true);
        }

        public static uint ZCAN_ResetCAN(IntPtr channel_handle)
        {
            return SetStarted(channel_handle, false);
        }

        public static uint ZCAN_CloseDevice(IntPtr device_handle)
        {
            lock (Sync)
            {
                if (!Devices.Remove(device_handle))
                {
                    return 0;
                }
                foreach (var pair in new List<KeyValuePair<IntPtr, Channel>>(Channels))
                {
                    if (pair.Value.Device == device_handle)
                    {
                        Channels.Remove(pair.Key);
                    }
                }
                return 1;
            }
        }

        /// <summary>
        /// Takes len frames from pTransmit and loops them back onto the channel; returns how many
        /// were taken.
        /// </summary>
        public static uint ZCAN_TransmitFD(IntPtr channel_handle, IntPtr pTransmit, uint len)
        {
            Channel channel = Find(channel_handle);
            if (channel == null || !channel.Started)
            {
                return 0;
            }
            int size = Marshal.SizeOf(typeof(ZCAN_TransmitFD_Data));
            for (int i = 0; i < len; i++)
            {
                var sent = Marshal.PtrToStructure<ZCAN_TransmitFD_Data>(pTransmit + i * size);
                // Every transmitted frame comes back as received on the same channel, with a
                // timestamp in microseconds since the class was first used; a real adapter does
                // not receive its own frames unless set to echo them.
                channel.Received.Enqueue(new ZCAN_ReceiveFD_Data { frame = sent.frame, timestamp = (ulong)(Clock.ElapsedTicks * 1000000 / Stopwatch.Frequency) });
            }
            return len;
        }

        /// <summary>
        /// Number of frames waiting on the channel (type 1: CAN FD).
        /// </summary>
        public static uint ZCAN_GetReceiveNum(IntPtr channel_handle, byte type)
        {
            // type is ignored, so every queued frame counts, unlike zlgcan.dll, which counts only
            // frames of the given type.
            Channel channel = Find(channel_handle);
            return channel == null || !channel.Started ? 0 : (uint)channel.Received.Count;
        }

        /// <summary>
        /// Moves up to len waiting frames into pReceive; returns how many were written.
        /// </summary>
        public static uint ZCAN_ReceiveFD(IntPtr channel_handle, IntPtr pReceive, uint len, int wait_time)
        {
            // wait_time is ignored: this returns at once with what is queued, where zlgcan.dll can
            // wait up to wait_time milliseconds for frames.
            Channel channel = Find(channel_handle);
            if (channel == null || !channel.Started)
            {
                return 0;
            }
            int size = Marshal.SizeOf(typeof(ZCAN_ReceiveFD_Data));
            uint count = 0;
            while (count < len && channel.Received.TryDequeue(out ZCAN_ReceiveFD_Data frame))
            {
                Marshal.StructureToPtr(frame, pReceive + (int)count * size, false);
                count++;
            }
            return count;
        }

        public static uint ZCAN_ReadChannelErrInfo(IntPtr channel_handle, IntPtr pErrInfo)
        {
            if (Find(channel_handle) == null)
            {
                return 0;
            }
            // Always reports error code 0 for a known channel.
            Marshal.StructureToPtr(new ZCAN_CHANNEL_ERROR_INFO { error_code = 0 }, pErrInfo, false);
            return 1;
        }

        private static uint SetStarted(IntPtr channel_handle, bool started)
        {
            Channel channel = Find(channel_handle);
            if (channel == null)
            {
                return 0;
            }
            channel.Started = started;
            if (!started)
            {
                while (channel.Received.TryDequeue(out _)) { }
            }
            return 1;
        }

        private static Channel Find(IntPtr channel_handle)
        {
            lock (Sync)
            {
                return Channels.TryGetValue(channel_handle, out Channel channel) ? channel : null;
            }
        }
    }
}
