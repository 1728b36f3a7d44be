/*
 * Names the Loja level codes as one unbroken block from 901 to 907, each set explicitly rather
 * than taken from its position.
 */
namespace ColetorAndroid.Enumeradores
{
    public enum LojaNivel
    {
        ColetorInventario = 901,
        ColetorCartazEtiqueta = 902,
        ColetorConcorrencia = 903,
        ColetorColetagem = 904,
        ColetorReabastecimento = 905,
        ColetorEtiquetaEletronica = 906,
        ColetorConsultaTroca = 907
    }
}
