using System;
using Android.App;
using Android.OS;
using ColetorAndroid.Base;

namespace ColetorAndroid.ColetorLoja.Formularios
{
    [Activity(Label = "Loja")]
    public class MenuLoja : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            throw new NotImplementedException("see issue 6: Shell and module entries: Configuracoes, ConfiguraBanco* with the operator's login, MenuLoja");
        }
    }
}
