/*
 * Declares an empty public class with no members in the EPClientUi3 namespace.
 */
namespace EPClientUi3
{
    public class Class1
    {
    }
}
