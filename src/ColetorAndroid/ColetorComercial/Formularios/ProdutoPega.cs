/*
 * An Android activity with no members of its own; everything it does comes from TelaComercial.
 */
using Android.App;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Produto Pega")]
    public class ProdutoPega : TelaComercial
    {
    }
}
