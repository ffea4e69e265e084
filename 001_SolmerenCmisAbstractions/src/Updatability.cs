/*
 * Four updatability values, ReadOnly through OnCreate, implicitly numbered 0 to 3.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum Updatability
    {
        ReadOnly,
        ReadWrite,
        WhenCheckedOut,
        OnCreate
    }
}
