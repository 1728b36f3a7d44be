using System;
using Android.App;
using Android.OS;
using ColetorAndroid.Base;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Concorrência")]
    public class Concorrentes : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            throw new NotImplementedException("see issue 7: Comercial: the production flows, the receipt-stub scan, and the menu's other screens");
        }
    }
}
