/*
 * Keeps kiosk to-dos in the MySQL table KioskToDos, where IsSent = 0 marks local changes not yet
 * uploaded and MarkKioskToDoAsSent sets it to 1. Every method goes through Query, which opens a
 * fresh connection and runs one parameterised statement; reads map rows through Read, while writes
 * dispose the returned reader at once.
 */
using Garvifen.BusinessObjects.KioskToDo;
using Interfaces.DB;
using MySqlConnector;
using System;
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
            // The statement runs inside ExecuteReader; Dispose then closes the connection, because
            // Query opened the reader with CloseConnection.
            Query("UPDATE KioskToDos SET IsSent = 1 WHERE ToDoId = @p0", toDoId).Dispose();
        }

        public List<int> GetActiveKioskToDoIds() => Read("SELECT ToDoId FROM KioskToDos WHERE IsDone = 0", reader => reader.GetInt32(0));

        public void UpsertKioskToDo(ToDoItem toDo)
        {
            // A to-do from the server is stored as sent, so it is not uploaded back.
            Query("INSERT INTO KioskToDos (ToDoId, Text, IsDone, IsSent) VALUES (@p0, @p1, @p2, 1) " +
                "ON DUPLICATE KEY UPDATE Text = @p1, IsDone = @p2, IsSent = 1", toDo.ToDoId, toDo.Text, toDo.IsDone).Dispose();
        }

        private List<ToDoItem> ReadToDos(string where) => Read("SELECT ToDoId, Text, IsDone FROM KioskToDos " + where + " ORDER BY ToDoId",
            reader => new ToDoItem { ToDoId = reader.GetInt32(0), Text = reader.GetString(1), IsDone = reader.GetBoolean(2) });

        private List<T> Read<T>(string sql, Func<MySqlDataReader, T> read)
        {
            var rows = new List<T>();
            using (var reader = Query(sql))
            {
                while (reader.Read())
                {
                    rows.Add(read(reader));
                }
            }
            return rows;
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
