/*
 * WCF contract for the to-do server: SentToDos uploads kiosk to-do items, and GetKioskToDoItems
 * returns items for a request that carries a list of to-do ids.
 */
using Garvifen.BusinessObjects.KioskApi.Contracts.Requests.ToDo;
using Garvifen.BusinessObjects.KioskToDo;
using System.Collections.Generic;
using System.ServiceModel;

namespace Garvifen.BusinessObjects.KioskApi.Contracts
{
    [ServiceContract]
    public interface IToDoService
    {
        [OperationContract]
        void SentToDos(UpdateToDosRequest request);

        [OperationContract]
        List<ToDoItem> GetKioskToDoItems(GetToDoRequest request);
    }
}
