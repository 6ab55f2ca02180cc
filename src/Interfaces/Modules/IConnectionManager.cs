/*
 * Reports network availability and hands out the to-do service client.
 */
using Garvifen.BusinessObjects.KioskApi.Contracts;

namespace Interfaces.Modules
{
    public interface IConnectionManager
    {
        bool IsConnected { get; }
        IToDoService ToDoService { get; }
    }
}
