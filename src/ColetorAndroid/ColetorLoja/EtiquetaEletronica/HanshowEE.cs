using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ColetorAndroid.Api
{
    /// <summary>Cliente da integração de etiquetas eletrônicas Hanshow.</summary>
    public class HanshowEE
    {
        public HanshowEE(string url, string usuario, string senha)
        {
        }

        public Task<HttpResponseMessage> BindEtiquetas(string endpoint, string json)
        {
            throw new NotImplementedException("see issue 10: Electronic shelf labels: the Elgin and Hanshow clients and their server stand-in");
        }
    }
}
