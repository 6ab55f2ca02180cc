using Garvifen.BusinessObjects.KioskToDo;
using Interfaces.DB;
using MySqlConnector;
using System.Collections.Generic;
using System.Data;

namespace KioskToDo.DB
{
    public class ToDoDBManager: IDBToDos
    {
        private readonly string _connectionString;

        public ToDoDBManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        public List<ToDoItem> GetKioskToDos() => ReadToDos("");

        public List<ToDoItem> GetToDosToSend() => ReadToDos("WHERE IsSent = 0");

        public void MarkKioskToDoAsSent(int toDoId)
        {
            Query("UPDATE KioskToDos SET IsSent = 1 WHERE ToDoId = @p0", toDoId).Dispose();
        }

        public List<int> GetActiveKioskToDoIds()
        {
            var ids = new List<int>();
            using (var reader = Query("SELECT ToDoId FROM KioskToDos WHERE IsDone = 0"))
            {
                while (reader.Read())
                {
                    ids.Add(reader.GetInt32(0));
                }
            }
            return ids;
        }

        public void UpsertKioskToDo(ToDoItem toDo)
        {
            // A to-do from the server is stored as sent, so it is not uploaded back.
            Query("INSERT INTO KioskToDos (ToDoId, Text, IsDone, IsSent) VALUES (@p0, @p1, @p2, 1) " +
                "ON DUPLICATE KEY UPDATE Text = @p1, IsDone = @p2, IsSent = 1", toDo.ToDoId, toDo.Text, toDo.IsDone).Dispose();
        }

        private List<ToDoItem> ReadToDos(string where)
        {
            var toDos = new List<ToDoItem>();
            using (var reader = Query("SELECT ToDoId, Text, IsDone FROM KioskToDos " + where + " ORDER BY ToDoId"))
            {
                while (reader.Read())
                {
                    toDos.Add(new ToDoItem { ToDoId = reader.GetInt32(0), Text = reader.GetString(1), IsDone = reader.GetBoolean(2) });
                }
            }
            return toDos;
        }

        private MySqlDataReader Query(string sql, params object[] values)
        {
            var connection = new MySqlConnection(_connectionString);
            connection.Open();
            var command = new MySqlCommand(sql, connection);
            for (var i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }
    }
}
