using Garvifen.BusinessObjects.KioskApi.Contracts;
using Garvifen.BusinessObjects.KioskApi.Contracts.Requests.ToDo;
using Garvifen.BusinessObjects.KioskToDo;
using Interfaces.DB;
using Interfaces.KioskToDo;
using Interfaces.Modules;
using KioskToDo.DB;
using KioskToDo.Modules;
using KioskToDo.Sender;
using MySqlConnector;
using Stubs;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Utilities;
using Xunit;

namespace KioskToDo.Tests
{
    public class ToDoTests
    {
        private const string Address = "http://localhost:8734/ToDoService";
        private const string ConnectionString = "Server=localhost;Database=KioskToDo;User ID=kiosk;Password=kiosk;AutoEnlist=false";
        private static readonly ToDoServer _server = new ToDoServer(new string[0]);
        /// <summary>
        /// Not readonly: the unreachable-server test closes this host and stores a new one on the
        /// same address.
        /// </summary>
        private static ServiceHost _host = _server.Open(Address);
        private static readonly ConnectionManager _connectionManager = new ConnectionManager(Address);
        private static readonly ToDoDBManager _db = new ToDoDBManager(ConnectionString);
        private static readonly ToDoSender _toDoSender = new ToDoSender();

        static ToDoTests()
        {
            // Registered once, as Program does: the sender and the manager keep what they resolve.
            DependencyManager.Register<IDBToDos>(_db);
            DependencyManager.Register<IConnectionManager>(_connectionManager);
            DependencyManager.Register<IToDoSender>(_toDoSender);
        }

        /// <summary>
        /// Stopping the sender first keeps its background thread from syncing while table and
        /// server are emptied.
        /// </summary>
        public ToDoTests()
        {
            _toDoSender.Uninitialize();
            Sql("DELETE FROM KioskToDos");
            _server.ToDos.Clear();
            _toDoSender.Initialize();
        }

        [Fact]
        public void ForcedSyncUploadsPendingAndStoresServerToDos()
        {
            StorePending(1, "Local");
            _server.ToDos[2] = new ToDoItem { ToDoId = 2, Text = "Server" };
            _toDoSender.ForceSendToDosToServer();
            Assert.Equal("Local", _server.ToDos[1].Text);
            Assert.Empty(_db.GetToDosToSend());
            Assert.Equal(new[] { "Local", "Server" }, _db.GetKioskToDos().Select(x => x.Text));

            // A forced send while the background thread is inside its upload waits for it, and
            // does not upload the same to-do again.
            StorePending(1, "Local");
            var slow = new Slow();
            DependencyManager.Register<IConnectionManager>(slow);
            // A new sender is built after the swap, since the shared one keeps the connection
            // manager it resolved.
            var slowSender = new ToDoSender();
            slowSender.Initialize();
            // Entered fires inside the first upload, so the forced send starts while that upload
            // is still sleeping.
            slow.Entered.WaitOne(5000);
            slowSender.ForceSendToDosToServer();
            slowSender.Uninitialize();
            // Restored before asserting, so a failure leaves the shared manager registered.
            DependencyManager.Register<IConnectionManager>(_connectionManager);
            // Slow counts every SentToDos call, so 1 means the forced send made no second upload.
            Assert.Equal(1, slow.Uploads);
        }

        [Fact]
        public void BackgroundThreadSyncsAfterInitializeUntilUninitialize()
        {
            StorePending(1, "Local");
            _toDoSender.Initialize();
            Assert.True(SpinWait.SpinUntil(() => _server.ToDos.ContainsKey(1), 10000));
            _toDoSender.Uninitialize();
            Assert.False(_toDoSender.IsInitialized);
        }

        [Fact]
        public void ManagerListsStoredToDosAndReloadsThemAfterAChange()
        {
            _db.UpsertKioskToDo(new ToDoItem { ToDoId = 1, Text = "Stored" });
            var manager = new ToDoManager();
            Assert.Equal("Stored", manager.ToDoItems.Single().Text);
            Assert.Equal(1, manager.ToDoCount);
            var changed = new List<string>();
            manager.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            StorePending(1, "Changed");
            manager.SendToDosToServer();
            manager.UpdateToDos();
            Assert.Equal("Changed", _server.ToDos[1].Text);
            Assert.Equal("Changed", manager.ToDoItems.Single().Text);
            Assert.Equal(new[] { "ToDoItems", "ToDoCount" }, changed);
        }

        [Fact]
        public void PendingToDoStaysPendingWhileUnreachableOrOfflineAndGoesOutOnceBack()
        {
            // With the host closed the network is still up; the forced send must return without
            // throwing and leave the row unsent.
            _host.Close();
            StorePending(1, "Local");
            _toDoSender.ForceSendToDosToServer();
            Assert.Single(_db.GetToDosToSend());

            _host = _server.Open(Address);
            // Offline reports no network but hands out the live client, so only the IsConnected
            // check keeps the row back.
            DependencyManager.Register<IConnectionManager>(new Offline());
            var offlineSender = new ToDoSender();
            offlineSender.Initialize();
            offlineSender.ForceSendToDosToServer();
            offlineSender.Uninitialize();
            DependencyManager.Register<IConnectionManager>(_connectionManager);
            Assert.Single(_db.GetToDosToSend());
            Assert.Empty(_server.ToDos);

            _toDoSender.ForceSendToDosToServer();
            Assert.Empty(_db.GetToDosToSend());
            Assert.Equal("Local", _server.ToDos[1].Text);
        }

        private static void StorePending(int toDoId, string text)
        {
            _db.UpsertKioskToDo(new ToDoItem { ToDoId = toDoId, Text = text });
            Sql("UPDATE KioskToDos SET IsSent = 0");
        }

        private static void Sql(string sql)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        private class Offline: IConnectionManager
        {
            public bool IsConnected => false;

            public IToDoService ToDoService => _connectionManager.ToDoService;
        }

        private class Slow: IConnectionManager, IToDoService
        {
            public readonly ManualResetEvent Entered = new ManualResetEvent(false);
            public int Uploads;

            public bool IsConnected => true;

            public IToDoService ToDoService => this;

            public void SentToDos(UpdateToDosRequest request)
            {
                // Interlocked keeps the count exact across threads; only the call reaching 1
                // signals Entered and sleeps.
                if (Interlocked.Increment(ref Uploads) == 1)
                {
                    Entered.Set();
                    Thread.Sleep(1000);
                }
            }

            public List<ToDoItem> GetKioskToDoItems(GetToDoRequest request) => null;
        }
    }
}
