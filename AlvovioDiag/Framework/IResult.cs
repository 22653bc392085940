namespace Alvovio.Diag.Framework
{
	/// <summary>
	/// Marks a class that holds a result text a product team defines for a report (see Status).
	/// </summary>
	public interface IResult
	{
	}
}
