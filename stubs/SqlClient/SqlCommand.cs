// Stand-in for SQL Server's client (System.Data.SqlClient), handing on to MariaDB through MySql.Data:
// the command, its parameters and the data adapter. The text is turned from T-SQL into MariaDB SQL
// (see TSql.cs) when it runs; parameters keep their @names and their values.
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand : IDisposable
    {
        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction = null)
        {
            CommandText = cmdText;
            Connection = connection;
            Transaction = transaction;
        }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public SqlTransaction Transaction { get; set; }
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        /// <summary>The MariaDB command for the text as it is now. OUTPUT parameters stay out, as EXEC leaves out their arguments.</summary>
        internal MySqlCommand ParaMariaDB()
        {
            var comando = new MySqlCommand(TSql.ParaMariaDB(CommandText), Connection.Conexao, Transaction?.Transacao);
            foreach (SqlParameter p in Parameters)
                if (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput)
                    comando.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
            return comando;
        }

        public int ExecuteNonQuery() => SqlException.Traduz(() => { using var c = ParaMariaDB(); return c.ExecuteNonQuery(); });

        public object ExecuteScalar() => SqlException.Traduz(() => { using var c = ParaMariaDB(); return c.ExecuteScalar(); });

        public void Dispose() { }
    }

    public sealed class SqlParameterCollection : List<SqlParameter> { }

    public sealed class SqlDataAdapter : IDisposable
    {
        private readonly SqlCommand comando;

        public SqlDataAdapter(SqlCommand selectCommand) { comando = selectCommand; }

        public int Fill(DataTable dataTable) => SqlException.Traduz(() =>
        {
            using var c = comando.ParaMariaDB();
            using var adaptador = new MySqlDataAdapter(c);
            return adaptador.Fill(dataTable);
        });

        public void Dispose() { }
    }
}
