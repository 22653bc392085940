/*
 * Gathers the text-file records that share one file into a single object holding that file's entry
 * and the distinct product, description and misc values, each also offered as joined text. Lookup
 * builds one object from the records of a given file UID. LookupAll loads every record, lists each
 * distinct UID in first-seen order, then rescans the full list once per UID to build one collected
 * object each.
 */
using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Os
{
  public class CollectedTextFileInfo
  {
    private CollectedTextFileInfo(List<TextFileInfo> entries)
    {
      Products = new List<string>();
      Descriptions = new List<string>();
      Misc = new List<string>();

      foreach (TextFileInfo entry in entries)
      {
        // Overwritten on each pass, so it ends as the last record's entry; with no records it
        // stays null and every list stays empty.
        FileEntry = entry.FileEntry;

        // Contains keeps first-seen order and drops repeats, so products "A", "B", "A" leave
        // Products as "A", "B".
        if (!Products.Contains(entry.Product))
        {
          Products.Add(entry.Product);
        }

        if (!Descriptions.Contains(entry.Description))
        {
          Descriptions.Add(entry.Description);
        }

        if (!Misc.Contains(entry.Misc))
        {
          Misc.Add(entry.Misc);
        }
      }
    }

    public FileInfo FileEntry { get; private set; }
    public List<string> Products { get; private set; }
    public string ProductsText { get { return SdConvert.FromList(Products, ", "); } }
    public List<string> Descriptions { get; private set; }
    public string DescriptionsText { get { return SdConvert.FromList(Descriptions, "; "); } }
    public List<string> Misc { get; private set; }
    public string MiscText { get { return SdConvert.FromList(Misc, "; "); } }

    public static CollectedTextFileInfo Lookup(Db db, long uid)
    {
      // A UID of zero makes TextFileInfo.Lookup throw, so the orphan group is reachable only
      // through LookupAll.
      List<TextFileInfo> entries = TextFileInfo.Lookup(db, uid);
      return new CollectedTextFileInfo(entries);
    }

    //
    // This assumes the TextFileInfo's have been put in ascending order sorted
    // by the UID
    //
    public static ICollection<CollectedTextFileInfo> LookupAll(Db db)
    {
      ICollection<TextFileInfo> entries = TextFileInfo.LookupAll(db);
      List<long> uids = new List<long>();

      foreach (TextFileInfo tfi in entries)
      {
        // Records with no file entry count as UID 0, the orphan group.
        long uid = (tfi.FileEntry == null) ? 0 : tfi.FileEntry.UID;
        if (!uids.Contains(uid))
        {
          uids.Add(uid);
        }
      }

      List<CollectedTextFileInfo> collectedEntries = new List<CollectedTextFileInfo>();
      List<TextFileInfo> tfiForEntry = new List<TextFileInfo>();

      // Sweep through the UIDs in the ascending order so the output appears in ascending order
      foreach (long fileUID in uids)
      {
        // Accumulate the entry list for this UID
        tfiForEntry.Clear();
        foreach (TextFileInfo tfi in entries)
        {
          if (tfi.FileEntry == null)
          {
            // The UID=0 is the orphan group
            if (fileUID == 0)
            {
              tfiForEntry.Add(tfi);
            }
          }
          else if (tfi.FileEntry.UID == fileUID)
          {
            tfiForEntry.Add(tfi);
          }
        }
        // The constructor copies values out and does not hold the list, so tfiForEntry can be
        // cleared and reused.
        collectedEntries.Add(new CollectedTextFileInfo(tfiForEntry));
      }

      return collectedEntries;
    }
  }
}
