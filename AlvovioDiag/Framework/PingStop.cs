/*
 * Sends an end-of-session telemetry ping as soon as it is constructed, with module Stop and the
 * status name also set as the error. The Enum overloads pass the enum's name as the operation, and
 * the shorter overloads pass an empty message.
 */
using System;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// A class for telemetry, used when ending a session
    /// </summary>
    public class PingStop : Ping
    {
        /// <summary>
        /// Several aliases share each value, so code using any of them sends the same status.
        /// </summary>
        public enum StatusType
        {
            Ok,
            Canceled,
            Error,
            Succeeded = Ok,
            ScanComplete = Ok,
            success = Ok,
            UserCanceled = Canceled,
            user_cancel = Canceled
        }

        public PingStop(Enum operation, string uniqueId, StatusType status, double totalSeconds)
            : this(operation.ToString(), uniqueId, status, totalSeconds, string.Empty)
        {
        }

        public PingStop(Enum operation, string uniqueId, StatusType status, double totalSeconds, string mesg)
            : this(operation.ToString(), uniqueId, status, totalSeconds, mesg)
        {
        }


        public PingStop(string operation, string uniqueId, StatusType status, double totalSeconds)
            : this(operation, uniqueId, status, totalSeconds, string.Empty)
        {
        }

        public PingStop(string operation, string uniqueId, StatusType status, double totalSeconds, string mesg)
        {

            Module = "Stop";
            Error = status.ToString();

            ParameterList.Add(new Parameter("Operation", operation));
            ParameterList.Add(new Parameter("Id", uniqueId));
            ParameterList.Add(new Parameter("Status", status.ToString()));
            // Seconds are sent with one decimal in the current culture's format, so 12.34 becomes
            // 12.3.
            ParameterList.Add(new Parameter("Secs", string.Format("{0:0.0}", totalSeconds)));

            // The Message parameter is sent only when a non-empty message was given.
            if (!string.IsNullOrEmpty(mesg))
            {
                ParameterList.Add(new Parameter("Message", mesg));
            }

            SendSilentPing();
        }


    }
}
