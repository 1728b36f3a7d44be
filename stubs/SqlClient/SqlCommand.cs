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
        public List<SqlParameter> Parameters { get; } = new List<SqlParameter>();

        private MySqlCommand mariaDb;

        /// <summary>The MariaDB command for the text as it is now. OUTPUT parameters stay out, as EXEC leaves out their arguments.</summary>
        internal MySqlCommand ParaMariaDB()
        {
            mariaDb?.Dispose();
            mariaDb = new MySqlCommand(TSql.ParaMariaDB(CommandText), Connection.Conexao, Transaction?.Transacao);
            foreach (SqlParameter p in Parameters)
                if (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput)
                    mariaDb.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
            return mariaDb;
        }

        public int ExecuteNonQuery() => SqlException.Traduz(() => ParaMariaDB().ExecuteNonQuery());

        public object ExecuteScalar() => SqlException.Traduz(() => ParaMariaDB().ExecuteScalar());

        public void Dispose() => mariaDb?.Dispose();
    }

    public sealed class SqlDataAdapter
    {
        private readonly SqlCommand comando;

        public SqlDataAdapter(SqlCommand selectCommand) { comando = selectCommand; }

        public int Fill(DataTable dataTable) => SqlException.Traduz(() =>
        {
            using var adaptador = new MySqlDataAdapter(comando.ParaMariaDB());
            return adaptador.Fill(dataTable);
        });
    }
}
