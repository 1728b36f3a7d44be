// Test helper: points the app at the stand-in central database (stubs/db/start.sh) and makes rows.
using System;
using System.IO;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;

namespace ColetorAndroid.Tests
{
    public static class BancoTeste
    {
        public static string Nome => Environment.GetEnvironmentVariable("COLETOR_DB_NAME") ?? "coletor";
        public static string Porta => Environment.GetEnvironmentVariable("COLETOR_DB_PORT") ?? "3306";
        public const int Empresa = 10, Filial = 1;

        /// <summary>Writes the module's Banco file in the device folder and reads it back, as the module entry does.</summary>
        public static void Configurar(string arquivo = "Banco.txt", Global.TipoSGBD sgbd = Global.TipoSGBD.SQLServer)
        {
            Banco.diretorio = Android.Host.Device.FilesDir;
            Banco.Servidor = Porta == "3306" ? "127.0.0.1" : "127.0.0.1," + Porta;
            Banco.NmBanco = Nome;
            Banco.Usuario = "coletor";
            Banco.Senha = "coletor";
            Banco.CdEmpresa = Empresa;
            Banco.CdEmpresaFilial = Filial;
            Banco.SGBD = sgbd;
            Banco.Caminho = Path.Combine(Banco.diretorio, arquivo);
            Banco.GravarArquivo();
            Banco.LerArquivo();
        }

        /// <summary>Runs SQL for the test's own rows (MariaDB syntax through the stand-in).</summary>
        public static void Sql(string sql) => Dados.ComandoSQL(sql);

        /// <summary>A product of the company (super product = product code) with an EAN and a normal price.</summary>
        public static void Produto(int codigo, long ean, string nome, decimal preco)
        {
            string p = preco.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Sql($"delete from tbSuperProduto where cdEmpresa = {Empresa} and cdSuperProduto = {codigo}; delete from tbProduto where cdEmpresa = {Empresa} and cdProduto = {codigo}; " +
                $"delete from tbProdutoVenda where cdEmpresa = {Empresa} and (cdEAN = {ean} or cdProduto = {codigo}); delete from tbSuperProdutoVenda where cdEmpresa = {Empresa} and cdSuperProduto = {codigo}");
            Sql($"insert into tbSuperProduto (cdEmpresa, cdSuperProduto, cdFilial, nmProduto, nmProdutoPDV, vlVenda) values ({Empresa}, {codigo}, {Filial}, '{nome}', '{nome}', {p})");
            Sql($"insert into tbProduto (cdEmpresa, cdProduto, cdSuperProduto, cdFilial) values ({Empresa}, {codigo}, {codigo}, {Filial})");
            Sql($"insert into tbProdutoVenda (cdEmpresa, cdEAN, cdProduto, qtVenda) values ({Empresa}, {ean}, {codigo}, 1)");
            Sql($"insert into tbSuperProdutoVenda (cdEmpresa, cdSuperProduto, vlVenda) values ({Empresa}, {codigo}, {p})");
        }

        /// <summary>A user of the central database with its password factor, access to the branch and the given functions.</summary>
        public static void Usuario(int codigo, string conta, string senha, bool acessoFilial = true, params int[] funcoes)
        {
            Sql($"delete from tbSolUsuario where cdUsuario = {codigo}; delete from tbSolUsuarioFilial where cdUsuario = {codigo}; delete from tbSolUsuarioFuncao where cdUsuario = {codigo}");
            Sql($"insert into tbSolUsuario (cdUsuario, nmUsuario, Conta, Senha) values ({codigo}, 'Usuário {codigo}', '{conta}', {Rotinas.SenhaFator(conta, senha)})");
            if (acessoFilial)
                Sql($"insert into tbSolUsuarioFilial (cdUsuario, cdPessoaFilial) values ({codigo}, {Filial})");
            foreach (int funcao in funcoes)
                Sql($"insert into tbSolUsuarioFuncao (cdSistema, cdUsuario, cdEmpresa, cdFuncao) values (9, {codigo}, {Empresa}, {funcao})");
        }
    }
}
