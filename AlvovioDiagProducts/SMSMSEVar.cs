namespace Alvovio.Diag.Products
{
  /// <summary>
  /// Class SMSMSEVar contains constant variable names this is a proudct will share with other products, 
  /// namely FsScan.
  /// </summary>
  public static class SMSMSEVar
  {
    /// <summary>
    /// A nested class to contain folder variable.
    /// </summary>
    public static class Folder
    {
      /// <summary>
      /// A enviroment variable for SMSMSE installed folder.
      /// </summary>
      public const string Install = "SMSMSE.Folder.Install";
      /// <summary>
      /// Variable name for the Cmaf folder, shared with other products in the same way as Install.
      /// </summary>
      public const string Cmaf = "SMSMSE.Folder.Cmaf";
    }
  }
}
