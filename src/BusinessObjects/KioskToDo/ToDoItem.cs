namespace Garvifen.BusinessObjects.KioskToDo
{
    /// <summary>
    /// The same shape serves the service contract and the rows of the KioskToDos table.
    /// </summary>
    public class ToDoItem
    {
        public int ToDoId { get; set; }
        public string Text { get; set; }
        public bool IsDone { get; set; }
    }
}
