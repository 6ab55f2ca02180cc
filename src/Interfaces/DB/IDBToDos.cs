using Garvifen.BusinessObjects.KioskToDo;
using System.Collections.Generic;

namespace Interfaces.DB
{
    public interface IDBToDos
    {
        List<ToDoItem> GetKioskToDos();
        List<ToDoItem> GetToDosToSend();
        void MarkKioskToDoAsSent(int toDoId);
        List<int> GetActiveKioskToDoIds();
        void UpsertKioskToDo(ToDoItem toDo);
    }
}
