/*
 * Declares an empty repository class with no members or behaviour.
 */
namespace DoNotSpy11.Repository
{
    class RegistrySettingRepository
    {
    }
}
