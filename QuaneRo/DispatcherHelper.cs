using System;
using System.Windows.Threading;

namespace QuaneRo
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Waits ms milliseconds while the dispatcher keeps processing input and rendering, so a
        /// loop running inside a click handler leaves the window responsive.
        /// </summary>
        public static void Delay(int ms)
        {
            var frame = new DispatcherFrame();
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Math.Max(0, ms)) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                frame.Continue = false;
            };
            timer.Start();
            Dispatcher.PushFrame(frame);
        }
    }
}
