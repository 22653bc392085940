/*
 * Kinds of executable a file may be classified as, zero meaning none.
 */
namespace Alvovio.Diag.Os
{
  //
  // Type of file.
  //
  public enum ExecutableFileType
  {
    NotExecutable = 0,
    DosExecutableMZ = 1,
    DosExecutableNE = 2,
    WindowsConsoleOrBatch = 3,
    WindowsExecutablePE = 4,
  }
}
