/*
 * Sets up the WMS entry screen on top of ConfiguraBanco by supplying its settings file, module
 * name and first screen. Login looks the user up through DBUsuario and registers the row's code
 * and name as the operator.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Android.App;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorLoja.DB;

namespace ColetorAndroid.ColetorWMS.Formularios
{
    /// <summary>Entrada do WMS (Banco.txt).</summary>
    [Activity(Label = "WMS", Icon = "@drawable/LogoWMS")]
    public class ConfiguraBancoWMS : ConfiguraBanco
    {
        protected override string Arquivo => "Banco.txt";
        protected override string Modulo => "WMS";
        protected override Type PrimeiraTela => typeof(ExcluirUMAPreArmazenada);

        protected override Task<bool> Login(string conta, string senha)
        {
            DataRow linha = DBUsuario.BuscarUsuario(conta, senha);
            if (linha != null)
                Operador(Convert.ToInt32(linha["cdUsuario"]), linha["nmUsuario"].ToString());
            // A missing user yields false without raising an error.
            return Task.FromResult(linha != null);
        }
    }
}
