/*
 * Three unfile options, Unfile, DeleteSingleFiled and Delete, implicitly numbered 0 to 2.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum UnfileObject
    {
        Unfile,
        DeleteSingleFiled,
        Delete
    }
}
