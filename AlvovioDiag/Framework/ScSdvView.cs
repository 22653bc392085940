/*
 * Defines two SdvView kinds: a grid built on a Sql query, serialized through SqlSelectSerialize
 * with Db.dll, and a plain view with only a display name, source and path.
 */
using Alvovio.Diag.Framework;
using System.Windows.Markup;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// In XAML, an element's content is assigned to the Sql property.
    /// </summary>
    [ContentProperty("Sql")]
    public class ScGridView: SdvView
    {
        public Sql Sql { get; set; }

        /// <summary>
        /// Default display name, which the four-argument constructor replaces.
        /// </summary>
        private string _DisplayedBy = "SdvData.Grid";
        public override string DisplayedBy { get { return _DisplayedBy; } }

        public override object XmlObject
        {
            // Builds a new serializer around the current Sql on every read.
            get { return new SqlSelectSerialize(Sql); }
        }

        public override string XmlAssembly
        {
            get { return "Db.dll"; }
        }

        public ScGridView(Sql sql, ObjectName source, string path)
        {
            Sql = sql;
            Source = source;
            Path = path;
        }

        public ScGridView(Sql sql, ObjectName source, string path, string displayedBy) : this(sql, source, path)
        {
            _DisplayedBy = displayedBy;
        }
    }

    public class ScView : SdvView
    {
        private string _DisplayedBy;
        public override string DisplayedBy { get { return _DisplayedBy; } }
        /// <summary>
        /// This view has no serialized object and no assembly to load one.
        /// </summary>
        public override string XmlAssembly { get { return string.Empty; } }
        public override object XmlObject { get { return null; } }

        public ScView(string displayedBy, ObjectName source, string path)
        {
            _DisplayedBy = displayedBy;
            Source = source;
            Path = path;
        }
    }
}
