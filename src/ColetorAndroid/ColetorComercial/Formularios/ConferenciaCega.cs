/*
 * Registers an empty TelaComercial subclass as the activity titled Conferência Cega.
 */
using Android.App;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Conferência Cega")]
    public class ConferenciaCega : TelaComercial
    {
    }
}
