/*
 * Base for views stored in the database. Subclasses supply the display name, a serializable object
 * and its assembly, and Write stores them. Write finds the view profile by ProfileName and creates
 * and writes one when the lookup throws NullReferenceException. It then writes the view and links
 * Path to the new view row and the profile row.
 */
using System;
using Alvovio.Diag;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public abstract class SdvView
    {
        public abstract string DisplayedBy { get; }
        public abstract object XmlObject { get; }
        public abstract string XmlAssembly { get; }

        public string Path { get; set; }
        internal string ProfileName { get; set; }
        public ObjectName Source { get; set; }

        public SdvView()
        {
            ProfileName = "DalreLin";
            Source = new ObjectName();
        }

        public void Write(Db db)
        {
            SqlWhere where = new SqlWhere();
            where.And<string>(SdViewProfileTbl.Name, default(SqlWhere.Operator), ProfileName);

            SdViewProfile profile = null;
            try
            {
                profile = SdViewProfile.Lookup(db, where);
            }
            catch (NullReferenceException)
            {
                profile = new SdViewProfile();
                profile.Name = ProfileName;
                profile.Write(db);
            }

            // The view row must be written first because the path entry refers to its row id.
            long viewRowId = SdView.Write(db, XmlAssembly, XmlObject, DisplayedBy, Source);
            new SdViewPath(Path, viewRowId, profile.RowId).Write(db);
        }
    }
}
