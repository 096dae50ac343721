/*
 * Declares a delegate type for methods that take one string and return nothing.
 */
namespace AtcSystemService
{
    public delegate void StringDelegate(string message);
}
