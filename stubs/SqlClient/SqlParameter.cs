// Stand-in for SQL Server's client (System.Data.SqlClient), handing on to MariaDB through MySql.Data:
// the parameter as the app builds it, and the exception that carries the server's message.
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    public sealed class SqlParameter
    {
        public SqlParameter(string parameterName = null, object value = null)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
        /// <summary>DbType and SqlDbType are kept as given: MariaDB takes the type from the value, as MySqlParameter does.</summary>
        public DbType DbType { get; set; } = DbType.String;
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public SqlDbType SqlDbType { get; set; } = SqlDbType.NVarChar;
    }

    public sealed class SqlException : DbException
    {
        private SqlException(MySqlException e) : base(e.Message, e) { }

        /// <summary>Runs a MariaDB call and turns its server or connection errors into SqlException.</summary>
        internal static T Traduz<T>(Func<T> acao)
        {
            try { return acao(); }
            catch (MySqlException e) { throw new SqlException(e); }
        }
    }
}
