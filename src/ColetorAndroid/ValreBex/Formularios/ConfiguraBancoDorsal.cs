using System;
using Android.App;
using Android.OS;
using ColetorAndroid.Base;

namespace ColetorAndroid.ValreBex.Formularios
{
    [Activity(Label = "Dorsal")]
    public class ConfiguraBancoDorsal : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            throw new NotImplementedException("see issue 6: Shell and module entries: Configuracoes, ConfiguraBanco* with the operator's login, MenuLoja");
        }
    }
}
