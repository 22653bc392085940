using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One side effect (registry key or value, boot record) of a saved program.
    /// </summary>
    public class SmrSideEffect : TableRow<SmrSideEffect, SmrSideEffectTbl>
    {
        [FieldProperty(typeof(SmrSideEffectTbl), SmrSideEffectTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SmrSideEffectTbl), SmrSideEffectTbl.Fields.SmrFileIdFK)]
        public long SmrFileId { get; set; }

        [FieldProperty(typeof(SmrSideEffectTbl), SmrSideEffectTbl.Fields.Target_LTH)]
        public string Target { get; set; }

        [FieldProperty(typeof(SmrSideEffectTbl), SmrSideEffectTbl.Fields.Type_LTH)]
        public string Type { get; set; }

        public SmrSideEffect()
        {
        }

        public SmrSideEffect(long smrFileId, string target, string type)
        {
            SmrFileId = smrFileId;
            Target = target;
            Type = type;
        }
    }
}
