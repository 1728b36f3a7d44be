/*
 * SQLite-mapped user record keyed by Codigo, whose UsuarioOffLine setter also copies the flag into
 * Global.UsuarioOffline.
 */
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class Usuario
    {
        private bool usuarioOffLine;
        [PrimaryKey]
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Conta { get; set; }
        public string Senha { get; set; }

        public bool UsuarioOffLine
        {
            get
            {
                return usuarioOffLine;
            }
            set
            {
                // Setting the flag on any instance also overwrites the app-wide Global flag.
                usuarioOffLine = value;
                Global.UsuarioOffline = value;
            }
        }
    }
}
