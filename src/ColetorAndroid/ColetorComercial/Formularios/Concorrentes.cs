/*
 * Registers an empty TelaComercial subclass as the activity titled Concorrência.
 */
using Android.App;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Concorrência")]
    public class Concorrentes : TelaComercial
    {
    }
}
