/*
 * Keeps one shared instance of this properties subclass, which registers itself as the base
 * class's current properties.
 */
using System.Windows.Forms;


namespace Alvovio.Help.Ui2
{
  class UiProperties : Alvovio.Help.UI.UiProperties
  {
    static readonly UiProperties _Instance;

    static UiProperties(){ _Instance = new UiProperties(); }

    internal UiProperties()
    {
      // Each construction overwrites the base Current, so the static instance installs itself when
      // the type first initializes.
      Alvovio.Help.UI.UiProperties.Current = this;
    }

    public static UiProperties Current { get { return _Instance; } }

    public void Create()
    {
    }

  }
}
