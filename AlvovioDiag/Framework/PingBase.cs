using System;
using System.Threading;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
    #region Pings and CED

    public class Parameter
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    public abstract class PingBase
    {
        public abstract string Product { get; }
        public abstract string Version { get; }
        public abstract string MachineId { get; }
        public abstract string SessionId { get; }

        // We assume here that language is same for ping and product though it could be product dependant
        internal string Language               {
            get
            {
                // Taken from the sending thread's culture when the ping is built.
                return (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName);
            }
        }

        public string Error { get; set; }
        public string Module { get; set; }
        public List<Parameter> ParameterList { get; set; }
        /// <summary>
        /// With true, a repeated parameter name replaces the first entry's value; with false, each
        /// entry is sent.
        /// </summary>
        public bool ReplaceFirstOccurrence { get; set; }

        public PingBase()
        {
            ParameterList = new List<Parameter>();
            ReplaceFirstOccurrence = true;
        }

        public void SendSilentPing()
        {
            // SessionId goes in the build field of the telemetry.
            EnttTelemetry entt = new EnttTelemetry(Product, Version, Error, Module, this.SessionId, this.Language);
            foreach (Parameter param in ParameterList)
            {
                // Reserved names are refused silently.
                entt.addExtendedParameter(param.Name, param.Value, ReplaceFirstOccurrence);
            }

            // Fire and forget over HTTP; the result is never checked.
            entt.postTelemetry(false);
        }
    }
    #endregion

}
