/*
 * Keeps to-do items in step between the local database and the server from a background thread.
 * Initialize starts a loop that wakes every 10 seconds and, under a shared lock, runs SendAll.
 * SendAll first pushes unsent items, then pulls the server's items into the database. A shared
 * next-connect time gates both steps: it moves an hour ahead after full success, or a short
 * backoff ahead after a failure. ForceSendToDosToServer runs the same pass at once on the caller's
 * thread, and Uninitialize ends the loop and waits for it.
 */
using Interfaces;
using Interfaces.DB;
using Interfaces.KioskToDo;
using log4net;
using Garvifen.BusinessObjects.Enums;
using Garvifen.BusinessObjects.Exceptions;
using Garvifen.BusinessObjects.KioskApi.Contracts.Requests.ToDo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Utilities;

namespace KioskToDo.Sender
{
    public class ToDoSender: IToDoSender, IInitializable
    {
        private static IDBToDos _toDoDBManager;
        private static readonly ILog _log = LogManager.GetLogger("ToDoSender");

        private TimeSpan _sendInterval = TimeSpan.FromHours(1);
        private TimeSpan _senderEventInterval = TimeSpan.FromSeconds(10);
        private Interfaces.Modules.IConnectionManager connectionManager;
        private Thread senderThread;
        private ManualResetEvent senderEvent;
        private ManualResetEvent forceSenderEvent;
        /// <summary>
        /// Earliest time Execute may contact the server; written at loop start, by SendAll after
        /// success, by Execute's backoff and by a forced send.
        /// </summary>
        private DateTime _nextConnectDate;
        private readonly object _sendLock = new object();

        public InitializePriority InitPriority => (InitializePriority)999;

        public bool IsInitialized { get; private set; }

        protected IDBToDos ToDoDBManager => _toDoDBManager ?? (_toDoDBManager = DependencyManager.Resolve<IDBToDos>());
        public Interfaces.Modules.IConnectionManager ConnectionManager => connectionManager ?? (connectionManager = DependencyManager.Resolve<Interfaces.Modules.IConnectionManager>());

        public bool Initialize()
        {   
            _log.Info("Ініціалізація модуля ToDoSender...");

            if (IsInitialized)
            {
                _log.Info("Модуль ToDoSender вже було ініціалізовано.");
                // A repeat call first stops the running thread and closes its events before new
                // ones are created.
                Uninitialize();
            }

            try
            {
                senderEvent = new ManualResetEvent(false);
                // Starts set, which lets the background loop send. ForceSendToDosToServer clears
                // it during a forced send; _sendLock keeps the two sends from overlapping.
                forceSenderEvent = new ManualResetEvent(true);
                senderThread = new Thread(ToDoSenderThread) { Name = "ToDoSender" };
                senderThread.SetApartmentState(ApartmentState.STA);
                senderThread.Start();
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
            }
            IsInitialized = true;
            _log.Info("Инициализация модуля выполнена");
            return true;
        }

        public void Uninitialize()
        {
            _log.Info("Деініціалізація модуля ToDoSender...");
            try
            {
                if (IsInitialized)
                {
                    // Setting senderEvent makes the loop's timed wait return true, which ends the
                    // do-while after the current pass.
                    senderEvent.Set();
                    forceSenderEvent.Set();
                    if (senderThread != null && senderThread.IsAlive)
                    {
                        // Join comes before Close so the thread never waits on a closed handle; it
                        // also waits for any SendAll already running.
                        senderThread.Join();
                    }

                    senderEvent.Close();
                    forceSenderEvent.Close();

                    IsInitialized = false;
                    _log.Info("Деініціалізація модуля ToDoSender виконана.");
                }
                else
                {
                    _log.Info("Модуль ToDoSender не був ініціалізований");
                }
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
            }
        }

        private void ToDoSenderThread()
        {
            // Starting at now lets the first pass contact the server as soon as a connection
            // exists.
            _nextConnectDate = DateTime.Now;
            // Each pass sends only while forceSenderEvent is set, then waits up to
            // _senderEventInterval and leaves once senderEvent is set. After a success, Execute's
            // date check makes most 10-second wakes do nothing for an hour.
            do
            {
                lock (_sendLock)
                {
                    if (forceSenderEvent.WaitOne(0))
                    {
                        SendAll();
                    }
                }
            } while (!senderEvent.WaitOne(_senderEventInterval, false));
        }

        private void SendAll()
        {
            // The list initializer runs both Execute calls in order with no short-circuit. A
            // failed SendToDos moves _nextConnectDate ahead, so UpdateToDoList's gate then returns
            // false. For example, a CommunicationException sets it 10 s ahead and both steps wait
            // for a later pass. Only when both return true is the next contact an hour away.
            if (new List<bool> { Execute(SendToDos), Execute(UpdateToDoList) }.All(x => x))
            {
                _nextConnectDate = DateTime.Now + _sendInterval;
            }
        }

        private bool Execute(Action sendAction)
        {
            // When offline or not yet due it returns false without touching _nextConnectDate, so
            // skipped passes add no backoff.
            if (ConnectionManager.IsConnected && _nextConnectDate <= DateTime.Now)
            {
                try
                {
                    // Backoff on failure: status-code errors retry after one minute, communication
                    // failures after 10 seconds, any other exception after one minute.
                    sendAction?.Invoke();
                }
                catch (StatusCodeException e)
                {
                    _log.Error(e.Message);
                    _nextConnectDate = DateTime.Now.AddMinutes(1);
                    return false;
                }
                catch (CommunicationException e)
                {
                    _log.Info("Отправка данных неуспешна, повтор через 10 секунд", e.InnerException);
                    _nextConnectDate = DateTime.Now.AddSeconds(10);
                    return false;
                }
                catch (Exception e)
                {
                    _log.Error(e.Message);
                    _nextConnectDate = DateTime.Now.AddMinutes(1);
                    return false;
                }
                return true;
            }
            return false;
        }

        public void SendToDos()
        {
            var toDosToSend = ToDoDBManager.GetToDosToSend();

            // With nothing to send, the step counts as a success without any request.
            if(toDosToSend.Count == 0)
            {
                return;
            }

            var request = new UpdateToDosRequest()
            {
                Items = toDosToSend,
            };
            ConnectionManager.ToDoService.SentToDos(request);

            // Items are marked sent only after SentToDos returns; if it throws, none are marked
            // and the same items are picked up on a later pass.
            foreach (var kioskToDo in toDosToSend)
            {
                ToDoDBManager.MarkKioskToDoAsSent(kioskToDo.ToDoId);
            }
        }

        public void UpdateToDoList()
        {
            // The server gets the active ids and returns items to upsert one by one; a null or
            // empty reply leaves the database unchanged.
            var toDoIds = ToDoDBManager.GetActiveKioskToDoIds();
            var request = new GetToDoRequest()
            {
                AvailiablesToDos = toDoIds
            };
            var toDos = ConnectionManager.ToDoService.GetKioskToDoItems(request);
            if (toDos == null || toDos.Count == 0)
            {
                return;
            }
            foreach (var toDo in toDos)
            {
                ToDoDBManager.UpsertKioskToDo(toDo);
            }
        }

        public void ForceSendToDosToServer()
        {
            try
            {
                // Waits for a send that the background loop has already begun.
                lock (_sendLock)
                {
                    forceSenderEvent.Reset();
                    // Resetting the next-connect time bypasses the hourly wait and any backoff, so
                    // this pass contacts the server now if connected.
                    _nextConnectDate = DateTime.Now;
                    _log.Info("Force send to dos to server...");
                    SendAll();
                }
            }
            finally
            {
                // Set in finally so a failed forced send cannot leave the background loop unable
                // to send.
                forceSenderEvent.Set();
            }
        }

        
    }
}
