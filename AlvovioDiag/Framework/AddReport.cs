using Alvovio.Diag.Tables;
using System.Reflection;

namespace Alvovio.Diag.Framework
{
  public class AddReport : ScriptCmd
  {
    // Assembly of resource
    // Null defaults to current executing assembly
    public string ResourceFile { get; set; }

    // Name in assembly
    public string ResourceName { get; set; }

    /// <summary>
    /// This command does no work of its own. It always finishes as Done once the running status has
    /// been granted.
    /// </summary>
    public override SdCmdTbl.Status Run()
    {
      return SdCmdTbl.Status.Done;
    }

  }
}
