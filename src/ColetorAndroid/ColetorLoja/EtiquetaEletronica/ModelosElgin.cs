using System.Collections.Generic;

namespace ColetorAndroid.Models
{
    /// <summary>Login no servidor de etiquetas eletrônicas Elgin.</summary>
    public class LoginElgin
    {
        public string username { get; set; }
        public string password { get; set; }
    }

    /// <summary>A resposta do login: o código (1001 é sucesso) e o token das chamadas seguintes.</summary>
    public class RetornoLoginElgin
    {
        public int resultCode { get; set; }
        public string token { get; set; }
    }

    /// <summary>Uma etiqueta a vincular (ou desvincular) a um produto (goodsSku) na loja.</summary>
    public class EtiquetaEletronicaElgin
    {
        public string storeCode { get; set; }
        public string eslId { get; set; }
        public string goodsSku { get; set; }
    }

    /// <summary>O resultado de uma etiqueta; 1001 é sucesso.</summary>
    public class BindDataResultElgin
    {
        public string eslId { get; set; }
        public int resultCode { get; set; }
    }

    /// <summary>A resposta do servidor Elgin: o código geral (1001 é sucesso) e o de cada etiqueta.</summary>
    public class RetornoElgin
    {
        public int resultCode { get; set; }
        public List<BindDataResultElgin> data { get; set; }
    }
}
