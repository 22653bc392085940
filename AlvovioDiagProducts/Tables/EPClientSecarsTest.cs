using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The answer of one management server address and port to "hello,secars".
    /// </summary>
    public class EPClientSecarsTest : TableRow<EPClientSecarsTest, EPClientSecarsTestTbl>
    {
        [FieldProperty(typeof(EPClientSecarsTestTbl), EPClientSecarsTestTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(EPClientSecarsTestTbl), EPClientSecarsTestTbl.Fields.Address_LTH)]
        public string Address { get; set; }

        [FieldProperty(typeof(EPClientSecarsTestTbl), EPClientSecarsTestTbl.Fields.Port_LTH)]
        public int Port { get; set; }

        [FieldProperty(typeof(EPClientSecarsTestTbl), EPClientSecarsTestTbl.Fields.Response_LTH)]
        public string Response { get; set; }

        [FieldProperty(typeof(EPClientSecarsTestTbl), EPClientSecarsTestTbl.Fields.ResultI, EPClientSecarsTestTbl.Fields.Result_LTHD)]
        public EPClientSecarsTestTbl.ResultType Result { get; set; }

        public EPClientSecarsTest()
        {
        }

        public EPClientSecarsTest(string address, int port, string response, EPClientSecarsTestTbl.ResultType result)
        {
            Address = address;
            Port = port;
            Response = response;
            Result = result;
        }
    }
}
