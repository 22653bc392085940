using System;
using System.Collections.Generic;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
  /// <summary>
  /// Base class for a selectable filter setting with the number of files that match it
  /// </summary>
  public abstract class SmrItemFilter : UiPropertyChange
  {
    #region fields
    private bool _IsSelected;
    #endregion

    #region properties
    /// <summary>
    /// Is the filter setting selected
    /// </summary>
    public bool IsSelected
    {
      get
      {
        return _IsSelected;
      }

      set  
      {  
        _IsSelected = value;  
        OnPropertyChanged("IsSelected");  
      }      
    }
    /// <summary>
    /// Number of files that match this filter
    /// </summary>
    public int Count { get; set; }
    /// <summary>
    /// Name to display in the filter list
    /// </summary>
    public string DisplayName { get { return ToString(); } }
    #endregion

    #region constructors
    /// <summary>
    /// SmrItemFilter constructor
    /// </summary>
    public SmrItemFilter()
    {
      IsSelected = false;
      Count = 0;
    }
    #endregion
  }

  /// <summary>
  /// One filter per program type; its Count is how many scanned files have that type.
  /// </summary>
  public class SmrProgramTypeFilter : SmrItemFilter
  {
    #region properties
    /// <summary>
    /// SymDiag program type (scan_for_risk_program_type)
    /// </summary>
    public Smr.ProgramType ProgramType { get; set; }
    #endregion

    #region constructors

    /// <summary>
    /// SmrProgramTypeFilter constructor 
    /// </summary>
    /// <param name="type">scan for risk program type</param>
    public SmrProgramTypeFilter(Smr.ProgramType type)
    {
      ProgramType = type;
    }
    #endregion

    #region methods
    /// <summary>
    /// ToString override
    /// </summary>
    /// <returns>text representation of the program type</returns>
    public override string ToString()
    {
      return Smr.Convert(ProgramType);
    }
    #endregion
  }

  public class SmrResultFilter : SmrItemFilter
  {
    #region properties
    /// <summary>
    /// file result status type
    /// </summary>
    public SmrLpFileTbl.StatusType Result { get; set; }
    #endregion

    #region constructors
    /// <summary>
    /// SmrResultFilter constructor 
    /// </summary>
    /// <param name="type">Result status type of the file</param>
    public SmrResultFilter(SmrLpFileTbl.StatusType type)
    {
      Result = type;
    }

    /// <summary>
    /// SmrResultFilter constructor 
    /// </summary>
    /// <param name="type">Result status type of the file</param>
    /// <param name="isSelected">Is the filter selected?</param>
    public SmrResultFilter(SmrLpFileTbl.StatusType type, bool isSelected):
      this(type)
    {
      IsSelected = isSelected;
    }
    #endregion

    #region methods
    /// <summary>
    /// ToString override
    /// </summary>
    /// <returns>text representation of the result status type</returns>
    public override string ToString()
    {
      return SmrItem.ConvertStatusType(Result);
    }
    #endregion
  }

  /// <summary>
  /// Holds the program, result and score filter state for the file list, with per-filter counts
  /// taken from SmrLpFileTbl.
  /// </summary>
  public class SmrItemFilters
  {
    #region properties
    /// <summary>
    /// List of scan for risk program filters
    /// </summary>
    public List<SmrProgramTypeFilter> ProgramFilterList { get; set; }
    /// <summary>
    /// List of result filters
    /// </summary>
    public List<SmrResultFilter> ResultFilterList { get; set; }
    /// <summary>
    /// Should all files be displayed
    /// </summary>
    public bool AllFiles { get; set; }    
    /// <summary>
    /// Should only files that match the specified name be displayed. (Containing pattern matching)
    /// </summary>
    public string FileNameFilter { get; set; }
    /// <summary>
    /// Are all the radio "score" settings checked
    /// </summary>
    public bool IsAllChecked { get; set; }
    /// <summary>
    /// Are the score values in the "between" range checked. 
    /// </summary>
    public bool IsBetweenChecked { get; set; }
    /// <summary>
    /// Minimum score value
    /// </summary>
    public int ScoreMin {get; set;}
    /// <summary>
    /// Maximum score value
    /// </summary>
    public int ScoreMax { get; set; }
    #endregion

    #region constructors
    /// <summary>
    /// SmrItemFilters constructor
    /// </summary>
    public SmrItemFilters()
    {
      IsAllChecked = true;
      IsBetweenChecked = false;
      ProgramFilterList = CreateSmrProgramTypeFilterList();
      ResultFilterList = CreateSmrResultFilterList();
    }
    #endregion
       
    #region SetMinMax
    /// <summary>
    /// Set ScoreMin and ScoreMax from the scores in the SmrLpFileTbl
    /// </summary>
    public void SetMinMax() 
    {
      using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
      {
        // Both values come from the score_lth column; on an empty table or a failed query they are
        // 0.
        ScoreMin = GetMinMax(db, "min");
        ScoreMax = GetMinMax(db, "max");
      }
    }

    /// <summary>
    /// Get the min or max score in the SmrLpFileTbl
    /// </summary>
    /// <param name="db">database object</param>
    /// <param name="operation">min or max</param>
    /// <returns>the min or max score, 0 on error</returns>
    private int GetMinMax(Db db, string operation)
    {
      try
      {
        // operation is put straight into the SQL text, so only "min" or "max" go here.
        return Sql.ExecuteScalar<int>(db, String.Format("select {0}(score_lth) from SmrLpFileTbl", operation));
      }
      catch (Exception)
      {
      }

      return 0;
    }
    #endregion

    #region ResetFilterCounts
    /// <summary>
    /// Set Count = 0 for all objects in ProgramFilterList and ResultFilterList
    /// </summary>
    public void ResetFilterCounts()
    {
      foreach (var programFilter in ProgramFilterList)
      {
        programFilter.Count = 0;
      }

      foreach (var resultFilter in ResultFilterList)
      {
        resultFilter.Count = 0;
      }
    }
    #endregion

    #region AddFilterCounts
    /// <summary>
    /// Increment the count for the programType and resultType filters (if the filter exists)
    /// </summary>
    /// <param name="programType">scan for risk program type</param>
    /// <param name="resultType">scan for risk result type</param>
    public void AddFilterCounts(Smr.ProgramType programType, SmrLpFileTbl.StatusType resultType)
    {
      var programFilter = ProgramFilterList.Find(p => p.ProgramType == programType);
      if (programFilter != null)
      {
        programFilter.Count++;
      }

      //combine Submitted and Unverified results
      if (resultType == SmrLpFileTbl.StatusType.Submitted)
      {
        resultType = SmrLpFileTbl.StatusType.Unverified;
      }

      // Statuses with no filter in the list are skipped, so the counts do not include them.
      var resultFilter = ResultFilterList.Find(p => p.Result == resultType);
      if (resultFilter != null)
      {
        resultFilter.Count++;
      }
    }
    #endregion

    #region SetLpFilters
    /// <summary>
    /// Set the filter counts from the database tables
    /// </summary>
    public void SetLpFilters()
    {
      // Counts are cleared first so that calling this again rebuilds them rather than adding to
      // them.
      ResetFilterCounts();

      using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
      {
        //get the information from the object table
        foreach (var smrLpFile in SmrLpFile.LookupList(db))
        {
          AddFilterCounts(smrLpFile.FileType, smrLpFile.Status);
        }
      }     
    }
    #endregion

    #region IsSmrProgramDisplayed
    /// <summary>
    /// Check to see if the combination of programType and resultType should be displayed
    /// </summary>
    /// <param name="programType">scan for risk program type</param>
    /// <param name="resultType">scan for risk result type</param>
    /// <returns>true if both the program filter and the result filter are selected</returns>
    public bool IsSmrProgramDisplayed(Smr.ProgramType programType, SmrLpFileTbl.StatusType resultType)
    {
      //combine Submitted and Unverified results
      if (resultType == SmrLpFileTbl.StatusType.Submitted)
      {
        resultType = SmrLpFileTbl.StatusType.Unverified;
      }

      var programFilter = ProgramFilterList.Find(p => p.ProgramType == programType);
      // Find returns null for a type with no filter, which would throw here;
      // CreateSmrProgramTypeFilterList adds a filter for every ProgramType.
      if (!programFilter.IsSelected)
      {
        return false;
      }

      var resultFilter = ResultFilterList.Find(p => p.Result == resultType);
      // Only Suspicious, Unverified and Infected have filters; any other status makes Find return
      // null here, and such files are not displayed.
      if (resultFilter == null || !resultFilter.IsSelected)
      {
        return false;
      }

      return true;
    }
    #endregion

    #region create filters
    /// <summary>
    /// creates a SmrProgramTypeFilter list with IsSelected=true for each ProgramType 
    /// </summary>
    /// <returns>new SmrProgramTypeFilter list</returns>
    public static List <SmrProgramTypeFilter> CreateSmrProgramTypeFilterList()
    {
      List <SmrProgramTypeFilter> spfl = new List<SmrProgramTypeFilter>();
      var programList = Enum.GetNames(typeof(Smr.ProgramType));
      // Sorted by enum name so the list appears alphabetically, not in enum value order.
      Array.Sort(programList);
      foreach (var program in programList)
      {
        var pf = new SmrProgramTypeFilter(SdConvert.GetEnumItem<Smr.ProgramType>(program));
        pf.IsSelected = true;
        spfl.Add(pf);
      }
      return spfl;
    }

    /// <summary>
    /// creates a SmrResultFilter list; the suspicious and unverified filters are selected
    /// </summary>
    /// <returns>new SmrResultFilter list</returns>
    public static List<SmrResultFilter> CreateSmrResultFilterList()
    {
      // Infected starts unselected, so by default only Suspicious and Unverified files are shown.
      List<SmrResultFilter> srfl = new List<SmrResultFilter>()
      {
        new SmrResultFilter(SmrLpFileTbl.StatusType.Suspicious, true),
        new SmrResultFilter(SmrLpFileTbl.StatusType.Unverified, true),
        new SmrResultFilter(SmrLpFileTbl.StatusType.Infected)
      };

      return srfl;
    }
    #endregion

    /// <summary>
    /// Check to see if all the filters are selected
    /// </summary>
    /// <param name="list">List to check</param>
    /// <returns>true if all filters are selected, false if any are not selected</returns>
    public static bool AreAllSelected(List<SmrItemFilter> list)
    {
      // An empty list counts as all selected.
      if (list.Find(p => p.IsSelected==false) != null)
      {
        return false;
      }

      return true;
    }
  }
}
