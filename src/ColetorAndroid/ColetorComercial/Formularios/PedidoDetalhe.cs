using System;
using Android.App;
using Android.OS;
using ColetorAndroid.Base;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Detalhe do Pedido")]
    public class PedidoDetalhe : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            throw new NotImplementedException("see issue 8: Comercial orders: MenuPedidos, PedidoItem, PedidoDetalhe and the local registers");
        }
    }
}
