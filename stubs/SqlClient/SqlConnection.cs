// Stand-in for SQL Server's client (System.Data.SqlClient), handing on to MariaDB through MySql.Data:
// the connection and its transaction. The SQL Server connection string (Data Source=host[,port];
// Initial Catalog=db;User ID=u;Password=p) is read and opened on MariaDB; server errors come out as SqlException.
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal readonly MySqlConnection Conexao;

        public SqlConnection(string connectionString)
        {
            var sqlServer = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string Valor(string chave) => sqlServer.TryGetValue(chave, out object valor) ? Convert.ToString(valor) : "";

            // "host,port" (SQL Server's form) or "host".
            string[] servidor = Valor("Data Source").Split(',');
            var mariaDb = new MySqlConnectionStringBuilder
            {
                Server = servidor[0].Trim(),
                Port = servidor.Length > 1 ? uint.Parse(servidor[1].Trim()) : 3306,
                Database = Valor("Initial Catalog"),
                UserID = Valor("User ID"),
                Password = Valor("Password"),
            };
            Conexao = new MySqlConnection(mariaDb.ConnectionString);
        }

        public ConnectionState State => Conexao.State;

        public void Open() => SqlException.Traduz(() => { Conexao.Open(); return 0; });

        public void Close() => Conexao.Close();

        public void Dispose() => Conexao.Dispose();

        public SqlTransaction BeginTransaction() => new SqlTransaction(SqlException.Traduz(() => Conexao.BeginTransaction()));
    }

    public sealed class SqlTransaction : IDisposable
    {
        internal readonly MySqlTransaction Transacao;

        internal SqlTransaction(MySqlTransaction transacao) { Transacao = transacao; }

        public void Commit() => SqlException.Traduz(() => { Transacao.Commit(); return 0; });

        public void Rollback() => SqlException.Traduz(() => { Transacao.Rollback(); return 0; });

        public void Dispose() => Transacao.Dispose();
    }
}
