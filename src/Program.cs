/*
 * Console entry point for the kiosk to-do client. It registers the database manager, connection
 * manager and sender before anything resolves them, starts the sender and prints the list; each
 * empty input line uploads pending to-dos, reloads and reprints, and the loop ends on q or end of
 * input, after which the sender is stopped.
 */
using Interfaces.DB;
using Interfaces.KioskToDo;
using Interfaces.Modules;
using KioskToDo.DB;
using KioskToDo.Modules;
using KioskToDo.Sender;
using log4net.Config;
using System;
using System.Configuration;
using Utilities;

namespace KioskToDo
{
    public class Program
    {
        public static void Main()
        {
            BasicConfigurator.Configure();
            // A missing "KioskToDo" connection string gives null here, so reading ConnectionString
            // throws at startup.
            DependencyManager.Register<IDBToDos>(new ToDoDBManager(ConfigurationManager.ConnectionStrings["KioskToDo"].ConnectionString));
            DependencyManager.Register<IConnectionManager>(new ConnectionManager(ConfigurationManager.AppSettings["ToDoServiceAddress"]));
            var toDoSender = new ToDoSender();
            DependencyManager.Register<IToDoSender>(toDoSender);
            // ForceSendToDosToServer, which the manager calls, needs the events that Initialize creates.
            toDoSender.Initialize();

            IToDoManager toDoManager = new ToDoManager();
            Print(toDoManager);
            string line;
            while ((line = Console.ReadLine()) != null && line != "q")
            {
                // Any other non-empty line is ignored.
                if (line == "")
                {
                    toDoManager.SendToDosToServer();
                    toDoManager.UpdateToDos();
                    Print(toDoManager);
                }
            }
            toDoSender.Uninitialize();
        }

        private static void Print(IToDoManager toDoManager)
        {
            Console.WriteLine($"To-dos: {toDoManager.ToDoCount}");
            foreach (var toDo in toDoManager.ToDoItems)
            {
                Console.WriteLine($"{toDo.ToDoId} [{(toDo.IsDone ? "x" : " ")}] {toDo.Text}");
            }
        }
    }
}
