// A stand-in for the KioskApi server, which this machine can't have: it serves IToDoService over
// BasicHttpBinding on the address given as the first argument and keeps its to-dos in memory.
using Garvifen.BusinessObjects.KioskApi.Contracts;
using Garvifen.BusinessObjects.KioskApi.Contracts.Requests.ToDo;
using Garvifen.BusinessObjects.KioskToDo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ToDoServer: IToDoService
    {
        public readonly Dictionary<int, ToDoItem> ToDos = new Dictionary<int, ToDoItem>();

        public ToDoServer(IEnumerable<string> texts)
        {
            foreach (var text in texts)
            {
                ToDos[ToDos.Count + 1] = new ToDoItem { ToDoId = ToDos.Count + 1, Text = text };
            }
        }

        public List<ToDoItem> GetKioskToDoItems(GetToDoRequest request)
        {
            lock (ToDos)
            {
                return ToDos.Values.Where(x => !x.IsDone && !request.AvailiablesToDos.Contains(x.ToDoId)).ToList();
            }
        }

        public void SentToDos(UpdateToDosRequest request)
        {
            lock (ToDos)
            {
                foreach (var toDo in request.Items)
                {
                    ToDos[toDo.ToDoId] = toDo;
                    Console.WriteLine($"Received to-do {toDo.ToDoId} [{(toDo.IsDone ? "x" : " ")}] {toDo.Text}");
                }
            }
        }

        public ServiceHost Open(string address)
        {
            var host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IToDoService), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            new ToDoServer(args.Skip(1)).Open(args[0]);
            Console.WriteLine($"ToDoServer stand-in listening on {args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
