/*
 * Kiosk to-dos as a bindable list with a count, plus calls to upload changes and refresh.
 */
using Garvifen.BusinessObjects.KioskToDo;
using System.ComponentModel;

namespace Interfaces.KioskToDo
{
    public interface IToDoManager
    {
        BindingList<ToDoItem> ToDoItems { get; }
        int ToDoCount { get; }
        void UpdateToDos();
        void SendToDosToServer();
    }
}
