/*
 * Declares an empty service class with no members or behaviour.
 */
namespace DoNotSpy11.Service
{
    class TaskService
    {
    }
}
