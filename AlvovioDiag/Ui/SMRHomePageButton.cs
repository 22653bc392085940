/*
 * Base for the home page's buttons. Each subclass supplies the title, info text, image and
 * optional check box, and handles click and close. The base keeps the ViewModel and, when the
 * second constructor is used, a GlobalSmr, which stays null otherwise. Handlers added to
 * CheckBoxUpdated run whenever OnCheckBoxUpdated is called.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Ui
{
  /// <summary>
  /// SMR home page button
  /// </summary>
  public abstract class SMRHomePageButton
  {
    #region fields
    private EventHandler _checkBoxUpdated;
    #endregion

    #region properties
    public abstract bool HasCheckBox { get; }
    public abstract bool IsCheckBoxChecked { get; set; }
    public abstract string CheckBoxText1 { get; }
    public abstract string CheckBoxText2 { get; }
    public abstract string ImageSource { get; }
    public abstract string Info { get; }
    public abstract string Title { get; }
    public SMRHomePageButton ButtonObject { get { return this; } }
    public ViewModel ViewModel { get; private set; }
    /// <summary>
    /// Returns a new empty list on each read unless a subclass overrides it.
    /// </summary>
    public virtual List<SmrItem> DisplayList { get { return new List<SmrItem>(); } }
    public GlobalSmr GlobalSmr { get; private set; }
    #endregion

    /// <summary>
    /// Undefined shares the value 0 with Home, so both names stand for the same page.
    /// </summary>
    public enum Page { Home = 0, ScanForRisk = 1, History = 2, Settings = 3, Undefined = Home }    

    #region constructors
    public SMRHomePageButton(ViewModel viewModel)
    {
      ViewModel = viewModel;
    }

    public SMRHomePageButton(ViewModel viewModel, GlobalSmr globalSmr) : this(viewModel) 
    {
      GlobalSmr = globalSmr;
    }
    #endregion

    #region events
    public event EventHandler CheckBoxUpdated
    {
      add
      {
        EventHandler prevHandler;
        EventHandler newHandler = _checkBoxUpdated;
        // This add needs no lock. The combined delegate is stored only if the field still holds
        // the value it was built from. Otherwise another add or remove got there first, and the
        // loop retries with the newer value.
        do
        {
          prevHandler = newHandler;
          EventHandler combinedHandler = (EventHandler)EventHandler.Combine(prevHandler, value);
          newHandler = System.Threading.Interlocked.CompareExchange(ref _checkBoxUpdated, combinedHandler, prevHandler);

        } while (newHandler != prevHandler);
      }
      remove
      {
        EventHandler prevHandler;
        EventHandler newHandler = _checkBoxUpdated;
        do
        {
          prevHandler = newHandler;
          // Remove uses the same retry loop, so a concurrent add is never overwritten.
          EventHandler removedHandler = (EventHandler) EventHandler.Remove(prevHandler, value);
          newHandler = System.Threading.Interlocked.CompareExchange(ref _checkBoxUpdated, removedHandler, prevHandler);
        } while (newHandler != prevHandler);
      }
    }

    public void OnCheckBoxUpdated()
    {
      if (_checkBoxUpdated != null)
      {
        // Raised with this button as the sender and null event args.
        _checkBoxUpdated(this, null);
      }
    }
    #endregion

    #region methods
    /// <summary>
    /// handle button click from Home Page
    /// </summary>
    public abstract void Clicked();

    /// <summary>
    /// Perform any close button actions
    /// </summary>
    public abstract void CloseButton();
    #endregion
  }
}
