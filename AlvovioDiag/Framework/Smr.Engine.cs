using System;

using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// The scanning engine of SMR: finds load points and suspicious programs, removes and
    /// restores them, and keeps the undo information of a removal. An instance holds one engine
    /// object, set up with the configuration it was built with.
    /// </summary>
    public partial class Smr : IDisposable
    {
        /// <summary>
        /// State of the definitions the engine scans with: the ones it shipped with, the ones
        /// just downloaded, or the latest ones; other values mean an update failed.
        /// </summary>
        public enum DefStatusType
        {
            Default,
            NewOnly,
            Current,
        }

        private CSymBase<VSmr> _obj;

        /// <summary>
        /// Kept so the progress callback in it stays alive as long as the engine.
        /// </summary>
        private SmrConfiguration _Configuration;

        public Smr(SmrConfiguration configuration)
        {
            _Configuration = configuration;
            _obj = new CSymBase<VSmr>(ref SmrScanIds.ObjidSmr, ref SmrScanIds.IidSmr);
            using (SmrCollection settings = configuration.ToCollection())
            {
                _obj._vtbl.Initialize(_obj.Instance, settings.Instance);
            }
        }

        /// <summary>
        /// True when the configuration asks for work that needs a reboot first, such as a
        /// boot-time rootkit scan.
        /// </summary>
        public bool RebootRequired
        {
            get { return _obj._vtbl.IsRebootRequired(_obj.Instance); }
        }

        public DefStatusType DefStatus
        {
            get { return (DefStatusType)_obj._vtbl.GetDefStatus(_obj.Instance); }
        }

        public SmrProgramList FindLoadpoints()
        {
            return new SmrProgramList(_obj._vtbl.FindLoadpoints(_obj.Instance));
        }

        public SmrProgramList FindSuspiciousPrograms()
        {
            return new SmrProgramList(_obj._vtbl.FindSuspiciousPrograms(_obj.Instance));
        }

        /// <summary>
        /// Carries out the Action of every program of the list.
        /// </summary>
        public void RemovePrograms(SmrProgramList programs)
        {
            _obj._vtbl.RemovePrograms(_obj.Instance, programs.Instance);
        }

        public void RestorePrograms(SmrProgramList programs)
        {
            _obj._vtbl.RestorePrograms(_obj.Instance, programs.Instance);
        }

        /// <summary>
        /// Saves what is needed to restore the programs later into the file.
        /// </summary>
        public void SaveUndoInfo(SmrProgramList programs, string file)
        {
            _obj._vtbl.SaveUndoInfo(_obj.Instance, programs.Instance, file);
        }

        /// <summary>
        /// Reads back the programs of an undo file.
        /// </summary>
        public SmrProgramList DeserializePrograms(string file)
        {
            return new SmrProgramList(_obj._vtbl.DeserializePrograms(_obj.Instance, file));
        }

        /// <summary>
        /// Downloads newer definitions, if there are any.
        /// </summary>
        public void CheckForUpdates()
        {
            _obj._vtbl.CheckForUpdates(_obj.Instance);
        }

        /// <summary>
        /// The definitions of the given name; an empty name gives the ones scans use.
        /// </summary>
        public SmrDefinitions GetDefinitions(string name)
        {
            return new SmrDefinitions(new SmrCollection(_obj._vtbl.GetDefinitions(_obj.Instance, name)));
        }

        public void Dispose()
        {
            _obj.Dispose();
        }
    }
}
