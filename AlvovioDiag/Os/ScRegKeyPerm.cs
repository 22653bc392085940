/*
 * Collects permissions of registry keys. ScRegKeysPerm.Run opens a transaction on Db and creates
 * one RegistryCollector with progress display. It hands that collector to each ScRegKeyPerm in
 * Keys, in list order, then ends the transaction and returns Ok. Each ScRegKeyPerm expands its Key
 * with Expand.ValueSet into a list of paths and requests permissions for every path in the Reg
 * view, the Wow view, or both when SystemView is Cmb.
 */
using System;
using Alvovio.Diag.Framework;
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using System.Windows.Markup;

namespace Alvovio.Diag.Os
{
	public class ScRegKeyPerm: ScriptItem
	{
		public enum CollectType 
		{
			KeyOnly = 0x00,
			SubKeys = 0x01
		}

    public string					Key {get; set;}
		public List<string>		ExpandedPaths {get; set;}
    public CollectType			Collect {get; set;}
    public Expand.By		    ExpandBy {get; set;}
    public SystemView				SystemView {get; set;}

    //------------------------------------------------------------------------
    internal void CollectKey(RegistryCollector reg)
    {
      switch (Collect)
      {
        case CollectType.KeyOnly:
          // Each view gets its own call with its own try, so an exception under Reg does not
          // prevent the Wow pass.
          if (SystemView == SystemView.Cmb)
          {
            CollectKeyPerm(reg, SystemView.Reg);
            CollectKeyPerm(reg, SystemView.Wow);
          }
          else
          {
            CollectKeyPerm(reg, SystemView);
          }
          break;
        case CollectType.SubKeys:
          break;
      }
    }

    //------------------------------------------------------------------------
    void CollectKeyPerm(RegistryCollector reg, SystemView view)
    {
      try
      {
        // A null result means no paths, so nothing is collected; an exception stops the remaining
        // paths for this view only.
        List<string> keys = Tables.Expand.ValueSet(reg.Db, ExpandBy, Key, "%", "%");
        if (keys != null)
        {
          foreach (string path in keys)
            reg.CollectKeyPermissions(path, view);
        }
      }
      catch (Exception){}
    }
  }

  //--------------------------------------------------------------------------
  [ContentProperty("Keys")]
  public class ScRegKeysPerm: Collector
  {
    //------------------------------------------------------------------------
    volatile SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.Running; 

    //------------------------------------------------------------------------
    protected override bool AddNameToSource { get{return true;}}

    //------------------------------------------------------------------------
    public List<ScRegKeyPerm>  	Keys {get; private set;}

    //------------------------------------------------------------------------
    public ScRegKeysPerm()
    {
      // Keys has a private setter, so markup content named by ContentProperty fills this list
      // rather than replacing it.
      Keys = new List<ScRegKeyPerm>();
    }

    //------------------------------------------------------------------------
    public override SdCmdTbl.Status Run()
    {
      Alvovio.Diag.Framework.Sql.TransactionBegin(Db);
      RegistryCollector reg = new RegistryCollector(Db);
      reg.DisplayProgress = true;

      foreach (ScRegKeyPerm key in Keys)
      {
        key.CollectKey(reg);
      }

      Alvovio.Diag.Framework.Sql.TransactionEnd(Db);
      if (_CmdStatus == SdCmdTbl.Status.Running)
        _CmdStatus = SdCmdTbl.Status.Ok;
      return _CmdStatus;
    }
  }
}
