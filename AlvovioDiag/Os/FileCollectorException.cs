using System;

namespace Alvovio.Diag.Os
{
  /// <summary>
  /// A file or directory path that the file collector cannot resolve (for example a path that is
  /// not absolute). The collector turns it into a UID of 0 and goes on with the next item.
  /// </summary>
  public class FileCollectorException : Exception
  {
    public FileCollectorException(string reason, string path) : base(reason + ": " + path)
    {
      Path = path;
    }

    public string Path { get; private set; }
  }
}
