using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using MySql.Data.MySqlClient;
using ColetorAndroid.Util;

namespace ColetorAndroid.Dal
{
    /// <summary>
    /// Acesso ao banco central: SQL Server por padrão, MySQL quando o arquivo Banco diz
    /// (Banco.SGBD). Uma só conexão, aberta no primeiro uso, e no máximo uma transação aberta;
    /// enquanto ela está aberta, todo SelectSQL e ComandoSQL roda dentro dela.
    /// </summary>
    public static class Dados
    {
        private static SqlConnection conexaoSql;
        private static SqlTransaction transacaoSql;
        private static MySqlConnection conexaoMySql;
        private static MySqlTransaction transacaoMySql;

        /// <summary>
        /// Monta a conexão para Banco.SGBD com Banco.Servidor ("host" ou "host,porta"), NmBanco,
        /// Usuario e Senha, no lugar da anterior. Não abre: a conexão abre no primeiro uso, para que
        /// um erro de conexão apareça no comando que a usa.
        /// </summary>
        public static void Conecta()
        {
            RollBackSQL();
            conexaoSql?.Dispose();
            conexaoMySql?.Dispose();
            conexaoSql = null;
            conexaoMySql = null;

            if (Banco.SGBD == Global.TipoSGBD.MySQL)
            {
                string[] servidor = (Banco.Servidor ?? "").Split(',', ':');
                conexaoMySql = new MySqlConnection(new MySqlConnectionStringBuilder
                {
                    Server = servidor[0].Trim(),
                    Port = servidor.Length > 1 ? uint.Parse(servidor[1].Trim()) : 3306,
                    Database = Banco.NmBanco,
                    UserID = Banco.Usuario,
                    Password = Banco.Senha
                }.ConnectionString);
            }
            else
            {
                conexaoSql = new SqlConnection(new DbConnectionStringBuilder
                {
                    { "Data Source", Banco.Servidor },
                    { "Initial Catalog", Banco.NmBanco },
                    { "User ID", Banco.Usuario },
                    { "Password", Banco.Senha }
                }.ConnectionString);
            }
        }

        /// <summary>Executa a consulta (com os parâmetros dados, @nome) e devolve as linhas numa DataTable com o nome dado.</summary>
        public static DataTable SelectSQL(string sql, string nomeTabela, SqlParameter[] pars = null)
        {
            DataTable tabela = new DataTable(nomeTabela);
            if (conexaoMySql != null)
            {
                using (MySqlCommand cmd = ComandoMySql(sql, pars))
                    new MySqlDataAdapter(cmd).Fill(tabela);
            }
            else
            {
                using (SqlCommand cmd = ComandoSqlServer(sql, pars))
                    new SqlDataAdapter(cmd).Fill(tabela);
            }
            return tabela;
        }

        /// <summary>Executa a consulta e devolve a primeira coluna da primeira linha (null sem linhas).</summary>
        public static object SelectSQL(string sql)
        {
            if (conexaoMySql != null)
                using (MySqlCommand cmd = ComandoMySql(sql, null))
                    return cmd.ExecuteScalar();
            using (SqlCommand cmd = ComandoSqlServer(sql, null))
                return cmd.ExecuteScalar();
        }

        /// <summary>Executa o comando (INSERT, UPDATE, DELETE, EXEC) sem parâmetros.</summary>
        public static void ComandoSQL(string sql)
        {
            ComandoSQL(sql, null);
        }

        /// <summary>Executa o comando com os parâmetros dados (@nome); pars pode ser null.</summary>
        public static void ComandoSQL(string sql, SqlParameter[] pars)
        {
            if (conexaoMySql != null)
                using (MySqlCommand cmd = ComandoMySql(sql, pars))
                    cmd.ExecuteNonQuery();
            else
                using (SqlCommand cmd = ComandoSqlServer(sql, pars))
                    cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Executa o INSERT e devolve em id a identidade que ele gerou (SCOPE_IDENTITY no SQL
        /// Server, LAST_INSERT_ID no MySQL); 0 quando não gerou nenhuma.
        /// </summary>
        public static void ComandoSQL(string sql, SqlParameter[] pars, out long id)
        {
            object identidade;
            if (conexaoMySql != null)
            {
                using (MySqlCommand cmd = ComandoMySql(sql, pars))
                {
                    cmd.ExecuteNonQuery();
                    identidade = cmd.LastInsertedId;
                }
            }
            else
            {
                using (SqlCommand cmd = ComandoSqlServer(sql.TrimEnd().TrimEnd(';') + "\n; SELECT SCOPE_IDENTITY()", pars))
                    identidade = cmd.ExecuteScalar();
            }
            id = identidade == null || identidade == DBNull.Value ? 0 : Convert.ToInt64(identidade);
        }

        /// <summary>Abre a transação. Só pode haver uma: abrir outra antes de CommitSQL ou RollBackSQL é erro.</summary>
        public static void TransSQL()
        {
            if (ExisteTrans())
                throw new InvalidOperationException("Já existe uma transação aberta.");
            if (conexaoMySql != null)
                transacaoMySql = Aberta(conexaoMySql).BeginTransaction();
            else if (conexaoSql != null)
                transacaoSql = Aberta(conexaoSql).BeginTransaction();
            else
                throw new InvalidOperationException("Banco não configurado: chame Dados.Conecta.");
        }

        public static void CommitSQL()
        {
            if (!ExisteTrans())
                throw new InvalidOperationException("Não há transação aberta.");
            try
            {
                transacaoSql?.Commit();
                transacaoMySql?.Commit();
            }
            finally
            {
                Descarta();
            }
        }

        /// <summary>
        /// Desfaz a transação aberta; sem transação não faz nada. Se o servidor não responde, fecha
        /// a conexão (o servidor desfaz a transação ao perdê-la), e Dados fica pronto para a
        /// próxima TransSQL.
        /// </summary>
        public static void RollBackSQL()
        {
            if (!ExisteTrans())
                return;
            try
            {
                transacaoSql?.Rollback();
                transacaoMySql?.Rollback();
            }
            catch (Exception)
            {
                conexaoSql?.Close();
                conexaoMySql?.Close();
            }
            finally
            {
                Descarta();
            }
        }

        public static bool ExisteTrans()
        {
            return transacaoSql != null || transacaoMySql != null;
        }

        private static void Descarta()
        {
            transacaoSql?.Dispose();
            transacaoMySql?.Dispose();
            transacaoSql = null;
            transacaoMySql = null;
        }

        private static SqlConnection Aberta(SqlConnection conexao)
        {
            if (conexao.State != ConnectionState.Open)
            {
                conexao.Close();
                conexao.Open();
            }
            return conexao;
        }

        private static MySqlConnection Aberta(MySqlConnection conexao)
        {
            if (conexao.State != ConnectionState.Open)
            {
                conexao.Close();
                conexao.Open();
            }
            return conexao;
        }

        private static SqlCommand ComandoSqlServer(string sql, SqlParameter[] pars)
        {
            if (conexaoSql == null)
                throw new InvalidOperationException("Banco não configurado: chame Dados.Conecta.");
            SqlCommand cmd = new SqlCommand(sql, Aberta(conexaoSql), transacaoSql);
            if (pars != null)
                cmd.Parameters.AddRange(pars);
            return cmd;
        }

        /// <summary>No MySQL os parâmetros chegam como SqlParameter (DBComanda): passam nome e valor.</summary>
        private static MySqlCommand ComandoMySql(string sql, SqlParameter[] pars)
        {
            MySqlCommand cmd = new MySqlCommand(sql, Aberta(conexaoMySql), transacaoMySql);
            foreach (SqlParameter p in pars ?? Enumerable.Empty<SqlParameter>())
                cmd.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
            return cmd;
        }
    }
}
