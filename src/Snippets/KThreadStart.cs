/*
 * Delegate type for a method that takes no arguments and returns nothing.
 */
namespace Snippets
{
    public delegate void KThreadStart();

}
