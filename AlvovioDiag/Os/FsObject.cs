using System;
using System.Data;
using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// Abstract base class for the filesystem objects collected.
    /// </summary>
    public abstract class FsObject
    {
        /// <summary>
        /// Cached parent references. They are filled on first use from m_db, or supplied by the row
        /// constructor.
        /// </summary>
        private DirectoryInfo m_parent;
        private DirectoryInfo m_wow64parent;
        protected Framework.Db m_db;

        /// <summary>
        /// Gets true if the file system object has permissions.
        /// </summary>
        public abstract bool HasPermissions { get; protected set; }

        /// <summary>
        /// Initializes a default instance of the FsObject class.
        /// </summary>
        protected FsObject()
        {
        }

        /// <summary>
        /// Initializes a new instance of the FsObject class.
        /// </summary>
        /// <param name="data">A data point containing file attributes</param>
        /// <param name="uid">The unique location at which this file was first discovered.</param>
        protected FsObject(Framework.WinApi.FileSystem.WIN32_FIND_DATA data, long uid, long parent_uid, long wow64parent_uid)
        {
            // Built from a live directory enumeration entry, so the object always exists and has
            // no error.
            UID = uid;
            ParentUID = parent_uid;
            Wow64ParentUID = wow64parent_uid;
            Name = data.cFileName;
            ShortName = data.cAlternate;
            // FILETIME is split into high and low 32-bit halves; the low half goes to MakeLong as
            // uint so its top bit is not treated as a sign.
            TimeAccessed = DateTime.FromFileTime(SdConvertWin.MakeLong(data.ftLastAccessTime.dwHighDateTime, (uint)data.ftLastAccessTime.dwLowDateTime));
            TimeCreated = DateTime.FromFileTime(SdConvertWin.MakeLong(data.ftCreationTime.dwHighDateTime, (uint)data.ftCreationTime.dwLowDateTime));
            TimeModified = DateTime.FromFileTime(SdConvertWin.MakeLong(data.ftLastWriteTime.dwHighDateTime, (uint)data.ftLastWriteTime.dwLowDateTime));
            Exists = true;
            Error = WinError.ERROR_SUCCESS;
            Attributes = (FileAttributes)data.dwFileAttributes;
            // For reparse points, dwReserved0 holds the reparse tag.
            ReparseTag = (uint)data.dwReserved0;
        }

        /// <summary>
        /// An entry that could not be read. It does not exist, carries the error, and uses the name
        /// for both Name and ShortName. Times and attributes are zero or MinValue.
        /// </summary>
        protected FsObject(string name, WinError error, long uid, long parent_uid, long wow64parent_uid)
        {
            UID = uid;
            ParentUID = parent_uid;
            Wow64ParentUID = wow64parent_uid;
            Name = name;
            ShortName = name;
            TimeAccessed = TimeCreated = TimeModified = DateTime.MinValue;
            Exists = false;
            Error = error;
            Attributes = (FileAttributes)0;
            ReparseTag = 0;
        }
        /// <summary>
        /// A root-level object with no parents, treated as existing without error.
        /// </summary>
        protected FsObject(string name, long uid)
        {
            UID = uid;
            ParentUID = 0;
            Wow64ParentUID = 0;
            Name = name;
            ShortName = name;
            TimeAccessed = TimeCreated = TimeModified = DateTime.MinValue;
            Exists = true;
            Error = WinError.ERROR_SUCCESS;
            Attributes = (FileAttributes)0;
            ReparseTag = 0;
        }

        /// <summary>
        /// Loads from a database row whose columns start at offset in a fixed order: UID,
        /// ParentUID, Wow64ParentUID, Name, ShortName, created, accessed, modified, attributes,
        /// reparse tag, exists, error. Example: offset 2 reads UID from column 2. Null-valued
        /// columns fall back to 0, MinValue or false.
        /// </summary>
        protected FsObject(Framework.Db db, DataRow row, DirectoryInfo parent = null, int offset = 0 )
        {
            if (db == null)
            {
                throw new ArgumentNullException("db");
            }

            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // m_db is kept so Parent and Wow64Parent can be loaded later; the other constructors
            // leave it null, so their parents are never looked up.
            m_db = db;

            UID = SdConvert.ChangeType(row[offset + 0], (long)0);
            ParentUID = SdConvert.ChangeType(row[offset + 1], (long)0);
            Wow64ParentUID = SdConvert.ChangeType(row[offset + 2], (long)0);
            Name = row[offset + 3].ToString();
            ShortName = row[offset + 4].ToString();
            TimeCreated = SdConvert.ChangeType(row[offset + 5], DateTime.MinValue);
            TimeAccessed = SdConvert.ChangeType(row[offset + 6], DateTime.MinValue);
            TimeModified = SdConvert.ChangeType(row[offset + 7], DateTime.MinValue);
            Attributes = (FileAttributes)SdConvert.ChangeType(row[offset + 8], 0);
            ReparseTag = (uint)SdConvert.ChangeType(row[offset + 9], 0);
            Exists = SdConvert.ChangeType(row[offset + 10], false);
            Error = (WinError)SdConvert.ChangeType(row[offset + 11], 0);

            // A supplied parent is cached only for the slot whose UID it matches. It may fill both
            // slots, or neither.
            if (parent != null)
            {
                if (parent.UID == ParentUID)
                {
                    m_parent = parent;
                }
                if (parent.UID == Wow64ParentUID)
                {
                    m_wow64parent = parent;
                }
            }
        }

        /// <summary>
        /// Gets the unique ID associated with this object.
        /// </summary>
        public long UID { get; private set; }

        /// <summary>
        /// Gets the unique ID of this object's parent object.
        /// </summary>
        public long ParentUID { get; private set; }


        /// <summary>
        /// Gets the parent UID of wow64 (32-bit) object.
        /// </summary>
        public long Wow64ParentUID { get; private set; }

        /// <summary>
        /// Gets the name of this file system object (excluding the path).
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the short name of this file system object (excluding the path). FILES ONLY, USELESS OTHERWISE
        /// </summary>
        public string ShortName { get; private set; }

        /// <summary>
        /// Gets the time this object was initially created.
        /// </summary>
        public DateTime TimeCreated { get; private set; }

        /// <summary>
        /// Gets the last time this object was accessed.
        /// </summary>
        public DateTime TimeAccessed { get; private set; }

        /// <summary>
        /// Gets the last time this object was modified.
        /// </summary>
        public DateTime TimeModified { get; private set; }

        /// <summary>
        /// Gets true if the object currently exists. (This must be false if Error is not WinError::ERROR_SUCCESS)
        /// </summary>
        public bool Exists { get; private set; }

        /// <summary>
        /// Gets the error associated with this file system object.
        /// This value may be valid even if Exists is true. It denotes an error with this specific object, but it
        /// was recovered successfully else-where (e.g. WOW64).
        /// 
        /// This value will be WinError::ERROR_SUCCESS (0) if no error.
        /// </summary>
        public WinError Error { get; private set; }

        /// <summary>
        /// Gets the attributes that represent the state of this file system object.
        /// </summary>
        public FileAttributes Attributes { get; private set; }

        /// <summary>
        /// Gets the reparse tag of this file.
        /// </summary>
        public uint ReparseTag { get; private set; }

        /// <summary>
        /// Gets the read-only state for this file system object.
        /// </summary>
        public bool attribute_readonly { get { return (Attributes & FileAttributes.ReadOnly) != 0; } }

        /// <summary>
        /// Gets the hidden state for this file system object.
        /// </summary>
        public bool attribute_hidden { get { return (Attributes & FileAttributes.Hidden) != 0; } }

        /// <summary>
        /// Gets the system state for this file system object.
        /// </summary>
        public bool attribute_system { get { return (Attributes & FileAttributes.System) != 0; } }

        /// <summary>
        /// Gets the directory state for this file system object.
        /// </summary>
        public bool attribute_directory { get { return (Attributes & FileAttributes.Directory) != 0; } }

        /// <summary>
        /// Gets the archive state for this file system object.
        /// </summary>
        public bool attribute_archive { get { return (Attributes & FileAttributes.Archive) != 0; } }

        /// <summary>
        /// Gets the device state for this file system object.
        /// </summary>
        public bool attribute_device { get { return (Attributes & FileAttributes.Device) != 0; } }

        /// <summary>
        /// Gets the normal state for this file system object.
        /// </summary>
        public bool attribute_normal { get { return (Attributes & FileAttributes.Normal) != 0; } }

        /// <summary>
        /// Gets the temporary state for this file system object.
        /// </summary>
        public bool attribute_temporary { get { return (Attributes & FileAttributes.Temporary) != 0; } }

        /// <summary>
        /// Gets the sparse file state for this file system object.
        /// </summary>
        public bool attribute_sparse_file { get { return (Attributes & FileAttributes.SparseFile) != 0; } }

        /// <summary>
        /// Gets the reparse point state for this file system object.
        /// </summary>
        public bool attribute_reparse_point { get { return (Attributes & FileAttributes.ReparsePoint) != 0; } }

        /// <summary>
        /// Gets the compressed state for this file system object.
        /// </summary>
        public bool attribute_compressed { get { return (Attributes & FileAttributes.Compressed) != 0; } }

        /// <summary>
        /// Gets the offline state for this file system object.
        /// </summary>
        public bool attribute_offline { get { return (Attributes & FileAttributes.Offline) != 0; } }

        /// <summary>
        /// Gets the not content indexed state for this file system object.
        /// </summary>
        public bool attribute_not_content_indexed { get { return (Attributes & FileAttributes.NotContentIndexed) != 0; } }

        /// <summary>
        /// Gets the encrypted state for this file system object.
        /// </summary>
        public bool attribute_encrypted { get { return (Attributes & FileAttributes.Encrypted) != 0; } }


        /// <summary>
        /// Gets a boolean value that indicates if the object has an error.
        /// </summary>
        public bool IsError
        {
            get
            {
                if (Error!=WinError.ERROR_SUCCESS )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the complete native system path to this object.
        /// </summary>
        public virtual string NativePath
        {
            // Built by walking Parent up to the root, which may load each ancestor from the
            // database once.
            get
            {
                if (Parent != null)
                {
                    return System.IO.Path.Combine(Parent.NativePath, Name);
                }
                else
                    return Name;
            }
        }

        /// <summary>
        /// Gets the parent directory for this file system object.
        /// </summary>
        public DirectoryInfo Parent {
            // A ParentUID of 0 means no parent. When m_db is null, only a parent set through the
            // setter or the constructor is returned.
            get
            {
                // no parent
                if (ParentUID == 0) return null;

                // look up reference if we don't have it
                if (m_parent == null && m_db != null)
                {
                    // If the lookup returns null, it is tried again on the next get.
                    m_parent = DirectoryInfo.Lookup(m_db, ParentUID, null);
                }
                
                // return that reference
                return m_parent;
            }
            // Replaces the cached parent without changing ParentUID, so NativePath follows the new
            // value.
            internal set
            {
                // set our internal parent
                m_parent = value;
            }
        }
        public DirectoryInfo Wow64Parent
        {
            // Same lazy loading as Parent, for the WOW64 location. This has no setter.
            get
            {
                // no parent
                if (Wow64ParentUID == 0) return null;

                // look up reference if we don't have it
                if (m_wow64parent == null && m_db != null)
                {
                    m_wow64parent = DirectoryInfo.Lookup(m_db, Wow64ParentUID, null);
                }

                // return that reference
                return m_wow64parent;
            }
        }

        /// <summary>
        /// True only for a non-null object whose Exists is set. Error is not checked, since an
        /// existing object can still carry a recovered error.
        /// </summary>
        public static bool IsPresent(FsObject fsObject)
        {
            if (fsObject == null || 
                !fsObject.Exists
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when this object exists, as IsPresent(this).
        /// </summary>
        public bool IsPresent()
        {
            return IsPresent(this);
        }
    }
}
