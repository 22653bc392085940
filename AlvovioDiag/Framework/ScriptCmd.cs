using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alvovio.Diag.Tables;
using System.Threading;
using System.Xml.Serialization;

namespace Alvovio.Diag.Framework
{
  /// <summary>
  /// A script command that records its start, end and status in SdCmdTbl through its own Db, and
  /// can refuse to start when a duplicate is found.
  /// </summary>
  public abstract class ScriptCmd : Statement, IScriptCmdStatus
  {
    internal enum ScriptType { DataCollection, Report, Information }

    private SdCmdTbl.Status _CmdStatus;
    private bool _IsDirectCmd;
    private ObjectName _DirectCmdSource;

    /// <summary>
    /// Static, so the duplicate check is serialised across all commands and threads in the process.
    /// </summary>
    private static readonly object padlock = new object();

    public abstract SdCmdTbl.Status Run();

    /// <summary>
    /// Some cmd have same name but actually represent different cmd
    /// This will add Cmd name to the ObjectName Source name
    ///  - DetectFixRecommendApplicationIssuesErrors
    ///  - DetectFixRecommendDatabaseIssuesErrors
    ///  - DetectFixRecommendNetworkIssuesErrors
    ///  - ExecutePublishFindings
    /// </summary>
    protected virtual bool AddNameToSource { get { return false; } }

    /// <summary>
    /// Cmd response accessible during and at every new cmd that runs
    /// (the same worker as WorkerThread, which Script.RunStatements sets)
    /// </summary>
    public BackgroundWorker BackgroundWorker { get { return WorkerThread; } set { WorkerThread = value; } }

    /// <summary>
    /// If true a Cmd with same name and running status will prevent the cmd from starting
    /// </summary>
    protected bool CheckForDuplicateCmd { get; set; }

    /// <summary>
    /// Returns the Cmd Status
    /// </summary>
    [XmlIgnore]
    public SdCmdTbl.Status CmdStatus
    {      
      // The status is worked out only once. Later reads return the stored value, so the start row
      // is never written twice.
      get
      {
        // Once this method is used after statement is run we know status
        // we need to store that and just return it if it exists
        if (_CmdStatus != SdCmdTbl.Status.Ready)
          return _CmdStatus;

        // Ready to set the status
        // Not Supported?
        if (!CanRun)
        {
          _CmdStatus = SdCmdTbl.Status.Unsupported;          
          // Unsupported commands write a log entry but no command row, so RowId stays 0.
          new SdCmdLog(GetCmdId(), SdCmdLogTbl.EntryType.Ok, string.Empty).Write(Db);
          return _CmdStatus;
        }

        // Duplicate a previous command?
        if (!CheckForDuplicateCmd)
        {
          // With the duplicate check off, the command always runs and always writes a start row.
          _CmdStatus = SdCmdTbl.Status.Running;
          WriteCmdStarting();
          return _CmdStatus;
        }

        // Get serialized
        // Must be synchronized between threads because of WorkerThreads
        // Use signals this statement is a critical section
        // In the lock check for existing runs and then act on it
        // if nothing is running write a sumary record as fast as you can
        try
        {
          // The check for existing rows and the insert of the start row must happen together under
          // the lock, or two threads could both find no match and both start.
          lock (padlock)
          {
            var sql = new Sql<SdCmdTbl>(Db);
            sql.Where.And(SdCmdTbl.Source_LTH, Sql.EQUALS_OP, GetCmdId().Name);
            // Any row with this source that is not cancelled counts, including finished ones, so a
            // command runs at most once per source until its rows are cancelled.
            sql.Where.And(SdCmdTbl.RunStatusI, Sql.NOT_EQUALS_OP, (int)SdCmdTbl.Status.Cancel);
            var hasRunningCmds = sql.IsRowsReturned();

            sql.TransactionBegin();
            // Have other commands running exclusive locks
            if (!hasRunningCmds)
            {
              _CmdStatus = SdCmdTbl.Status.Running;
              WriteCmdStarting();
            }
            else
            {
              _CmdStatus = SdCmdTbl.Status.Duplicate;
              string message = (_IsDirectCmd) ?
                "Direct Command from: " + _DirectCmdSource.Name :
                GetScriptRoot().Source.Name + "." + Source.Name;


              new SdCmdLog(GetCmdId(), SdCmdLogTbl.EntryType.Duplicate, message).Write(Db);
            }
            sql.TransactionEnd();
          }
        }
        catch (Exception) 
        {
        }
        // If the database work throws, the status stays Ready and OnExecute runs neither branch.
        // The next read tries again.
        return _CmdStatus;
      }
    }

    /// <summary>
    /// Thread user cancel request
    /// </summary>
    [XmlIgnore]
    public bool IsCanceled 
    {
      get 
      {
        if (BackgroundWorker == null)
          return false;
        else
          return BackgroundWorker.CancellationPending; 
      }
    }

    /// <summary>
    /// The row id for mapping to the log
    /// </summary>
    [XmlIgnore]
    public long RowId { get; private set; }

    /// <summary>
    /// Gets the status for the Running command.
    /// </summary>
    public SdCmdTbl.Status RunStatus { get; set; }

    public virtual string ProgressOperation
    {
      get { return string.Empty; }
    }

    // Set at creation
    internal ScriptType ScriptCmdType { get; set; }

    /// <summary>
    /// Returns true if Status was called
    /// </summary>
    [XmlIgnore()]
    public bool HasRun
    {
      get
      {
        if (_CmdStatus == SdCmdTbl.Status.Ready)
          return false;
        return true;
      }
    }

    /// <summary>
    /// Set only while OnExecute runs, by its using block. Outside that it refers to a disposed
    /// database.
    /// </summary>
    [XmlIgnore]
    public Db Db { get; protected set; }

    /// <summary>
    /// Thread executing the command
    /// </summary>
    [XmlIgnore]
    //Some scripts can set this property to signal that they are using a worker thread
    // where the script command knows they need to check for the thread's cancel status    
    public BackgroundWorker WorkerThread { get; set; }

    /// <summary>
    /// Used by IProject properties for instance guids that can not use a sticky guid.
    /// Example: Each instance of project creates random guids instead of one that
    /// is tracked by a timestamp for the running product.
    /// These guids are accessible via project.InstanceID property.
    /// </summary>
    [XmlIgnore]
    public string DisplayGuid { get; private set; }

    // Results to be stored in ViewData
    private List<SdView> _ViewList = new List<SdView>();

    public ScriptCmd()
    {      
      DisplayGuid = SdGuid.Guid();
      CheckForDuplicateCmd = true;
      // Ready means the status has not been worked out yet. HasRun and the CmdStatus cache both
      // depend on it.
      _CmdStatus = SdCmdTbl.Status.Ready;
      _IsDirectCmd = false;
      WorkerThread = null;
    }

    public ScriptCmd(BackgroundWorker workerThread)
      : this()
    {
      WorkerThread = workerThread;
    }

    ~ScriptCmd()
    {
      Db.Close(Db);
    }

    /// <summary>
    ///  To run a directCmd() create the GiN cmd, set the source name, and directly run it
    ///  Can assert the cmd is active by checking HasRun
    /// </summary>
    /// <param name="directCmdSource"></param>
    /// <param name="parent_cmd"></param>
    public void DirectCmd(ObjectName directCmdSource, ScriptCmd parent_cmd = null)
    {
      DirectCmd(directCmdSource, Name, parent_cmd);
    }

    /// <summary>
    /// Can either be written as 
    /// 1) Method(objName)
    /// 2) GiN-Method(Method(objName), "Name")
    /// The running of Method(objName) happens differently.
    /// </summary>
    /// <param name="directCmdSource"></param>
    /// <param name="name"></param>
    public void DirectCmd(ObjectName directCmdSource, string name, ScriptCmd parent_cmd = null)
    {
      _IsDirectCmd = true;
      _DirectCmdSource = directCmdSource;
      Name = name;
      if (parent_cmd != null)
      {
        WorkerThread = parent_cmd.WorkerThread;
      }
      // Borrowing the parent's worker thread lets CheckForCancel see the user's cancel from inside
      // a nested command.
      OnExecute();
    }

    public override object OnExecute()
    {
      try
      {
        // The database is opened for this cmd and closed once the cmd has finished
        using (Db = App.Current.Sdb.OpenDb(new ObjectName(this)))
        {
          // Initially the status is Unsupported or Ready. Subsequence calls enforce either
          // Ready or "Running or Duplicate"
          // Doing this cmd
          switch (CmdStatus)
          {
            // Progress reporting is reset for every command that runs.
            case SdCmdTbl.Status.Running:
              string cmdTypeName = GetType().Name;
              
              // This tests whether this type is a base of Collector, not whether it derives from
              // Collector.
              string operation = GetType().IsAssignableFrom(typeof(Collector)) ?
                string.Format("Running {0} collector", cmdTypeName) :
                string.Format("Running {0} report", cmdTypeName);
              
              string progressOperation = string.IsNullOrEmpty(ProgressOperation) ? operation : ProgressOperation;

              App.Current.ProgressSubItem.Reset(Progress.ModeType.Numeric, 
                progressOperation, (int?)100);
              try
              {
                Done(Run());
              }
              //This is a user cancel request, pass it back to the script engine to handle
              //and cleanup via Done()
              catch (System.OperationCanceledException)
              {
                // The cancel is recorded before it is rethrown, so the script engine still sees
                // the OperationCanceledException.
                Done(SdCmdTbl.Status.Cancel);
                throw;
              }
              catch (Exception ex)
              {
                //Cancel any existing transactions and force the error out
                Sql.TransactionReset(Db);

                // Log the error
                new SdCmdLog(RowId, this.GetCmdId(), SdCmdLogTbl.EntryType.Error, ex.ToString()).Write(Db);
                
                // Send alert to scan server of bad behavior of our command, so we know what's going wrong in the field
                ScanCmdError.SendPing(SdCmdTbl.Status.Error, "", "Exception caught in ScriptCmdBase.OnExecute", Source.Name, ex.ToString(), ForProduct);

                // Mark the cmd as error
                Done(SdCmdTbl.Status.Error);
              }
              break;
            // Duplicate, new process each time
            case SdCmdTbl.Status.Duplicate:
              // Exceptions from the duplicate handler are ignored so that one duplicate never
              // stops the script.
              try
              {
                OnDuplicateCmd(Db);
              }
              catch
              {
                // So what if this fails
              }
              break;
          }
        }
      }
      catch (System.OperationCanceledException) { throw; }
      catch (Exception)
      {
      }
      return null;
    }

    protected virtual void OnDuplicateCmd(Db db)
    {
    }

    public void Log(CmdLogEntry logEntry)
    {
      Log(logEntry, true);
    }

    public void Log(CmdLogEntry logEntry, bool sendPingIfCmdException)
    {
      // Only Exception entries send a ping. A missing scan guid sends an empty token and does not
      // stop the ping.
      if (logEntry.EntryType == SdCmdLogTbl.EntryType.Exception)
      {
        if (sendPingIfCmdException)
        {
          // send alert to scan server of bad behavior of our command, so we know what's going wrong in the field
          string token = string.Empty;
          // if value exists we can use it in the following ping, if not then leave blank
          try
          {
            token = this.GetScriptRoot().ScanGuid;
          }
          catch (Exception) { }          
          ScanCmdError.SendPing(SdCmdTbl.Status.Error, token, "logged_exception", logEntry.Source.ToString(), logEntry.Entry, ForProduct);
        }
      }

      // Ties the log entry to this run's row. The value is 0 if no start row was inserted.
      logEntry.CmdIdFk = RowId;
      logEntry.Write(Db);
    }

    // Produce a unique Source for every cmd that runs
    // This is the focused point data structure for all aspects of
    // this statement
    private ObjectName GetCmdId()
    {
      // The source is cloned so that appending the name does not change this node's Source.
      ObjectName source = Source.Clone();

      // If Generic Product Cmd need to append the Source for the product cmd            
      if (AddNameToSource)
      {
        string cmdName = Name;
        // If '.Name' property is not set then use what resides in the file name
        if (string.IsNullOrEmpty(cmdName))
        {
          try
          {
            cmdName = GetScriptRoot().Source.Name; //this returns the file name
            // want to possibly return "DetectFixRecommendFileSystemAndOperatingSystemIssuesErrors"
            // minus the file extension which is added to script cmds that are loaded from
            // .xaml files
            if (cmdName.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
            {
              string[] fileSplitNameArray = cmdName.Split('.');
              // For example, "Check.Net.xaml" gives "Net", the part just before the extension.
              cmdName = fileSplitNameArray[fileSplitNameArray.Length - 2];
            }
            else
              cmdName = GetScriptRoot().Source.FunctionName;
          }
          catch (Exception) { }
        }
        source.AppendToFunctionName(cmdName);
      }
      return source;
    }

    /// <summary>
    /// Update status for command
    ///  Transaction start/end Serialized
    /// </summary>
    /// <param name="status"></param>
    protected virtual void Done(SdCmdTbl.Status status)
    {
      // For scans this state is valid
      if (status == SdCmdTbl.Status.Running)
        status = SdCmdTbl.Status.Done;

      try
      {
        Sql.TransactionBegin(Db);

        var sql = new Sql<SdCmdTbl>(Db);
        // Only the row for this run, matched by RowId, is updated. With RowId 0 the update matches
        // no row.
        sql.AddField(SdCmdTbl.EndTime_LTH, DateTime.Now);
        sql.AddField(SdCmdTbl.RunStatus_LTH, Language.Append(status));
        sql.AddField(SdCmdTbl.RunStatusI, (int)status);
        sql.Where.And(SdCmdTbl.RowId, Sql.EQUALS_OP, RowId);

        sql.Update();

        new SdCmdLog(RowId, GetCmdId(), SdCmdLogTbl.EntryType.Written, "Status: " + status.ToString()).Write(Db);
        Sql.TransactionEnd(Db);

      }
      catch (DbException)
      {
      }
    }

    /// <summary>
    /// Can be used to debug write cmds
    /// </summary>
    private void WriteCmdStarting()
    {
      ObjectName cmdId = GetCmdId();

      var sql = new Sql<SdCmdTbl>(Db);
      sql.AddField(SdCmdTbl.Source_LTH, cmdId.Name);
      sql.AddField(SdCmdTbl.RunStatus_LTH, Language.Append(_CmdStatus));
      sql.AddField(SdCmdTbl.RunStatusI, (int)_CmdStatus);
      sql.AddField(SdCmdTbl.StartTime_LTH, DateTime.Now);
      try
      {
        // If the insert fails, RowId keeps its earlier value and the start log entry below is
        // still written.
        RowId = sql.Insert();
      }
      catch (Exception) 
      {
      }
      new SdCmdLog(RowId, cmdId, SdCmdLogTbl.EntryType.Start, "Starting script cmd " + cmdId.Name).Write(Db);
    }

    /// <summary>
    /// Allows the scripter to check for cancels in the approprate places in their code
    /// </summary>
    protected void CheckForCancel()
    {
      // WorkerThread.CheckForCancel is expected to throw OperationCanceledException, which
      // OnExecute passes back to the engine.
      if (WorkerThread != null)
        WorkerThread.CheckForCancel();
    }

    public void AddView(SdView view)
    {
      _ViewList.Add(view);
    }

  }
}
