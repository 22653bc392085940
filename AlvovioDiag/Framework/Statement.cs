namespace Alvovio.Diag.Framework
{
  /// <summary>
  /// This exists because we will add support for GiN line comments (in addition to Object Datamodels comments)
  /// </summary>
  public abstract class Statement : CmdNode, IStatement
  {
    /// <summary>
    /// Subclasses put the work here. Execute only forwards to it.
    /// </summary>
    public abstract object OnExecute();

    protected Statement() { }
    protected Statement(INode parent) : base(parent) { }

    public object Execute()
    {
      return OnExecute();
    }

  }
}
