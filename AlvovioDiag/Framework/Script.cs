/*
 * Runs a loaded script in three phases: collectors, then data formatters, then reporters. Run
 * first records the resource, short name, product and scan id on the root. Formatters are skipped
 * when a collector has flagged a data-connect error. Reporters still run in that case, and each
 * one marks itself skipped during Init.
 */
using System;
using System.ComponentModel;

namespace Alvovio.Diag.Framework
{
    public class Script : ScriptRoot
    {
        public Script()
        {
        }

        public void Run(BackgroundWorker worker, string resourceName, 
                                                    string shortName,
                                                     string forProduct,
                                                     string scanGuid)
        {
            Source = new ObjectName(resourceName);
            ShortName = shortName;
            ForProduct = forProduct;
            ScanGuid = scanGuid;

            RunCollectors(worker);

            if (!IsDcAutoError)
                RunDataFormatters(worker);

            RunReporters(worker);
        }

        /// <summary>
        /// Checks for cancellation before each command and hands the command the worker. A
        /// cancellation is rethrown and ends the whole run. Any other exception is swallowed so the
        /// remaining commands still run. A null worker skips the check.
        /// </summary>
        private void RunStatements<T>(BackgroundWorker worker, NodeCollection<T> statements) where T : ScriptCmd
        {
            foreach (ScriptCmd statement in statements)
            {
                if (worker != null) worker.CheckForCancel();
                try
                {
                    statement.WorkerThread = worker;
                    statement.Execute();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch
                {
                }
            }
        }

        private void RunCollectors(BackgroundWorker worker)
        {
            RunStatements(worker, Collectors);
        }

        private void RunDataFormatters(BackgroundWorker worker)
        {
            RunStatements(worker, DataFormatters);
        }

        private void RunReporters(BackgroundWorker worker)
        {
            RunStatements(worker, Reporters);
        }

        private void RunDataDocs()
        {
        }
    }
}
