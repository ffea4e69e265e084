namespace Solmeren.Cmis.Abstractions
{
    public interface IChangeEvent
    {
    }
}
