using System;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBUsuario
    {
        public bool UsuarioValido(string conta, string senha)
        {
            throw new NotImplementedException("see issue 6: Shell and module entries: Configuracoes, ConfiguraBanco* with the operator's login, MenuLoja");
        }
    }
}
