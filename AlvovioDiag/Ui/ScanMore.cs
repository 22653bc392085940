/*
 * Describes one extra scan target: a path, together with a type that says whether it is a file, a
 * directory, or a directory with its subfolders.
 */
using System;

namespace Alvovio.Diag.Ui
{
    public class ScanMore
    {
        public enum ScanMoreType
        {
            File,
            Directory,
            DirWithSubs,
            Dir = Directory,
        }
        public ScanMoreType Type { get; set; }
        /// <summary>
        /// DirWithSubs gets a label with spaces; every other type shows its enum name.
        /// </summary>
        public string TypeStr 
        { 
            get
            {
                switch (Type)
                {
                    case ScanMoreType.DirWithSubs:
                        return "Directory with Subs";

                    default:
                        return Type.ToString();
                }
            }
        }
        public string Path { get; set; }

        public ScanMore(ScanMoreType type, string path)
        {
            Type = type;
            Path = path;
        }
    }
}
