/*
 * Contract for checking an ObjectId value, answering true or false.
 */
namespace Solmeren.Cmis.Abstractions.Bindings
{
    public interface ICmisIdValidator
    {
        bool Validate(ObjectId objectId);
    }
}
