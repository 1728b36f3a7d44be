using Android.App;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Liberar Canhoto")]
    public class LiberarCanhoto : TelaComercial
    {
    }
}
