/*
 * Request for GetKioskToDoItems, carrying a list of to-do ids.
 */
using System.Collections.Generic;

namespace Garvifen.BusinessObjects.KioskApi.Contracts.Requests.ToDo
{
    public class GetToDoRequest
    {
        public List<int> AvailiablesToDos { get; set; }
    }
}
