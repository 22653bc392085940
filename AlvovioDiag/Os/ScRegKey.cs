/*
 * Collects one registry key into the database through a RegistryCollector and tags what it stores
 * with the item's Groups. CollectKey first rewrites Key through ExpandFromReg when ExpandBy is
 * RegExpRd or RegExpSm. It then picks a mode from Collect: the key alone, the key with its values,
 * or the key's full contents. SystemView.Cmb runs the collection once for the Reg view and once
 * for the Wow view, and in the first two modes uids that are equal between the two views get their
 * groups only once. Collection errors are swallowed, and every entry in Views is then written with
 * RegPath set to the possibly expanded Key.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Os
{

  public class ScRegKey: ScriptItem
  {
    /// <summary>
    /// SubkeysAndValues shares the value 0x02 with SubKeys, so either name selects the SubKeys case
    /// in CollectKey.
    /// </summary>
    public enum CollectType
    {
      KeyOnly        = 0x00,
      KeyValues      = 0x01,
      SubKeys        = 0x02,
      SubkeysAndValues = SubKeys
    }

    public string					Key {get; set;}
    public List<string>		ExpandedPaths {get; set;}
    //------------------------------------------------------------------------
    public CollectType			Collect {get; set;}

    //------------------------------------------------------------------------
    public Expand.By ExpandBy {get; set;}
    
    //------------------------------------------------------------------------
    public SystemView SystemView {get; set;}

    //------------------------------------------------------------------------
    public List<string> Groups {get; set;}

		/// <summary>
		/// Views written after collection, each receiving the final Key as its RegPath.
		/// </summary>
		public List<ViewRegKey>		Views {get; set;}

		//------------------------------------------------------------------------
		public ScRegKey()
		{
      // The defaults are no expansion, the Reg view, key-only collection, and empty Groups and
      // Views lists.
      Groups = new List<string>();
      ExpandBy = Expand.By.None;
      SystemView = SystemView.Reg;
      Collect = CollectType.KeyOnly;
			Views = new List<ViewRegKey>();
		}

    //------------------------------------------------------------------------
    public ScRegKey(Expand.By expandBy, string key, CollectType collect):
      this(expandBy, key, collect, SystemView.Reg)
    {}

    //------------------------------------------------------------------------
    public ScRegKey(Expand.By expandBy, string keyPath, CollectType collect, SystemView view):
      this()
    {
      ExpandBy = expandBy;
      Key = keyPath;
      Collect = collect;
      SystemView = view;
    }

    //------------------------------------------------------------------------
    internal void CollectKey(RegistryCollector reg)
    {
      //----------------------------------------------------------------------
      // Expand key
      if ((ExpandBy == Expand.By.RegExpRd) ||
          (ExpandBy == Expand.By.RegExpSm))
      {
        // Key itself is overwritten with the expanded path, so the views written below see the
        // expanded form.
        Key = ExpandFromReg.Value(reg.Db, ExpandBy, Key);
      }
      //----------------------------------------------------------------------
      // Collect the registry key values
      switch (Collect)
      {
        //------------------------------------------------------------------
        case CollectType.KeyOnly:
          // Any exception from collecting or grouping is discarded, and control falls through to
          // the view writes after the switch.
          try
          {
            if (SystemView == SystemView.Cmb)
            {
              long ruid1, ruid2;
              ruid1 = reg.CollectKey(Key, SystemView.Reg);
              ruid2 = reg.CollectKey(Key, SystemView.Wow);
              AddKeyGroups(reg.Db, ruid1);
              // Both views can resolve to the same stored key; for example, ruid1 = ruid2 = 42
              // adds groups for 42 only once.
              if (ruid2 != ruid1)
                AddKeyGroups(reg.Db, ruid2);
            }
            else
            {
              AddKeyGroups(reg.Db, reg.CollectKey(Key, SystemView));
            }
          }catch(Exception){}
          break;
        //------------------------------------------------------------------
        case CollectType.KeyValues:
          try
          {
            if (SystemView == SystemView.Cmb)
            {
              long ruid1, ruid2;
              List<long> value_uids1, value_uids2;
              ruid1 = reg.CollectKeyValues(Key, SystemView.Reg, out value_uids1);
              ruid2 = reg.CollectKeyValues(Key, SystemView.Wow, out value_uids2);
              AddKeyGroups(reg.Db, ruid1);
              AddValueGroups(reg.Db, value_uids1);
              if (ruid1 != ruid2)
                AddKeyGroups(reg.Db, ruid2);
              // Drops Wow value uids that are already in the Reg list, so a value stored once for
              // both views gets its groups only once; value_uids2 is modified in place.
              value_uids2.RemoveAll((uid)=>(value_uids1.Contains(uid)));
              AddValueGroups(reg.Db, value_uids2);
            }
            else
            {
              List<long> value_uids;
              long ruid = reg.CollectKeyValues(Key, SystemView, out value_uids);
              AddKeyGroups(reg.Db, ruid);
              AddValueGroups(reg.Db, value_uids);
            }
          }
          catch (Exception)	{}
          break;
        //------------------------------------------------------------------
        case CollectType.SubKeys:
          // There is no try here because CollectFullKeyContents catches its own exceptions, so
          // with Cmb a failure in the Reg view still lets the Wow view be collected.
          if (SystemView == SystemView.Cmb)
          {
            CollectFullKeyContents(reg, SystemView.Reg);
            CollectFullKeyContents(reg, SystemView.Wow);
          }
          else
          {
            CollectFullKeyContents(reg, SystemView);
          }
          break;
      }
      // Runs even when collection above threw, since those exceptions were caught.
      foreach (ViewRegKey v in Views)
      {
        v.RegPath = Key;
        v.Write(reg.Db);
      }
    }


    //------------------------------------------------------------------------
    void CollectFullKeyContents(RegistryCollector reg, SystemView view)
    {
      try
      {
        List<long> keyUids, valueUids;
        reg.CollectFullKeyContents(Key, view, true, out keyUids, out valueUids);
        AddKeyGroups(reg.Db, keyUids);
        AddValueGroups(reg.Db, valueUids);
      }
      catch (Exception){}
    }

    //------------------------------------------------------------------------
    void AddKeyGroups(Db db, long uid)
    {
      // A uid of 0 from the collector adds no groups.
      if (uid != 0)
        SdGroupsTbl.AddGroupsForItem(db, SdGroupsTbl.ItemType.RegistryKey, uid, Groups);
    }

    //------------------------------------------------------------------------
    void AddKeyGroups(Db db, ICollection<long> uids)
    {
      foreach (long uid in uids)
        AddKeyGroups(db, uid);  
    }

    //------------------------------------------------------------------------
    void AddValueGroups(Db db, long uid)
    {
      if (uid != 0)
        SdGroupsTbl.AddGroupsForItem(db, SdGroupsTbl.ItemType.RegistryValue, uid, Groups);
    }

    //------------------------------------------------------------------------
    void AddValueGroups(Db db, ICollection<long> uids)
    {
      foreach (long uid in uids)
        AddValueGroups(db, uid);  
    }
  }
}
