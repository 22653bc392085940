/*
 * Resolves a keyed resource from the enclosing script root's Resources and hands the found value
 * to the subclass's Fill; an empty key, a missing entry or any exception during lookup leaves Fill
 * uncalled.
 */
namespace Alvovio.Diag.Framework {
    using System;
    using System.Windows.Markup;
    using Alvovio.Diag.Tables;

    [DictionaryKeyPropertyAttribute("Key")]
    public abstract class Resource {

        public string Key { get; set; }

        protected abstract void Fill(Object resource);

        public void Lookup(ScriptCmd scriptCmd) {
            try {
                if (!string.IsNullOrEmpty(Key) && scriptCmd.GetScriptRoot().Resources.ContainsKey(Key)) {
                    Object o = null;
                    if (scriptCmd.GetScriptRoot().Resources.TryGetValue(Key, out o))
                        Fill(o);
                }
            } catch (Exception) { }
        }
    }

}
