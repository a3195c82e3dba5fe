/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace lib.utils
{
public delegate void BasicCallback();
}
