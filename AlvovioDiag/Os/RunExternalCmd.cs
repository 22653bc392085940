/*
 * Starts an external executable, waits for it to exit and reports success as a bool. The command
 * line is option text followed directly by an output-file path. ExecuteApp starts the program
 * through System.Diagnostics.Process with a hidden window. ExecuteApp_S gets a handle from
 * Process.ChangeSecurity, passes it as the token to CreateProcessAsUser and waits on the new
 * process handle. Here the name Process means the Alvovio.Diag.Framework.WinApi.Process wrapper,
 * so the managed class is written out in full. Both methods catch every exception and then return
 * false.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Alvovio.Diag.Framework;
using Process = Alvovio.Diag.Framework.WinApi.Process;

namespace Alvovio.Diag.Os
{
    public class RunExternalCmd
    {
        /// <summary>
        /// Returns true only when the process was started and has exited without any exception
        /// being thrown; the child's exit code is not read. ExeArgs and FullFilePathDump are joined
        /// with no space between them, so "-file=" and "out.txt" give -file=out.txt.
        /// </summary>
        public static bool ExecuteApp(string FullExeFilePath, string FullFilePathDump, string ExeArgs)
        {
            bool Flag = false;
            ProcessStartInfo ProcessStartInfo = new ProcessStartInfo(FullExeFilePath);
            ProcessStartInfo.Arguments = ExeArgs + FullFilePathDump;
            ProcessStartInfo.CreateNoWindow = true;
            ProcessStartInfo.ErrorDialog = false;
            ProcessStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            try
            {
                bool responding;
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(ProcessStartInfo);
                // WaitForExit(-1) blocks until the process ends and then returns true, so this
                // loop finishes after one pass.
                do
                {
                    if (!process.HasExited)
                    {
                        process.Refresh();
                        responding = process.Responding;
                    }
                }
                while (!process.WaitForExit(-1));
                Flag = true;
            }
            catch (Exception exception)
            {
                exception.GetType();
            }
            return Flag;
        }

        /// <summary>
        /// The command line is the quoted exe path, ExeArgs and the dump path joined with no
        /// separators. The exe path with its quotes removed is passed as the application name.
        /// Returns true only when CreateProcessAsUser succeeded and the wait returned; in that case
        /// both handles in PROCESS_INFORMATION are closed.
        /// </summary>
        public static bool ExecuteApp_S(string FullExeFilePath, string FullFilePathDump, string ExeArgs)
        {
            bool flag = false;
            string sAppName = "";

            sAppName += FullExeFilePath;
            sAppName += ExeArgs;
            sAppName += FullFilePathDump;

            String exepath = FullExeFilePath.Replace("\"", "");
            DebugLog.Current.Write(DebugLog.EntryType.Advisory, "ExecuteApp_S() - exepath: " + exepath + " | sCmdLine: " + sAppName + " | ExeArgs: " + ExeArgs);

            try
            {
                Process.STARTUPINFO sStartUp = new Process.STARTUPINFO();
                Process.PROCESS_INFORMATION sCreatedProcess = new Process.PROCESS_INFORMATION();

                /* sStartUp data population */
                sStartUp.wShowWindow = 0;
                // STARTUPINFO must carry its own size in cb before the structure is handed to
                // process creation.
                sStartUp.cb = Marshal.SizeOf(sStartUp);

                IntPtr hImpersonationHandle = new IntPtr(0);
                bool duplicateSuccess = false;
                // ChangeSecurity fills hImpersonationHandle through the ref argument, and that
                // handle becomes the token under which the child is created.
                if (Process.ChangeSecurity(Process.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, ref hImpersonationHandle))
                {
                    DebugLog.Current.Write(DebugLog.EntryType.Advisory, "ExecuteApp_S() - ChangeSecurity Success.");
                    // Arguments in Win32 order: no process or thread security attributes, no
                    // handle inheritance, no console window, and the caller's environment and
                    // current directory.
                    if (!Process.CreateProcessAsUser(hImpersonationHandle, exepath, sAppName, IntPtr.Zero, IntPtr.Zero, false, Process.CreateProcessFlags.CREATE_NO_WINDOW, IntPtr.Zero, null, ref sStartUp, ref sCreatedProcess))
                    {
                        duplicateSuccess = false;
                        DebugLog.Current.Write(DebugLog.EntryType.Advisory, "ExecuteApp_S() - CreateProcessAsUser Failed.");
                    }
                    else
                    {
                        duplicateSuccess = true;
                    }
                    // UInt32.MaxValue is the Win32 INFINITE timeout, so this blocks until the
                    // child ends.
                    Process.WaitForSingleObject(sCreatedProcess.hProcess, System.UInt32.MaxValue);
                }
                else
                {
                    DebugLog.Current.Write(DebugLog.EntryType.Advisory, "ExecuteApp_S() - ChangeSecurity Failed.");
                }

                if (duplicateSuccess)
                {
                    Process.CloseHandle(sCreatedProcess.hProcess);
                    Process.CloseHandle(sCreatedProcess.hThread);
                    flag = true;
                }
                // Reached whether or not ChangeSecurity or process creation succeeded, so the
                // handle is released on both paths.
                if (hImpersonationHandle != new IntPtr(-1))
                {
                    Process.CloseHandle(hImpersonationHandle);
                }
            }
            catch (Exception e)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Advisory, "Exception Caught(): " + e.ToString());
            }
            return flag;
        }

        public RunExternalCmd()
        {
        }
    }
}
