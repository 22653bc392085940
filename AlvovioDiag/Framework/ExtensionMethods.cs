namespace Alvovio.Diag.Framework {
    using System;
    using System.ComponentModel;

    public static class ExtensionMethods {
        /// <summary>
        /// Turns a pending cancel request into an OperationCanceledException, so deep script code
        /// can stop the scan by unwinding instead of checking a return value.
        /// </summary>
        public static void CheckForCancel(this BackgroundWorker worker) {
            if (worker.CancellationPending) throw new OperationCanceledException();
        }

        /// <summary>
        /// The enum name as a language text key, e.g. "Success_LT" (Language.Append).
        /// </summary>
        public static string Append(this Enum value) {
            return Language.Append(value);
        }
    }
}
