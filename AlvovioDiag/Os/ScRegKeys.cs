/*
 * Runs a list of ScRegKey items as one collector command inside a single database transaction,
 * with one RegistryCollector shared among them. Before each key is collected, the command's Groups
 * are appended to that key's own Groups. After all keys are done, each ViewRegKeyList in Views is
 * written to Db. ViewRegKey and ViewRegKeyList are views that return themselves as their XML
 * object and name Registry.dll and a display string; ScRegKey.CollectKey sets ViewRegKey's
 * RegPath.
 */
using System;
using Alvovio.Diag.Framework;
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using System.Windows.Markup;

namespace Alvovio.Diag.Os
{
  //--------------------------------------------------------------------------
  [ContentProperty("Keys")]
  public class ScRegKeys: Collector
  {
    //------------------------------------------------------------------------
    volatile SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.Running; 

    //------------------------------------------------------------------------
    protected override bool AddNameToSource { get{return true;}}

    //------------------------------------------------------------------------
    public List<ScRegKey>  	Keys {get; private set;}
    public List<string>			Groups {get; set;}
    public List<ViewRegKeyList>			Views {get; set;}

    //------------------------------------------------------------------------
    public ScRegKeys()
    {
      Groups = new List<string>();
      Keys = new List<ScRegKey>();
      Views = new List<ViewRegKeyList>();
    }

    //------------------------------------------------------------------------
    public override SdCmdTbl.Status Run()
    {
      Alvovio.Diag.Framework.Sql.TransactionBegin(Db);
      RegistryCollector reg = new RegistryCollector(Db);
      reg.DisplayProgress = true;

      // The sub-progress is reset to discrete mode with 100 steps and a label before any key is
      // collected.
      App.Current.ProgressSubItem.Reset(Progress.ModeType.Discrete, "Collecting Registry Entries", 100);

      foreach (ScRegKey key in Keys)
      {
        // AddRange appends, so a key's groups grow by the command's groups each time Run runs.
        key.Groups.AddRange(Groups);
        key.CollectKey(reg);
      }
      
      ObjectName name = new ObjectName(this);
      foreach (ViewRegKeyList v in Views)
      {
        v.Write(Db);
      }

      Alvovio.Diag.Framework.Sql.TransactionEnd(Db);
      // A key that cannot be read is stored as not existing, so the command itself is Ok.
      if (_CmdStatus == SdCmdTbl.Status.Running)
        _CmdStatus = SdCmdTbl.Status.Ok;
      return _CmdStatus;
    }
  }

	//--------------------------------------------------------------------------		
	public class ViewRegKey: SdvView
	{
		/// <summary>
		/// Filled by ScRegKey.CollectKey with the key path, after any expansion, just before this
		/// view is written.
		/// </summary>
		public string								RegPath	{get; set;}

		//------------------------------------------------------------------------
    public override object XmlObject { get { return this; } }

    public override string XmlAssembly { get { return "Registry.dll"; } }

    public override string DisplayedBy { get { return "SdvData.RegExp"; } }
      
		//------------------------------------------------------------------------
		public ViewRegKey()
		{
			// Source starts as a new ObjectName; ViewRegKeyList starts the same way and also gets
			// an empty Groups list.
			Source = new ObjectName();
		}
	}

	//--------------------------------------------------------------------------		
	public class ViewRegKeyList: SdvView
	{
		public List<string>			Groups {get; set;}

		//------------------------------------------------------------------------
    public override object XmlObject { get { return this; } }

    public override string XmlAssembly { get { return "Registry.dll"; } }

    public override string DisplayedBy { get { return "SdvData.RegKeyValueList"; } }

		//------------------------------------------------------------------------
		public ViewRegKeyList()
		{
			Groups = new List<string>();
			Source = new ObjectName();
		}
	}
}
