/*
 * Writes and reads text files in three folders (system logs, data records and configuration), each
 * resolved through Safe.GetMapPath and combined with a file name that gets a default extension
 * when it has none. The public log, data and config methods build the full path and pass it to
 * WriteFile or WriteFileEx. Those create the folder if needed, append to an existing file or
 * create a new one, put a CSV header line at the top of a newly created data file, and then write
 * the message. WriteFile's headers come from GetHeaderArray, which lets the lines of Header.ini in
 * the config folder replace or clear the built-in ones, while WriteFileEx uses its own fixed list.
 * Write failures are reported only as a false return.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

namespace Base.Helper
{
    public class FileHelper
    {
        /// <summary>
        /// Serializes every write made through this instance, so two concurrent appends to one file
        /// do not interleave; separate FileHelper instances each hold their own lock and do not
        /// exclude each other.
        /// </summary>
        object LockObj = new object();
        /// <summary>
        /// Folder names passed to Safe.GetMapPath to get the base folder for log files, data files
        /// and config files respectively.
        /// </summary>
        private string SysLogDir = @"/SysLog/";    //系统日志
        private string SysDir = @"/Data/";    //文件日志
        private string ConfigDir = @"/Config/";    //配置文件

        /// <summary>
        /// Default header for AddHeaderType 1 in WriteFile, written as the first line of a newly
        /// created data file; GetHeaderArray may replace it with the first line of Header.ini.
        /// </summary>
        private readonly string NavHeaderText = "横滚角(°),俯仰角(°),方位角(°),陀螺X(°/s),陀螺Y(°/s),陀螺Z(°/s),加速度X(m/s²),加速度Y(m/s²),加速度Z(m/s²),经度(°),纬度(°),高度(m),东向速度(m/s),北向速度(m/s),天向速度(m/s),位置状态,速度状态,姿态状态,航向角状态,周内秒(s),GNSS周,轮询类型,内部温度(°),卫星数,轮速,RTK状态";

        /// <summary>
        /// Default header for AddHeaderType 2, which the second line of Header.ini can replace or
        /// clear.
        /// </summary>
        private readonly string GpsHeaderText = "计数器,接收time,发送time,SINS_俯仰,SINS_横滚,SINS_航向,SINS_东,SINS_北,SINS_天,SINS_纬度,SINS_经度,SINS_高,gps_俯仰,gps_横滚,gps_航向,gps_东,gps_北,gps_天,gps_经度,gps_纬度,gps_高,gps_卫星数,gps_RTK";

        /// <summary>
        /// Default header for AddHeaderType 3, which the third line of Header.ini can replace or
        /// clear.
        /// </summary>
        private readonly string ImuGpsHeaderText = "计数器,周内秒,加速度X,加速度Y,加速度Z,陀螺X,陀螺Y,陀螺Z,温度,pps标志,gps标志,pps延时,卫星数,rtk状态,经度,纬度,高度,天向速度,heading,pitch,经度标准差,纬度标准差,高度标准差,水平精度因子,真北航迹方向,左前轮速,左后轮速,右前轮速,右后轮速";

        public FileHelper()
        {

        }
        #region 日志存储
        /// <summary>
        /// Appends msg plus a line break to a file in the system log folder and returns false if
        /// the write threw.
        /// </summary>
        public bool log(string msg, string filename = "Log")
        {
            // An empty name becomes Log followed by the current date as yyyyMMdd and .log, giving
            // one log file per day.
            if (String.IsNullOrEmpty(filename))
            {
                filename = "Log" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            }
            // IndexOf returns -1 when there is no dot and 0 when the name starts with one, so both
            // cases get .log appended: "Error" becomes "Error.log" and ".x" becomes ".x.log",
            // while "a.txt" stays as it is.
            if (filename.IndexOf(".") <= 0)
            {
                filename = filename + ".log";
            }
            string fullPath = System.IO.Path.Combine(Safe.GetMapPath(this.SysLogDir), filename);
            return WriteFile(msg, fullPath, true);
        }

        /// <summary>
        /// Reads a whole log file using the same extension rule as log; a missing file yields an
        /// empty string.
        /// </summary>
        public String ReadLog(string filename)
        {
            if (filename.IndexOf(".") <= 0)
            {
                filename = filename + ".log";
            }
            string fullpath = System.IO.Path.Combine(Safe.GetMapPath(this.SysLogDir), filename);
            return ReadFile(fullpath);
        }
        #endregion
        #region TXT文本存储
        /// <summary> 
        /// 把数据追加到指定的TXT文件[该文件必须是TXT文件] 
        /// </summary> 
        /// <param name="filename"></param> 
        /// <param name="txt">要追加的文本</param> 
        public bool WriteTxt(string msg, string filename = "Data", int AddHeaderType = 0)
        {
            // An empty name gives one data file per day: Data, the current date as yyyyMMdd, then
            // .txt.
            if (String.IsNullOrEmpty(filename))
            {
                filename = "Data" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            }
            if (filename.IndexOf(".") <= 0)
            {
                filename = filename + ".txt";
            }
            string fullPath = System.IO.Path.Combine(Safe.GetMapPath(this.SysDir), filename);
            // AddHeaderType picks the header that WriteFile puts on a file it creates: 1 to 3
            // select the three headers from GetHeaderArray, and 0 or any other value writes none.
            return WriteFile(msg, fullPath, true, AddHeaderType);
        }
        /// <summary>
        /// Follows the same naming rules as WriteTxt but writes through WriteFileEx, whose header
        /// types 1 to 6 select from its own fixed header list and never consult Header.ini.
        /// </summary>
        public bool WriteTxtEx(string msg, string filename = "Data", int AddHeaderType = 0)
        {
            if (String.IsNullOrEmpty(filename))
            {
                filename = "Data" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            }
            if (filename.IndexOf(".") <= 0)
            {
                filename = filename + ".txt";
            }
            string fullPath = System.IO.Path.Combine(Safe.GetMapPath(this.SysDir), filename);
            return WriteFileEx(msg, fullPath, true, AddHeaderType);
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public String ReadTxt(string filename)
        {
            // Unlike the other readers, this uses the name exactly as given with no extension
            // added, so callers must pass Data.txt rather than Data.
            string fullpath = System.IO.Path.Combine(Safe.GetMapPath(this.SysDir), filename);
            return ReadFile(fullpath);
        }
        #endregion

        #region 写储存文件
        /// <summary>
        /// 写储存文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool WriteConfig(string msg, string filename = "Config.ini")
        {
            if (String.IsNullOrEmpty(filename))
            {
                filename = "Config.ini ";
            }

            if (filename.IndexOf(".") <= 0)
            {
                filename = filename + ".ini";
            }
            string fullpath = System.IO.Path.Combine(Safe.GetMapPath(this.ConfigDir), filename);
            // Deleting first makes WriteFile find no existing file, so it creates the file instead
            // of appending and the config is replaced as a whole; AddHeaderType stays 0, so no
            // header is written.
            if (File.Exists(fullpath))
            {
                File.Delete(fullpath);
            }
            // Strips trailing line feeds and then trailing carriage returns, and WriteFile is told
            // not to add a line break. For "a=1\r\n" this gives "a=1", but "a=1\r\n\r\n" only
            // loses its last \n and then the \r before it, leaving "a=1\r\n".
            msg = msg.TrimEnd('\n').TrimEnd('\r');
            return WriteFile(msg, fullpath, false);
        }
        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public String ReadConfig(string filename = "Config.ini")
        {
            // Uses the same dot rule as the writers but adds .ini; GetHeaderArray relies on this
            // to read Header.ini from the config folder.
            if (filename.IndexOf(".") <= 0)
            {
                filename = filename + ".ini";
            }
            string fullpath = System.IO.Path.Combine(Safe.GetMapPath(this.ConfigDir), filename);
            return ReadFile(fullpath);
        }
        #endregion

        #region 文件操作相关
        /// <summary>
        /// 写文件
        /// </summary> 
        /// <param name="txt"></param> 
        /// <param name="FullName"></param> 
        /// <param name="IsNewLine"></param> 
        private bool WriteFile(string msg, string fullPath, bool IsNewLine = true, int AddHeaderType = 0)
        {
            // Any exception from creating the folder, opening or writing the file is caught and
            // turned into a false return; true means the message was written and flushed.
            try
            {
                // An empty path falls back to Data.txt in the data folder.
                if (String.IsNullOrEmpty(fullPath))
                {
                    fullPath = System.IO.Path.Combine(Safe.GetMapPath(this.SysDir), "Data.txt");
                }
                string directoryPath = Path.GetDirectoryName(fullPath);

                // Folder creation, the existence check and the write all happen under the lock, so
                // two writers on this instance cannot both see a missing file and both write a
                // header.
                lock (this.LockObj)
                {
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }
                    // An existing file is appended to, while a missing one is created, and a
                    // header is written only in that second case, so it appears once at the top of
                    // the file.
                    Boolean isAppend = File.Exists(fullPath);
                    // Encoding.Default ties the bytes to the platform's default encoding; ReadFile
                    // decodes with the same setting.
                    using (StreamWriter sw = new StreamWriter(fullPath, isAppend, Encoding.Default))
                    {
                        if (isAppend == false && AddHeaderType > 0)
                        {
                            // GetHeaderArray reads Header.ini again each time a new file is
                            // created, so edits to it apply to the next new file.
                            string[] HeaderText = GetHeaderArray();
                            switch (AddHeaderType)
                            {
                                case 1://导航定位
                                    // A header cleared to empty by Header.ini writes nothing, so
                                    // the file starts directly with the first message.
                                    if (!String.IsNullOrEmpty(HeaderText[0]))
                                    {
                                        sw.WriteLine(HeaderText[0]);
                                    }
                                    break;
                                case 2://GPS相关
                                    if (!String.IsNullOrEmpty(HeaderText[1]))
                                    {
                                        sw.WriteLine(HeaderText[1]);
                                    }
                                    break;
                                case 3://IMU_GPS相关
                                    if (!String.IsNullOrEmpty(HeaderText[2]))
                                    {
                                        sw.WriteLine(HeaderText[2]);
                                    }
                                    break;
                            }
                        }
                        // When IsNewLine is true, msg is written followed by a line break, giving
                        // one record per line; when false, msg is written as is, as WriteConfig
                        // needs.
                        if (IsNewLine)
                        {
                            sw.WriteLine(msg);
                        }
                        else
                        {
                            sw.Write(msg);
                        }
                        sw.Flush();
                        sw.Close();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Performs the same path, lock, append and write steps as WriteFile, but picks the header
        /// for a new file from six fixed lines: AddHeaderType n writes entry n-1 for n from 1 to 6,
        /// any other value writes none, and Header.ini is not read.
        /// </summary>
        private bool WriteFileEx(string msg, string fullPath, bool IsNewLine = true, int AddHeaderType = 0)
        {
            try
            {
                if (String.IsNullOrEmpty(fullPath))
                {
                    fullPath = System.IO.Path.Combine(Safe.GetMapPath(this.SysDir), "Data.txt");
                }
                string directoryPath = Path.GetDirectoryName(fullPath);

                lock (this.LockObj)
                {
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }
                    Boolean isAppend = File.Exists(fullPath);
                    using (StreamWriter sw = new StreamWriter(fullPath, isAppend, Encoding.Default))
                    {
                        if (isAppend == false && AddHeaderType > 0)
                        {
                            // Order matters here, because each line's index is the AddHeaderType
                            // value minus one.
                            string[] HeaderText = new string[] {
                                //navsol
                                "solStaus,posType,lat,lon,alt,undulation,DatumID,latStd,lonStd,altStd,stationID[0],stationID[1],stationID[2],stationID[3],diffAge,solAge,numStat,numSolnStat,numSolnL1Stat,numSolnMultiStat,reserved,extSolStatus,GAGBsigMask,GPGLsigMask,crc",
                                //imu
                                "week,sec,imuStatus,accZ,accY,accX,gyroZ,gyroY,gyroX,crc",
                                //vel
                                "week,sec,pitchRate,rollRate,yawRate,accLat,accLon,accAlt,crc",
                                //gga
                                "week,sec,lat,lon,alt,vn,ve,vu,roll,pitch,yaw,status,crc",
                                //ins
                                "insStatus,posType,lat,lon,alt,undulation,vn,ve,vu,roll,pitch,yaw,latStd,lonStd,altStd,vnStd,veStd,vuStd,rollStd,pitchStd,yawStd,extSolStatus,timeUpdate,crc",
                                //NMATVCTM
                                "Roll,Pitch,Yaw,Acc_x,Acc_y,Acc_z,Gyro_x,Gyro_y,Gyro_z,Time,Temperature"
                            };
                            switch (AddHeaderType)
                            {
                                case 1:
                                    if (!String.IsNullOrEmpty(HeaderText[0]))
                                    {
                                        sw.WriteLine(HeaderText[0]);
                                    }
                                    break;
                                case 2:
                                    if (!String.IsNullOrEmpty(HeaderText[1]))
                                    {
                                        sw.WriteLine(HeaderText[1]);
                                    }
                                    break;
                                case 3:
                                    if (!String.IsNullOrEmpty(HeaderText[2]))
                                    {
                                        sw.WriteLine(HeaderText[2]);
                                    }
                                    break;
                                case 4:
                                    if (!String.IsNullOrEmpty(HeaderText[3]))
                                    {
                                        sw.WriteLine(HeaderText[3]);
                                    }
                                    break;
                                case 5:
                                    if (!String.IsNullOrEmpty(HeaderText[4]))
                                    {
                                        sw.WriteLine(HeaderText[4]);
                                    }
                                    break;
                                case 6:
                                    if (!String.IsNullOrEmpty(HeaderText[5]))
                                    {
                                        sw.WriteLine(HeaderText[5]);
                                    }
                                    break;
                            }
                        }
                        if (IsNewLine)
                        {
                            sw.WriteLine(msg);
                        }
                        else
                        {
                            sw.Write(msg);
                        }
                        sw.Flush();
                        sw.Close();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {

            }
            return false;
        }
        /// <summary>
        /// 读取文件内容
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public String ReadFile(string fullpath)
        {
            // A missing file returns an empty string rather than throwing, the same result an
            // empty file gives; the read does not take LockObj.
            String str = string.Empty;
            if (!File.Exists(fullpath))
            {
                return str;
            }
            using (StreamReader sr = new StreamReader(fullpath, Encoding.Default))
            {
                str = sr.ReadToEnd();
                sr.Close();
            }
            return str;
        }
        #endregion
        #region 获取表头
        /// <summary>
        ///获取表头
        /// </summary>
        /// <returns></returns>
        private String[] GetHeaderArray()
        {
            // Starts from the three built-in headers, so a missing or short Header.ini, or any
            // exception while reading it, leaves the defaults in place.
            String[] HeaderText = { this.NavHeaderText, this.GpsHeaderText, this.ImuGpsHeaderText };
            try
            {
                string item = string.Empty;
                // The first line of Header.ini governs the type 1 header, the second type 2 and
                // the third type 3; any further lines are ignored.
                string HeaderTextFull = ReadConfig("Header.ini");
                if (!String.IsNullOrEmpty(HeaderTextFull))
                {
                    // Windows的传统做法是：回车和换行这两个概念是分离的2件事，\r\n, "\r"指的回车(OX0D), "\n"指的换行(0X0A)
                    String[] HeaderTextArr = HeaderTextFull.Replace("\r\n", "\n").Split('\n');
                    if (HeaderTextArr.Length > 0)
                    {
                        item = HeaderTextArr[0];
                        // An empty line or 默认 or [默认] keeps the default header, null or [null] in
                        // any letter case clears it so no header is written, and anything else
                        // replaces it verbatim. For example, a Header.ini of "\nNULL\nA,B,C" keeps
                        // header 1, drops header 2 and sets header 3 to A,B,C.
                        if (!string.IsNullOrEmpty(item) && item != "默认" && item != "[默认]")
                        {
                            if (item.ToLower() == "null" || item.ToLower() == "[null]")
                            {
                                HeaderText[0] = String.Empty;
                            }
                            else
                            {
                                HeaderText[0] = item;
                            }
                        }
                    }
                    if (HeaderTextArr.Length > 1)
                    {
                        item = HeaderTextArr[1];
                        if (!string.IsNullOrEmpty(item) && item != "默认" && item != "[默认]")
                        {
                            if (item.ToLower() == "null" || item.ToLower() == "[null]")
                            {
                                HeaderText[1] = String.Empty;
                            }
                            else
                            {
                                HeaderText[1] = item;
                            }
                        }
                    }
                    if (HeaderTextArr.Length > 2)
                    {
                        item = HeaderTextArr[2];
                        if (!string.IsNullOrEmpty(item) && item != "默认" && item != "[默认]")
                        {
                            if (item.ToLower() == "null"|| item.ToLower() == "[null]")
                            {
                                HeaderText[2] = String.Empty;
                            }
                            else
                            {
                                HeaderText[2] = item;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return HeaderText;
        }
        #endregion
    }
}
