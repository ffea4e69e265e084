/*
 * The bit width of decimal values that a property definition declares.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum DecimalPrecision
    {
        Bit32,
        Bit64
    }
}
