/*
 * Wraps six log4net loggers looked up by name, one per severity plus one for operator actions,
 * behind static write methods. Each method checks whether its logger's level is enabled before
 * logging, so what is written, and where, depends on the log4net configuration for these names.
 */
namespace Base.Helper
{
    /// <summary>
    /// 日志记录类
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// The loggers are fetched once when the type initializes; their names are what log4net
        /// configuration uses to set their levels and appenders.
        /// </summary>
        public static readonly log4net.ILog
             log_fatal = log4net.LogManager.GetLogger("logfatal"),
             log_error = log4net.LogManager.GetLogger("logerror"),
             log_warn = log4net.LogManager.GetLogger("logwarn"),
             log_info = log4net.LogManager.GetLogger("loginfo"),
             log_debug = log4net.LogManager.GetLogger("logdebug"),
             log_operator = log4net.LogManager.GetLogger("logoperator");

        public static void WriteLogFatal(string info)
        {

            if (log_fatal.IsFatalEnabled)
            {

                log_fatal.Fatal(info);

            }

        }



        public static void WriteLogError(string info)
        {

            if (log_error.IsErrorEnabled)
            {

                log_error.Error(info);

            }

        }
        public static void WriteLogWarn(string info)
        {

            if (log_warn.IsWarnEnabled)
            {

                log_warn.Warn(info);

            }

        }

        public static void WriteLogInfo(string info)
        {

            if (log_info.IsInfoEnabled)
            {

                log_info.Info(info);

            }

        }



        public static void WriteLogDebug(string info)
        {

            if (log_debug.IsDebugEnabled)
            {

                log_debug.Debug(info);   

            } 

        }

        public static void WriteLogOperator(string info)
        {
            // Operator entries are written at Info level, so they follow the Info setting of the
            // logoperator logger.
            if (log_operator.IsInfoEnabled)
            {

                log_operator.Info(info);

            }
        }
    }
}
