/*
 * Describes a log view for SdvData.LogView that records only which log type to show, along with
 * its source and path. XmlObject wraps LogType in the serializable Data struct for SdvView.Write.
 */
using System;
using Alvovio.Diag.Tables;
using System.IO;

namespace Alvovio.Diag.Framework.Views
{
    public class ScLogView : SdvView
    {
        public string LogType { get; set; }

        public override string DisplayedBy { get { return "SdvData.LogView"; } }

        public override object XmlObject { get { return new Data(LogType); } }
        public override string XmlAssembly { get { return "ScriptEngine.dll"; } }

        public ScLogView(string log_type, ObjectName source, string path)
        {
            LogType = log_type;
            Source = source;
            Path = path;
        }

        [Serializable]
        public struct Data
        {
            public string LogType;

            public Data(string type)
            {
                LogType = type;
            }
        }
    }
}
