/*
 * A user account with login, password and branch. Setting UsuarioOffLine also writes the value to
 * Global.UsuarioOffline, so the app-wide flag follows the last user set, while later direct writes
 * to Global don't change this field.
 */
using ColetorAndroid;
using ColetorAndroid.Util;

namespace ColetorLojaApp.Entidades
{
    public class Usuario
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }

        private bool usuarioOffLine;
        public string Conta { get; set; }
        public Filial Filial { get; set; }
        public string Senha { get; set; }

        public bool UsuarioOffLine
        {
            get
            {
                return usuarioOffLine;
            }

            set
            {
                usuarioOffLine = value;
                Global.UsuarioOffline = value;
            }
        }
    }
}
