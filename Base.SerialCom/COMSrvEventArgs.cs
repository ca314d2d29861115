/*
 * Carries one serial-port status change to SendSerialEvent subscribers: a display message, the new
 * SeralState and the port name.
 */
using System;

namespace Base.SerialCom
{
    public class COMSrvEventArgs : EventArgs
    {
        public string PortName { get; set; }

        public string Msg { get; set; }

        public SeralState State { get; set; }

        public COMSrvEventArgs(string message, SeralState st, string name)
        {
            this.Msg = message;
            this.State = st;
            this.PortName = name;
        }
    }
}
