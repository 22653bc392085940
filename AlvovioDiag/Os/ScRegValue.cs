/*
 * Collects named registry values and records where they were stored. ScRegValue.CollectValue
 * registers the item with the command and expands Value through Expand.ValueSet into value paths.
 * It splits each path into a key and a value name, then collects it for the Reg view, the Wow
 * view, or both, as the bits of SystemView select. Each collected value adds a (uid, parent uid)
 * pair to Uids, gets Groups attached, and is logged as a warning when missing or unreadable.
 * ScRegValues.Run drives this for each item inside one transaction, while OnDuplicateCmd uses
 * ReadAndRegister to look up values already stored instead of collecting them.
 */
using System;
using System.IO;
using Alvovio.Diag.Framework;
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using System.Windows.Markup;

namespace Alvovio.Diag.Os
{
  //--------------------------------------------------------------------------
  public struct RegUid
  {
    /// <summary>
    /// Uid of the stored registry value; parent_uid is the ParentUID read back for it.
    /// </summary>
    public long uid;
    public long parent_uid;

    //------------------------------------------------------------------------
    internal RegUid(long uid, long parent_uid)
    {
      this.uid = uid;
      this.parent_uid = parent_uid;
    }
  }

  //--------------------------------------------------------------------------
  public class ScRegValue: ScriptItem
  {
    //------------------------------------------------------------------------
    Collector _ScriptCmd;

    //------------------------------------------------------------------------
    volatile SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.Running; 

    //------------------------------------------------------------------------
    public string						    Value {get; set;}
	/// <summary>
	/// Paths from the most recent expansion of Value, replaced by each CollectValue or
	/// ReadAndRegister call.
	/// </summary>
	public List<string>		ExpandedValues {get; private set;}

    //------------------------------------------------------------------------
    public Expand.By ExpandBy {get; set;}
    
    //------------------------------------------------------------------------
    public SystemView SystemView {get; set;}

    //------------------------------------------------------------------------
    public List<RegUid> Uids {get; private set;}

    //------------------------------------------------------------------------
    public long Uid
    {
      get
      {
        // With no recorded uids this returns 0, the same uid that the group helpers skip.
        if (Uids.Count <= 0)
          return 0;
        return Uids[0].uid;
      }
    }

    //------------------------------------------------------------------------
    public List<string> Groups {get; set;}

    //------------------------------------------------------------------------
    /// <summary>
    /// Running until a value fails to register, is missing or cannot be read.
    /// </summary>
    internal SdCmdTbl.Status CmdStatus { get { return _CmdStatus; } }

    //------------------------------------------------------------------------
    public ScRegValue()
    {
      Groups = new List<string>();
      ExpandBy = Expand.By.None;
      SystemView = SystemView.Reg;
      Uids = new List<RegUid>();
    }

    //------------------------------------------------------------------------
    public ScRegValue(Expand.By expandBy, string value):
      this(expandBy, value, SystemView.Reg)
    {}

    //------------------------------------------------------------------------
    public ScRegValue(Expand.By expandBy, string value, SystemView view):
      this()
    {
      ExpandBy = expandBy;
      Value = value;
      SystemView = view;
    }

    //------------------------------------------------------------------------
    public void CollectValue(RegistryCollector reg, Collector scriptCmd)
    {
      _ScriptCmd = scriptCmd;
      //----------------------------------------------------------------------
      if (Register(scriptCmd, new ObjectName(this), _CmdStatus) == SdCmdTbl.Status.Error)
      {
        _CmdStatus = SdCmdTbl.Status.Error;
        return;
      }

      // A null expansion leaves Uids empty and the status unchanged.
      ExpandedValues = Tables.Expand.ValueSet(reg.Db, ExpandBy, Value, "%", "%");
      if (ExpandedValues != null)
      {
        foreach (string path in ExpandedValues)
        {
          // SystemView is tested as bit flags here, so a view holding both bits collects every
          // path twice, Reg first, adding two entries to Uids.
          if ((SystemView & SystemView.Reg) == SystemView.Reg)
          {
            CollectExpandedValue(reg, scriptCmd, path, SystemView.Reg);
          }
          if ((SystemView & SystemView.Wow) == SystemView.Wow)
          {
            CollectExpandedValue(reg, scriptCmd, path, SystemView.Wow);
          }
        }
      }
    }

    //------------------------------------------------------------------------
    void CollectExpandedValue(RegistryCollector reg, Collector scriptCmd, string ExpandedValue, SystemView view)
    {
      // The collector returns a uid, and the stored row is read back to obtain its parent uid,
      // Exists flag and Error code.
      long uid = reg.CollectValue(KeyOf(ExpandedValue), NameOf(ExpandedValue), view);
      StRegValue v = StRegValue.Lookup(reg.Db, uid);
      long u = v.ParentUID;
      Uids.Add(new RegUid(uid, u));
      // Groups are added for every uid in Uids so far, not only the one just appended.
      AddValueGroups(reg.Db);
      // A missing value is always logged as a warning; only when AutoError is No is it also marked
      // through SetIsDcAutoErrorTrue and the status set to NotFound.
      if (!v.Exists)
      {
        string msg = "Registry value not found.";
        if (AutoError == ErrorHandling.No)
        {
          SetIsDcAutoErrorTrue(scriptCmd, msg, ExpandedValue);
          _CmdStatus = SdCmdTbl.Status.NotFound;
        }
        scriptCmd.Log(new CmdLogEntry(new	ObjectName(this), SdCmdLogTbl.EntryType.Warning, msg+ExpandedValue));
      }
      else
      {
        // A value that exists but carries a nonzero Error is handled the same way, with status
        // Error and the error code in the message.
        if (v.Error != 0)
        {
          string msg = "Error accessing registry value. Winerror: "+v.Error.ToString();
          if (AutoError == ErrorHandling.No)
          {
            SetIsDcAutoErrorTrue(scriptCmd, msg, ExpandedValue);
            _CmdStatus = SdCmdTbl.Status.Error;
          }
          scriptCmd.Log(new CmdLogEntry(new	ObjectName(this), SdCmdLogTbl.EntryType.Warning, msg+". Value: "+ExpandedValue));
        }
      }
    }

    //------------------------------------------------------------------------
    // A value path is split after its last backslash or '/', as Path splits it on Windows; Path under Mono's
    // MONO_IOMAP returns the key with '/' separators, which the registry calls do not read.
    static readonly char[] Separators = { '\\', '/' };
    /// <summary>
    /// For example, Software\App\Size gives the key Software\App and the name Size; with no
    /// separator, LastIndexOfAny returns -1, so the key is empty and the name is the whole path.
    /// </summary>
    static string KeyOf(string valuePath) { return valuePath.Substring(0, Math.Max(0, valuePath.LastIndexOfAny(Separators))); }
    static string NameOf(string valuePath) { return valuePath.Substring(valuePath.LastIndexOfAny(Separators) + 1); }

    internal void ReadAndRegister(Db db, ScriptCmd parent)
    {
      // Used for duplicate commands: values are only looked up by path, not collected. A lookup
      // that returns null adds nothing for that view, and one that throws skips the rest of that
      // path.
      ExpandedValues = Tables.Expand.ValueSet(db, ExpandBy, Value, "%", "%");
      foreach (string path in ExpandedValues)
      {
        try
        {
          if ((SystemView & SystemView.Reg) == SystemView.Reg)
          {
            StRegValue rvr = StRegValue.LookupByPath(db, KeyOf(path), NameOf(path), SystemView.Reg);
            if (rvr != null)
              Uids.Add(new RegUid(rvr.UID, rvr.ParentUID));
          }
          if ((SystemView & SystemView.Wow) == SystemView.Wow)
          {
            StRegValue rvw = StRegValue.LookupByPath(db, KeyOf(path), NameOf(path), SystemView.Wow);
            if (rvw != null)
              Uids.Add(new RegUid(rvw.UID, rvw.ParentUID));
          }
        }
        catch{}
      }
      AddValueGroups(db);
      // Registration here always passes Dup as the status.
      Register(parent, new ObjectName(this), SdCmdTbl.Status.Dup);
    }

    //------------------------------------------------------------------------
    void AddValueGroups(Db db)
    {
      foreach (RegUid uid in Uids)
      {
        // A uid of 0 is skipped, and a failure to add groups for one uid does not stop the others.
        if (uid.uid == 0)
          continue;
        try
        {
          SdGroupsTbl.AddGroupsForItem(db, SdGroupsTbl.ItemType.RegistryValue, uid.uid, Groups);
        }
        catch (Exception) {}
      }
    }
  }

  //--------------------------------------------------------------------------
  [ContentProperty("Values")]
  public class ScRegValues: Collector
  {
    //------------------------------------------------------------------------
    volatile SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.Running; 

    //------------------------------------------------------------------------
    protected override bool AddNameToSource { get{return true;}}

    //------------------------------------------------------------------------
    public List<ScRegValue>  	Values {get; private set;}
    public List<string>				Groups {get; set;}

    //------------------------------------------------------------------------
    public ScRegValues()
    {
      Groups = new List<string>();
      Values = new List<ScRegValue>();
    }

    //------------------------------------------------------------------------
    protected override void OnDuplicateCmd(Db db)
    {
      // On a duplicate command, each value reads back its stored rows and registers as Dup instead
      // of running collection.
      foreach (ScRegValue val in Values)
      {
        val.ReadAndRegister(db, this);
      }
    }

    //------------------------------------------------------------------------
    public override SdCmdTbl.Status Run()
    {
      Alvovio.Diag.Framework.Sql.TransactionBegin(Db);
      RegistryCollector reg = new RegistryCollector(Db);
      reg.DisplayProgress = true;

      App.Current.ProgressSubItem.Reset(Progress.ModeType.Discrete, "Collecting Registry Entries", 100);

      foreach (ScRegValue val in Values)
      {
        // The command's Groups are appended to each value's own Groups before it is collected.
        val.Groups.AddRange(Groups);
        val.CollectValue(reg, this);
        // The command reports the status of the last value that failed, or Ok.
        if (val.CmdStatus != SdCmdTbl.Status.Running)
          _CmdStatus = val.CmdStatus;
      }

      Alvovio.Diag.Framework.Sql.TransactionEnd(Db);
      if (_CmdStatus == SdCmdTbl.Status.Running)
        _CmdStatus = SdCmdTbl.Status.Ok;
      return _CmdStatus;
    }
  }
}
