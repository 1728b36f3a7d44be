/*
 * Runs the Dal data layer and the Banco connection file against a test database. Each test first
 * resets the simulated device with Aparelho.Novo and writes a connection file with
 * BancoTeste.Configurar, so later Dados and Banco calls reach that database. DadosTests covers
 * inserts that return their identity, both SelectSQL forms, rollback, and the restock request
 * flow. ArquivoBancoTests covers the file round trip, read errors, and changing the branch in
 * whichever connection files exist.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using ColetorAndroid.ColetorLoja.Negocio;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class DadosTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each Fact.
        /// </summary>
        public DadosTests()
        {
            Aparelho.Novo();
            BancoTeste.Configurar();
            // Removes lock 900 in case an earlier run of the rollback test stopped before its
            // rollback.
            BancoTeste.Sql("delete from tbSolLock where cdLock = 900");
        }

        [Fact]
        public void GravaLeEDevolveAIdentidade()
        {
            // The out overload hands back the identity of the inserted row. The 'a' + 'b' is
            // evaluated by the server, which is why "ab" is read back below.
            Dados.ComandoSQL("insert into tbColetorReabastecimento (cdProduto, cdUsuarioSolicitou, dtSolicitacao, txObs) values (@p, 1, GETDATE(), 'a' + 'b')",
                new[] { new SqlParameter("@p", 77) }, out long id);
            Assert.True(id > 0);
            // With a table name, SelectSQL returns a DataTable.
            var dt = Dados.SelectSQL("select cdProduto, txObs from tbColetorReabastecimento where cdColetorReabastecimento = " + id, "t");
            Assert.Equal(77, Convert.ToInt32(dt.Rows[0]["cdProduto"]));
            Assert.Equal("ab", dt.Rows[0]["txObs"]);
            // With only the SQL, SelectSQL returns a single value that Convert can take directly.
            Assert.Equal(77, Convert.ToInt32(Dados.SelectSQL("select ISNULL(cdProduto, 0) from [dbo].[tbColetorReabastecimento] where cdColetorReabastecimento = " + id)));
        }

        [Fact]
        public void TransacaoDesfeitaNaoDeixaNada()
        {
            Dados.TransSQL();
            Assert.True(Dados.ExisteTrans());
            Dados.ComandoSQL("insert into tbSolLock (cdLock, Chave, cdUsuario) values (900, 'X', 1)");
            // The count runs inside the open transaction, so it sees the row even though it is not
            // committed yet.
            Assert.Equal(1, Convert.ToInt32(Dados.SelectSQL("select count(*) from tbSolLock where cdLock = 900")));
            Dados.RollBackSQL();
            Assert.False(Dados.ExisteTrans());
            // A second rollback with no transaction open must not throw, or the test would fail
            // here.
            Dados.RollBackSQL();
            Assert.Equal(0, Convert.ToInt32(Dados.SelectSQL("select count(*) from tbSolLock where cdLock = 900")));
        }

        [Fact]
        public void ReabastecimentoPedidoListadoEAtendido()
        {
            Global.UsuarioLoja = new ColetorLojaApp.Entidades.Usuario { Codigo = 5 };
            // Marks every pending request as served, so Single() below finds only the request made
            // by this test.
            BancoTeste.Sql("update tbColetorReabastecimento set dtReabastecimento = NOW() where dtReabastecimento is null");
            const int produto = 9101;
            BancoTeste.Produto(produto, 7890000091010, "ARROZ TESTE", 10);
            var negocio = new NColetorReabastecimento();
            negocio.SolicitaProduto(produto, "acabou");
            var pedido = negocio.BuscaColetorReabastecimento().Single();
            Assert.Equal(produto, pedido.cdProduto);
            Assert.Equal("acabou", pedido.txObs);
            Assert.Equal("ARROZ TESTE", pedido.NmProduto);
            // Serving the request takes it out of the pending list that
            // BuscaColetorReabastecimento returns.
            negocio.ReabasteceProduto(pedido.CdColetorReabastecimento, produto);
            Assert.Empty(negocio.BuscaColetorReabastecimento());
        }
    }

    public class ArquivoBancoTests
    {
        [Fact]
        public void GravaELeOArquivoSemGuardarUsuarioESenhaAbertos()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("BancoLoja.txt");
            string texto = File.ReadAllText(Banco.Caminho);
            // The written file must not contain this literal text.
            Assert.DoesNotContain("coletor!@#$coletor", texto);
            // Clears the fields so the assertion below can only pass if LerArquivoBanco fills them
            // again from the file.
            Banco.Usuario = Banco.Senha = Banco.NmBanco = null;
            Banco.LerArquivoBanco("BancoLoja.txt");
            Assert.Equal(("127.0.0.1", BancoTeste.Nome, "coletor", "coletor", 10, 1, Global.TipoSGBD.SQLServer),
                (Banco.Servidor, Banco.NmBanco, Banco.Usuario, Banco.Senha, Banco.CdEmpresa, Banco.CdEmpresaFilial, Banco.SGBD));
            // Uma porta MySQL mal digitada: o erro é o da conexão, e o que foi lido fica como está no arquivo.
            Banco.SGBD = Global.TipoSGBD.MySQL; Banco.Servidor = "127.0.0.1:porta"; Banco.GravarArquivo();
            // The bad port fails as a FormatException, but the assertion after it shows the values
            // already read stay set.
            Assert.Throws<FormatException>(() => Banco.LerArquivoBanco("BancoLoja.txt"));
            Assert.Equal(("127.0.0.1:porta", "coletor"), (Banco.Servidor, Banco.Usuario));
            // Assert.Throws needs exactly System.Exception here, not a subclass. BancoDorsal.txt
            // was never written on this fresh device.
            Assert.Throws<Exception>(() => Banco.LerArquivoBanco("BancoDorsal.txt"));
        }

        [Fact]
        public void AlteraFilialNosArquivosQueExistem()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("Banco.txt");
            // Deleting first lets the insert run again on later runs without a duplicate row for
            // branch 2.
            BancoTeste.Sql("delete from tbSolParametro where nmParametro = 'DiretorioCupomPDV' and cdPessoaFilial = 2");
            BancoTeste.Sql("insert into tbSolParametro (nmParametro, cdEmpresa, cdPessoaFilial, valor) values ('DiretorioCupomPDV', 10, 2, '127.0.0.1')");
            string msg = "";
            // On this device only Banco.txt was written, so the message reports that file as
            // changed and BancoLoja.txt as missing.
            Assert.True(Banco.AlteraFilialNovo(2, ref msg));
            Assert.Contains("Banco.txt alterado!", msg);
            Assert.Contains("BancoLoja.txt não existe!", msg);
            // Zeroing the field proves the 2 comes from the rewritten file.
            Banco.CdEmpresaFilial = 0;
            Banco.LerArquivoBanco("Banco.txt");
            Assert.Equal(2, Banco.CdEmpresaFilial);
        }
    }
}
