using System;
using System.IO;
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.CustomerLogs.Add;
using PeldaRo.Core.Logic;

namespace PeldaRo.Core.Common
{
    /// <summary>
    /// Writes log lines to a daily file under Logs/ in the application's folder, and to the server.
    /// </summary>
    public static class LogUtilities
    {
        #region "Properties"

        private static readonly object fileLock = new object();

        #endregion
        #region "Methods"

        public static void LogInformation(string message)
        {
            Log("INFO", message);
        }

        public static void LogDebug(string message)
        {
            Log("DEBUG", message);
        }

        public static void LogWarning(string message)
        {
            Log("WARN", message);
        }

        /// <summary>
        /// Sends the line to the server (CustomerLogs/Add) for the signed-in customer, without
        /// awaiting the answer.
        /// </summary>
        public static void LogWithAPI(string message)
        {
            var args = new CustomerLogsLogic.CustomerLogsExecutionArgs();
            args.Request = new BaseRequest<CustomerLogsRequestBody>();
            args.Request.Body = new CustomerLogsRequestBody();
            args.Request.Body.log_message = message;
            args.Request.Body.created_date = DateTime.Now;
            _ = CustomerLogsLogic.Instance.AddLogsAsync(args);
        }

        /// <summary>
        /// Appends one line, "2024-05-01 09:05:00.123 [INFO] text", to Logs/20240501.log.
        /// </summary>
        private static void Log(string level, string message)
        {
            string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}";
            lock (fileLock)
            {
                Directory.CreateDirectory(directory);
                File.AppendAllText(Path.Combine(directory, $"{DateTime.Now:yyyyMMdd}.log"), line);
            }
        }

        #endregion
    }
}
