using ColetorAndroid.Util;
using System;
using System.Collections.Generic;
using System.Data;
using Android.Content;
using Android.OS;
using ColetorAndroid.ColetorComercial.Classes;

namespace ColetorAndroid
{ 
    /// <summary>
    /// Classe de variáveis estáticas utilizadas em todo o projeto Android, implemente aqui variáveis
    /// globais que serão utilizadas em todo o aplicativo, no lugar de deixar na activity onde elas são
    /// chamadas.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// These values must match the system codes in the repository, so do not renumber them.
        /// </summary>
        public enum Sistema
        {
            LOJA = 6,//cdSistema do Repositorio
            DORSAL = 7,//cdSistema do Repositorio
            WMS = 8,//cdSistema do Repositorio
            COMERCIAL = 9 //cdSistema do Repositorio
        }

        ///<summary>Enum para indicar qual tipo de sgbd o coletor está conectado</summary>
        public enum TipoSGBD 
        {
            SQLServer = 1,
            MySQL = 2
        }

        /// <summary>
        /// This is the digit length of the code part in weighed-item barcodes.
        /// </summary>
        public const int tamanhoCodigoPesado = 4; //4

        //Dicionario para passar objetos por intent entre activities
        public static Dictionary<string, System.Object> ObjsIntent = new Dictionary<string, object>();

        /// <summary>
        /// This holds the filtered competitor list between screens. It is null until some screen
        /// assigns it.
        /// </summary>
        public static List<ProdutoConcorrente> ListaConcorrenciaFiltrada;


        //dados para envio aos webservices
        public static int cdOperador { get; set; }
        
        public static int cdColetor { get; set; }

        public static string NmOperador { get; set; }

        public static ColetorLojaApp.Entidades.Usuario UsuarioLoja { get; set; }

        public static Usuario UsuarioLormetia { get; set; }

        public static ColetorAndroid.ValreBex.Entidades.Usuario UsuarioDorsal { get; set; }

        public static int cdEquipamento { get; set; }

        /// <summary>
        /// Usuario.UsuarioOffLine also writes this value, so the last user object that set it
        /// decides the value.
        /// </summary>
        public static bool UsuarioOffline { get; set; }
        
        public static bool possuiTecladoFisico = false;

        public static bool pedeDataViaNumeros = false;

        public static string VersaoCompleta = "";
        public static string VersaoSoFinal = "";
         //Datatable para salvar a lista de niveis de pausa
        public static DataTable dtbNiveisPausaWms = null;

        /// <summary>
        /// This is null until it is loaded, so readers must check for null.
        /// </summary>
        public static Dictionary<string, string> bairrosLegados = null;
        
    }


    /// <summary>
    /// Classe para salvar dados no banco
    /// Foi criada por causa do erro "Chave já existente no objeto" quando o campo é SHARED
    /// </summary>
    public class ObjetoParaSalvarDB
    {
        /// <summary>
        /// Chave is the primary key, so each key is stored once.
        /// </summary>
        [SQLite.PrimaryKey]
        public string Chave { get; set; }
        public string Valor { get; set; }
    }
}
