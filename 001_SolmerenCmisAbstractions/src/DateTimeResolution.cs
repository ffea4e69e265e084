/*
 * The precision a date-time property definition keeps: year, date, or full time.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum DateTimeResolution
    {
        Year,
        Date,
        Time
    }
}
