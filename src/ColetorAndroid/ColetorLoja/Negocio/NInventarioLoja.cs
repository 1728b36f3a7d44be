/*
 * Business layer for store inventory counts. Each call creates a DBInventarioLoja and passes its
 * arguments through unchanged, and this class adds no checks of its own.
 */
using ColetorAndroid.ColetorLoja.DB;
using ColetorAndroid.Util;
using ColetorAndroid.Enumeradores;
using ColetorLojaApp.Entidades;
using ColetorLojaApp.Enumeradores;

namespace ColetorAndroid.ColetorLoja.Negocio
{
    public  class NInventarioLoja
    {

        #region Registra

        /// <summary>
        /// descricao is passed by reference, so any text that DBInventarioLoja sets reaches the
        /// caller.
        /// </summary>
        public void Registrar( ModoInventario modo,int local, decimal quantidade, long ean, InventarioRegistroTipo tipoRegistro, ref string descricao)
        {
            DBInventarioLoja oDBInventarioLoja = new DBInventarioLoja();
            oDBInventarioLoja.Registrar(modo,local, quantidade, ean, tipoRegistro, ref descricao);

        }

        public bool JaExisteContagem(ModoInventario modo,int local,long ean)
        {
            DBInventarioLoja oDBInventarioLoja = new DBInventarioLoja();
            return oDBInventarioLoja.JaExisteContagem(modo, local, ean);

        }

     

        #endregion
    


    }
}
