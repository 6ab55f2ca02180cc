/*
 * Exposes the kiosk's to-do items as a bindable list read from the local database, raising change
 * notices for the list and its count. Loading first runs a forced server sync through the resolved
 * IToDoSender, then rebuilds the list from the database, so the list reflects whatever that sync
 * stored.
 */
using Interfaces;
using Interfaces.DB;
using Interfaces.KioskToDo;
using Garvifen.BusinessObjects.KioskToDo;
using System.ComponentModel;
using Utilities;

namespace KioskToDo
{
    public class ToDoManager: IToDoManager, INotifyPropertyChanged
    {
        private static IDBToDos _toDoDBManager;
        /// <summary>
        /// Static lazy resolution, so all instances share one database manager and one sender.
        /// </summary>
        public static IDBToDos ToDoDBManager => _toDoDBManager ?? (_toDoDBManager = DependencyManager.Resolve<IDBToDos>());

        private static IToDoSender _toDoSender;
        public static IToDoSender ToDoSender => _toDoSender ?? (_toDoSender = DependencyManager.Resolve<IToDoSender>());

        public BindingList<ToDoItem> ToDoItems { get; private set; }
        
        public int ToDoCount => ToDoItems.Count;

        public ToDoManager()
        {
            ToDoItems = new BindingList<ToDoItem>();
            ToDoItems.ListChanged += ToDoItemsChanged;
            // Construction blocks on a forced server sync before the list is filled.
            LoadToDos();
        }

        public void UpdateToDos()
        {
            Run.OnUiThread(null, () => {
                ToDoItems.Clear();
                var toDos = ToDoDBManager.GetKioskToDos();
                foreach (var toDo in toDos)
                {
                    ToDoItems.Add(toDo);
                }
                NotifyProps();
            });
        }

        public void LoadToDos()
        {
            ToDoSender.ForceSendToDosToServer();
            UpdateToDos();
        }

        public void SendToDosToServer()
        {
            ToDoSender.ForceSendToDosToServer();
        }

        private void ToDoItemsChanged(object sender, ListChangedEventArgs e)
        {
        }

        private void NotifyProps()
        {
            NotifyPropertyChanged("ToDoItems");
            NotifyPropertyChanged("ToDoCount");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
