/*
 * Declares a single Init call that hands an implementer its ObjectName source.
 */
namespace Alvovio.Diag.Framework
{
	public interface IPlugin
	{
		void Init(ObjectName source);
	}	
}
