/*
 * Lets callers run a to-do upload now instead of waiting for the background sync.
 */
namespace Interfaces.KioskToDo
{
    public interface IToDoSender
    {
        void ForceSendToDosToServer();
    }
}
