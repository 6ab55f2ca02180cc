/*
 * Request for SentToDos, carrying the to-do items uploaded to the server.
 */
using Garvifen.BusinessObjects.KioskToDo;
using System.Collections.Generic;

namespace Garvifen.BusinessObjects.KioskApi.Contracts.Requests.ToDo
{
    public class UpdateToDosRequest
    {
        public List<ToDoItem> Items { get; set; }
    }
}
