/*
 * Base for typed variable classes stored through SdVarClass under an ObjectName built from an
 * instance. Subclasses supply the Dll name that Write passes along.
 */
using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Tables
{
    public abstract class DbVarClass<T>
    {
        protected abstract string Dll
        {get;}

        public static T Lookup(Db db, string executionDir)
        {
            // T needs a public parameterless constructor, and this instance serves only to build
            // the ObjectName used for the lookup.
            T thisInstance = (T)Activator.CreateInstance(typeof(T));

            return SdVarClass.Lookup<T>(db, new ObjectName(thisInstance), executionDir);
        }

        public void Write(Db db)
        {
            (new SdVarClass(this.Dll, this, new ObjectName(this))).Write(db);
        }
    }
}
