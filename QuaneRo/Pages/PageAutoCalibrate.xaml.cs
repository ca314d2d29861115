/*
 * Page that starts and stops the demo-kit server from the entered IP and port and hands each IMU
 * frame the server delivers to the shared ComHandle for decoding. It shows a timestamped log, the
 * replies to calibration write and save, and the state of the two turntable axes. Every display
 * update is queued through the page's dispatcher, so AddLog, DecodeParameter and SetTurntableState
 * can be called from any thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Base.SerialCom;

namespace QuaneRo.Pages
{
    /// <summary>
    /// 自动标定界面: hosts the demo-kit board server, hands the board's IMU frames to ComHandle and
    /// shows the calibration replies and the turntable state.
    /// </summary>
    public partial class PageAutoCalibrate : Page, IParentWin
    {
        public MainWindow ParentWindow { get; set; }

        /// <summary>
        /// The single instance returned by GetInstence, not an object owned by this page.
        /// </summary>
        private ComHandle comHandle = ComHandle.GetInstence();

        /// <summary>
        /// Static, so log updates from every instance of the page go through one lock.
        /// </summary>
        private static object lock_obj = new object();

        public PageAutoCalibrate()
        {
            InitializeComponent();
            demoKit.AddLog += AddLog;
            demoKit.GetImuId += (boardId, imuId) => AddLog(string.Format("选择板卡{0} IMU{1}", boardId, imuId));
            // Plain assignment replaces any earlier handler; the ids are narrowed to UInt16 for
            // ComHandle.
            demoKit.RecevieData = (msg, boardid, imuid) => comHandle.DecodeDemoKitImuMsg(msg, (UInt16)boardid, (UInt16)imuid);
        }

        public void AddLog(string msg)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (lock_obj)
                {
                    // Caps the log: past 2000 entries it is emptied before the next line is added.
                    if (LV_log.Items.Count > 2000)
                    {
                        LV_log.Items.Clear();
                    }
                    LV_log.Items.Add(DateTime.Now.ToString("HH:mm:ss") + " " + msg);
                    LV_log.ScrollIntoView(LV_log.Items[LV_log.Items.Count - 1]);
                }
            }));
        }

        private void BT_start_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors from a bad address or port are shown in the log rather than thrown.
                demoKit.StartServer(TB_IP.Text.Trim(), TB_PORT.Text.Trim());
            }
            catch (Exception ex)
            {
                AddLog("服务器端开启失败!" + ex.Message);
            }
        }

        private void BT_stop_Click(object sender, RoutedEventArgs e)
        {
            demoKit.StopServer();
        }

        private void cbTurntable_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so only an explicit true enables the turntable.
            comHandle.SetEnableTurntable(cbTurntable.IsChecked == true);
        }

        /// <summary>
        /// Reply 4 (calibration written) or 5 (flash saved) from one IMU of a board: the id is at
        /// bytes 2-3 and the result at byte 4.
        /// </summary>
        public void DecodeParameter(byte[] data, UInt16 boardId, UInt16 imuId)
        {
            UInt16 msgId = BitConverter.ToUInt16(data, 2);
            // Any non-zero result byte counts as success; message ids other than 4 and 5 log
            // nothing.
            string result = data[4] > 0 ? "成功" : "失败";
            if (msgId == 4)
            {
                AddLog(string.Format("板卡{0} IMU{1} 写入标定参数{2}", boardId, imuId, result));
            }
            else if (msgId == 5)
            {
                AddLog(string.Format("板卡{0} IMU{1} 保存到Flash{2}", boardId, imuId, result));
            }
        }

        public void SetTurntableState(TurntableInformation info)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LB_Inaxle.Content = AxleText("内轴", info.InaxleState, info.InaxleEnable, info.InaxleArrive, info.InaxleOk, info.InaxleError);
                LB_Outaxle.Content = AxleText("外轴", info.OutaxleState, info.OutaxleEnable, info.OutaxleArrive, info.OutaxleOk, info.OutaxleError);
            }));
        }

        private static string AxleText(string name, UInt16 state, byte enable, byte arrive, byte ok, byte error)
        {
            // The state is shown as four hex digits, so 26 becomes 0x001A; each flag reads 是 for
            // any non-zero byte.
            return string.Format("{0}: 状态0x{1:X4} 使能:{2} 到位:{3} 正常:{4} 错误:{5}", name, state,
                enable != 0 ? "是" : "否", arrive != 0 ? "是" : "否", ok != 0 ? "是" : "否", error != 0 ? "是" : "否");
        }
    }
}
