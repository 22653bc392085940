using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A name a product gives to a collected directory, file or registry item, e.g.
    /// "Enforce.InstallPath". Id is the item's row in its own table.
    /// </summary>
    public class FsRegMap : TableRow<FsRegMap, FsRegMapTbl>
    {
        [FieldProperty(typeof(FsRegMapTbl), FsRegMapTbl.Fields.Name)]
        public string Name { get; set; }

        [FieldProperty(typeof(FsRegMapTbl), FsRegMapTbl.Fields.IdFK)]
        public long Id { get; set; }

        [FieldProperty(typeof(FsRegMapTbl), FsRegMapTbl.Fields.LinkTypeI, FsRegMapTbl.Fields.LinkTypeStr)]
        public FsRegMapTbl.LinkType LinkType { get; set; }

        [FieldProperty(typeof(FsRegMapTbl), FsRegMapTbl.Fields.ViewI)]
        public SystemView View { get; set; }

        [FieldProperty(typeof(FsRegMapTbl), FsRegMapTbl.Fields.ShortNameFK)]
        public string ShortName { get; set; }

        /// <summary>
        /// Path of the directory mapped under name, or null when name maps no directory.
        /// </summary>
        public static string GetPath(Db db, string name)
        {
            SqlWhere where = new SqlWhere();
            where.And(FsRegMapTbl.Name, SqlWhere.Operator.Equal, name);
            FsRegMap map = Lookup(db, where, null);
            if (map == null || map.LinkType != FsRegMapTbl.LinkType.Dir)
                return null;
            return Os.DirectoryInfo.LookupPath(db, map.Id);
        }
    }
}
