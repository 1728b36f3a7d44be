/*
 * Holds a user's account data; setting UsuarioOffLine also copies the value into the shared
 * Global.UsuarioOffline flag.
 */
using System;

namespace ColetorAndroid.ValreBex.Entidades
{
    public class Usuario
    {
        public int Codigo { get; set; }
        public String Nome { get; set; }
        public String Conta { get; set; }
        public Filial Filial { get; set; }
        public String Senha { get; set; }
        private bool usuarioOffLine;
        public bool UsuarioOffLine
        {
            set
            {
                this.usuarioOffLine = value;
                // The last instance set wins globally; the getter reads only this instance's
                // field.
                ColetorAndroid.Global.UsuarioOffline = value;


            }
            get
            {
                return this.usuarioOffLine;
            }
        }
    }
}
