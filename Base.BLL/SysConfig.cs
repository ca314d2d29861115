/*
 * Keeps display, curve and map-drawing settings in one shared object, loaded when it is built and
 * written back on request as one setting per line under the "SysConfig" key through FileHelper.
 * LoadConfig and SaveConfig depend on the same fixed line order, so a new setting must go at the
 * same position in both.
 */
using System;
using System.Text;
using Base.Helper;

namespace Base.BLL
{
    public class SysConfig
    {
        #region "单例与构造"
        /// <summary>
        /// Created on the first GetInstence call and handed back on every later call.
        /// </summary>
        static SysConfig sysconfig;
        public static SysConfig GetInstence()
        {
            if (sysconfig == null)
            {
                sysconfig = new SysConfig();
            }
            return sysconfig;
        }
        public bool IsLoaded;
        public bool IsDebugMode;
        /// <summary>
        /// Field initializers run before this body, so the defaults are in place and only the
        /// values that load successfully replace them. IsLoaded is still false here, so LoadConfig
        /// always runs.
        /// </summary>
        public SysConfig()
        {
            if (!IsLoaded)
            {
                LoadConfig();
                IsLoaded = true;
            }
        }
        #endregion
        #region "配置项"
        public int WinRefreshInterval = 200;
        public int CurveMaxPoint = 1000;
        public int MapRefreshInterval = 200;
        public int MapReplayInterval = 200;
        public int MapReplayPointNum = 200;
        public int MapPointSize = 3;
        public string MapPointColor = "#FF0000";
        public int MapLineThickness = 1;
        public string MapLineColor = "Red";
        public string MapLineDashStyle = "Solid";
        public int MapLineThickness2 = 1;
        public string MapLineColor2 = "Blue";
        public string MapLineDashStyle2 = "Solid";
        public int MapLineThickness3 = 1;
        public string MapLineColor3 = "DarkGreen";
        public string MapLineDashStyle3 = "Solid";
        public bool IsFixNum;
        public int AltiType;
        public int MapReplayType;
        #endregion
        #region "配置保存与读取"

        /// <summary>
        /// Returns false and keeps the defaults when nothing is stored (after writing those
        /// defaults out), when there are fewer than 18 lines, or when any step throws. Fields
        /// assigned before a throw keep their new values.
        /// </summary>
        public bool LoadConfig()
        {
            try
            {
                var fileHelper = new FileHelper();
                var tmpstr = fileHelper.ReadConfig("SysConfig");
                if (string.IsNullOrEmpty(tmpstr))
                {
                    SaveConfig();
                    return false;
                }

                // Dropping carriage returns lets Windows-style line endings split cleanly on '\n'.
                // For example, "0\r\n200\r\n" becomes "0", "200" and a trailing empty string.
                var arrStr = tmpstr.Replace("\r", "").Split('\n');
                if (arrStr.Length < 18) return false;
                // Each index must match the position SaveConfig writes. Color and dash-style lines
                // are stored as raw text.
                AltiType = Safe.ToInt(arrStr[0]);
                WinRefreshInterval = Safe.ToInt(arrStr[1]);
                CurveMaxPoint = Safe.ToInt(arrStr[2]);
                MapRefreshInterval = Safe.ToInt(arrStr[3]);
                MapReplayInterval = Safe.ToInt(arrStr[4]);
                MapReplayType = Safe.ToInt(arrStr[5]);
                MapReplayPointNum = Safe.ToInt(arrStr[6]);
                MapPointColor = arrStr[7];
                MapPointSize = Safe.ToInt(arrStr[8]);
                MapLineColor = arrStr[9];
                MapLineThickness = Safe.ToInt(arrStr[10]);
                MapLineDashStyle = arrStr[11];
                MapLineColor2 = arrStr[12];
                MapLineThickness2 = Safe.ToInt(arrStr[13]);
                MapLineDashStyle2 = arrStr[14];
                MapLineColor3 = arrStr[15];
                MapLineThickness3 = Safe.ToInt(arrStr[16]);
                MapLineDashStyle3 = arrStr[17];
                // Only the exact lowercase text "true" sets the flag. "True" or "1" reads as
                // false.
                IsFixNum = arrStr[18] == "true";
                // Debug mode depends on the final element after splitting, not on a fixed index.
                if (arrStr[arrStr.Length - 1] == "DEBUG")
                {
                    IsDebugMode = true;
                }
                else
                {
                    IsDebugMode = false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes 20 lines in the order LoadConfig reads them and returns whatever
        /// FileHelper.WriteConfig reports.
        /// </summary>
        public bool SaveConfig()
        {
            var strBuilder = new StringBuilder();
            strBuilder.AppendLine(AltiType.ToString());
            strBuilder.AppendLine(WinRefreshInterval.ToString());
            strBuilder.AppendLine(CurveMaxPoint.ToString());
            strBuilder.AppendLine(MapRefreshInterval.ToString());
            strBuilder.AppendLine(MapReplayInterval.ToString());
            strBuilder.AppendLine(MapReplayType.ToString());
            strBuilder.AppendLine(MapReplayPointNum.ToString());
            strBuilder.AppendLine(MapPointColor);
            strBuilder.AppendLine(MapPointSize.ToString());
            strBuilder.AppendLine(MapLineColor);
            strBuilder.AppendLine(MapLineThickness.ToString());
            strBuilder.AppendLine(MapLineDashStyle);
            strBuilder.AppendLine(MapLineColor2);
            strBuilder.AppendLine(MapLineThickness2.ToString());
            strBuilder.AppendLine(MapLineDashStyle2);
            strBuilder.AppendLine(MapLineColor3);
            strBuilder.AppendLine(MapLineThickness3.ToString());
            strBuilder.AppendLine(MapLineDashStyle3);
            strBuilder.AppendLine((IsFixNum)?"true":"false");
            // The debug flag goes last because LoadConfig checks the final line for "DEBUG".
            strBuilder.AppendLine((IsDebugMode)?"DEBUG":"false");
            return new FileHelper().WriteConfig(strBuilder.ToString(), "SysConfig");
        }
        #endregion
    }
}
