using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ColetorAndroid.Api
{
    /// <summary>
    /// Cliente da integração de etiquetas eletrônicas Hanshow: o JSON vai por POST para url +
    /// endpoint, com o usuário e a senha na autenticação básica (Basic).
    /// </summary>
    public class HanshowEE
    {
        private static readonly HttpClient cliente = new HttpClient();
        private readonly string url;
        private readonly AuthenticationHeaderValue credenciais;

        public HanshowEE(string url, string usuario, string senha)
        {
            this.url = url;
            credenciais = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(usuario + ":" + senha)));
        }

        public Task<HttpResponseMessage> BindEtiquetas(string endpoint, string json)
        {
            var requisicao = new HttpRequestMessage(HttpMethod.Post, url + endpoint) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            requisicao.Headers.Authorization = credenciais;
            return cliente.SendAsync(requisicao);
        }
    }
}
