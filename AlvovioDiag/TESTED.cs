/*
 * Data-free marker attribute that may be applied to classes, methods and properties.
 */
namespace Alvovio.Diag
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method | System.AttributeTargets.Property)]
    public class TESTED : System.Attribute
    {
        public TESTED()
        {
        }
    }
}
