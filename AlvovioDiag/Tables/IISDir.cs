/*
 * Maps one IISDirTbl row to a directory object, binding each property to a column through
 * FieldPropertyAttribute. ParentId holds another row's RowId, so the rows form a tree. Each lookup
 * builds a SqlWhere on one column and passes it to the inherited Lookup. LookupProperty reads
 * IISPropertyTbl rows whose ParentIdFK equals this RowId, and can walk up the tree.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class IISDir : TableRow<IISDir, IISDirTbl>
    {
        [FieldPropertyAttribute(typeof(IISDirTbl), IISDirTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldPropertyAttribute(typeof(IISDirTbl), IISDirTbl.Fields.ParentIdFK)]
        public long ParentId { get; set; }

        [FieldPropertyAttribute(typeof(IISDirTbl), IISDirTbl.Fields.Name)]
        public string Name { get; set; }

        [FieldPropertyAttribute(typeof(IISDirTbl), IISDirTbl.Fields.Path)]
        public string Path { get; set; }

        public IISDir()
        {
            // ParentId 0 is the value LookupProperty treats as a root, where the upward search
            // stops.
            ParentId = 0;
            Name = string.Empty;
            Path = string.Empty;
        }

        public static IISDir LookupByRowId(Db db, long rowID)
        {

                SqlWhere where = new SqlWhere();
                where.And(IISDirTbl.RowId, SqlWhere.Operator.EQ, rowID);
                return IISDir.Lookup(db, where);
        }

        public static IISDir LookupByPath(Db db, string path)
        {
            SqlWhere where = new SqlWhere();
            where.And(IISDirTbl.Path, SqlWhere.Operator.EQ, path);
            return IISDir.Lookup(db, where, null);
        }

        public IISProperty LookupProperty(Db db, string PropertyName, bool bSearchParents)
        {
            IISProperty prop = null;
            try
            {
                // Both conditions are ANDed, so only a property owned by this exact directory and
                // carrying this exact name matches.
                SqlWhere where = new SqlWhere();
                where.And(IISPropertyTbl.ParentIdFK, SqlWhere.Operator.EQ, RowId);
                where.And(IISPropertyTbl.Name, SqlWhere.Operator.EQ, PropertyName);

                prop = IISProperty.Lookup(db, where);
            }
            catch (NullReferenceException)
            {
                // Not found here (Lookup throws NullReferenceException): with bSearchParents the same
                // lookup is repeated on the parent directory found through ParentId, one level up per
                // call; without it, or at a root directory (ParentId 0), null is returned.
                if (bSearchParents && ParentId != 0)
                {
                    IISDir parent = IISDir.LookupByRowId(db, ParentId);
                    // The parent gets the same flag, so the search keeps climbing until it finds
                    // the property or reaches a root; for example, a miss here and on the parent
                    // but a hit on the grandparent returns the grandparent's property.
                    prop = parent.LookupProperty(db, PropertyName, bSearchParents);
                }
            }
            return prop;
        }

    }
}
