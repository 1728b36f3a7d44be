/*
 * Lists the possible results of a dialog, each with a Description attribute that holds its display
 * text.
 */
using System.ComponentModel;

namespace ColetorAndroid.Enumeradores
{
    public enum ShowDialogResult
    {
        /// <summary>
        /// NONE is 0, which is also the value an unset variable of this enum holds by default.
        /// </summary>
        [Description("Nenhum")]
        NONE = 0,
        [Description("OK")]
        OK = 1,
        [Description("CANCELAR")]
        CANCEL = 2,
        [Description("SIM")]
        YES = 3,
        [Description("NÃO")]
        NO = 4,
        [Description("Tentar Novamente")]
        RETRY = 5,
        [Description("CONTINUAR")]
        CONTINUE = 6
    }
}
