using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One progress message of the SMR engine: its status code, text, parameter (often a file or
    /// registry path) and result code.
    /// </summary>
    public class SmrMessage : TableRow<SmrMessage, SmrMessageTbl>
    {
        [FieldProperty(typeof(SmrMessageTbl), SmrMessageTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SmrMessageTbl), SmrMessageTbl.Fields.StatusCodeI, SmrMessageTbl.Fields.StatusCode_LTHD)]
        public SmrStatusCode SmrStatusCode { get; set; }

        [FieldProperty(typeof(SmrMessageTbl), SmrMessageTbl.Fields.Message_LTH)]
        public string Message { get; set; }

        [FieldProperty(typeof(SmrMessageTbl), SmrMessageTbl.Fields.Param_LTH)]
        public string Param { get; set; }

        [FieldProperty(typeof(SmrMessageTbl), SmrMessageTbl.Fields.Result_LTH)]
        public int Result { get; set; }

        public SmrMessage()
        {
        }

        public SmrMessage(SmrStatusCode status, string message, string param, int result)
        {
            SmrStatusCode = status;
            Message = message;
            Param = param;
            Result = result;
        }
    }
}
