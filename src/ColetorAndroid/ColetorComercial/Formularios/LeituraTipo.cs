using Android.App;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Coletagem")]
    public class LeituraTipo : TelaComercial
    {
    }
}
