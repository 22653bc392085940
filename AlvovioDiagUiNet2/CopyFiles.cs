using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Alvovio.Help.Pings;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Copies the checked files of a results list into a folder, for the user to send on.
    /// </summary>
    internal class CopyFiles
    {
        /// <summary>
        /// Each checked file that can be copied goes into the folder under its own name (a
        /// number is added when the name is taken); the files copied are marked. The copy is
        /// reported (how, how many).
        /// </summary>
        internal int CopyItems(string folder, IEnumerable<SmrItem> items, UiActionCopy.CopyType copyType = UiActionCopy.CopyType.FolderCopy)
        {
            int count = 0;
            List<string> failed = new List<string>();
            foreach (SmrItem item in items)
            {
                if (!item.IsSelected || !item.CanCopy)
                {
                    continue;
                }
                try
                {
                    // Opened through the framework's file calls, as the collectors open the files they hash.
                    using (FileStream source = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(Alvovio.Diag.Framework.WinApi.FileSystem.OpenFileForReading(item.FilePath, false), true), FileAccess.Read))
                    using (FileStream target = new FileStream(FreeName(folder, Path.GetFileName(item.FilePath)), FileMode.CreateNew))
                    {
                        source.CopyTo(target);
                    }
                    item.IsCopied = true;
                    count++;
                }
                catch (Exception)
                {
                    failed.Add(item.FilePath);
                }
            }

            new JsonPing<UiActionCopy>(new UiActionCopy { Type = copyType, Count = count }).Send();

            if (failed.Count > 0)
            {
                SdMessageBox.Show("These files could not be copied:" + Environment.NewLine + string.Join(Environment.NewLine, failed.ToArray()));
            }
            return count;
        }

        static string FreeName(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(name), i, Path.GetExtension(name)));
            }
            return path;
        }
    }

    /// <summary>
    /// A copy of result files, as reported.
    /// </summary>
    [DataContract]
    internal class UiActionCopy
    {
        internal enum CopyType
        {
            FolderCopy,
        }

        [DataMember]
        internal CopyType Type { get; set; }

        [DataMember]
        internal int Count { get; set; }
    }

    /// <summary>
    /// A list of one item type seen as a list of a base type, without copying it.
    /// </summary>
    internal class EnumerableConverter<TFrom, TTo> : IEnumerable<TTo> where TFrom : TTo
    {
        readonly IEnumerable<TFrom> _Items;

        internal EnumerableConverter(IEnumerable<TFrom> items)
        {
            _Items = items;
        }

        public IEnumerator<TTo> GetEnumerator()
        {
            foreach (TFrom item in _Items)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Records the version of the SMR engine beside the program in the session.
    /// </summary>
    internal static class GetSmrVersion
    {
        internal static void CollectSmrDllVersion()
        {
            string engine = Path.Combine(Alvovio.Diag.Framework.App.Current.ExecutionDir, Alvovio.Diag.Framework.Win.SMR.Invoke.SmrDll);
            using (Alvovio.Diag.Framework.Db db = Alvovio.Diag.Framework.App.Current.Sdb.OpenDb(new Alvovio.Diag.Framework.ObjectName()))
            {
                Alvovio.Diag.Os.FileInfoCollector.CollectFileInfo(db, engine, Alvovio.Diag.Framework.SystemView.Native);
            }
        }
    }
}
