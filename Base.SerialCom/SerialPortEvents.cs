/*
 * Defines the event payload shared by three delegate types of identical signature. A payload can
 * carry a raw byte buffer, a text message, decoded GroupNavData, or a text mix, with MsgType set
 * by whichever constructor or setter filled it.
 */
using Base.BLL;
using System;

namespace Base.SerialCom
{
    public enum EvtMsgTypes
    {
        None,
        NavData,
        DevParm,
        MsgStr,
        Mix,
        /// <summary>
        /// Other is fixed at 9, so the values 5 to 8 have no name.
        /// </summary>
        Other = 9
    }
    public delegate void SerialPortNavData(SerialPortEvents e);

    public delegate void SerialPortByte(SerialPortEvents e);

    public delegate void TurntableDataReceived(SerialPortEvents e);

    public class SerialPortEvents : EventArgs
    {
        public EvtMsgTypes MsgType;
        public ushort MsgID;
        public ushort BoardID;

        public ushort ImuID;

        public byte[] BufferData { get; set; }

        public string Msg { get; set; }

        public GroupNavData NavData { get; set; }

        public SerialPortEvents()
        {
        }

        public SerialPortEvents(string message)
        {
            this.Msg = message;
        }

        /// <summary>
        /// MsgType stays None when mytype is None, since a new instance already starts there.
        /// </summary>
        public SerialPortEvents(byte[] data, EvtMsgTypes mytype = EvtMsgTypes.None)
        {
            this.BufferData = data;
            if (mytype != EvtMsgTypes.None)
            {
                this.MsgType = mytype;
            }
        }

        /// <summary>
        /// Sets MsgID but leaves MsgType at None.
        /// </summary>
        public SerialPortEvents(byte[] data, UInt16 id)
        {
            this.BufferData = data;
            this.MsgID = id;
        }


        public SerialPortEvents(GroupNavData navdata)
        {
            this.MsgType = EvtMsgTypes.NavData;
            this.NavData = navdata;
        }

        public SerialPortEvents(string message, byte[] data)
        {
            this.MsgType = EvtMsgTypes.Mix;
            this.Msg = message;
            this.BufferData = data;
        }

        public SerialPortEvents(string message, GroupNavData navdata)
        {
            this.MsgType = EvtMsgTypes.Mix;
            this.Msg = message;
            this.NavData = navdata;
        }

        /// <summary>
        /// Passing None keeps the MsgType the instance already had, so reusing an event that
        /// carried NavData leaves it marked NavData, and its NavData is not cleared either.
        /// </summary>
        public void SetSerialPortEvents(byte[] data, EvtMsgTypes mytype = EvtMsgTypes.None)
        {
            this.BufferData = data;
            if (mytype != EvtMsgTypes.None)
            {
                this.MsgType = mytype;
            }
        }

        /// <summary>
        /// Replaces NavData but keeps BufferData and Msg from any earlier use of this instance.
        /// </summary>
        public void SetSerialPortEvents(GroupNavData navdata)
        {
            this.MsgType = EvtMsgTypes.NavData;
            this.NavData = navdata;
        }
    }
}
