using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ColetorAndroid.Models;
using Newtonsoft.Json;

namespace ColetorAndroid.Api
{
    /// <summary>
    /// Cliente do servidor de etiquetas eletrônicas Elgin: POST url/api/login devolve o token, que
    /// vai como "Bearer" no POST url/api/bind ou url/api/unbind com a lista de etiquetas.
    /// </summary>
    public class ElginEE
    {
        private static readonly HttpClient cliente = new HttpClient();

        /// <summary>Vincula as etiquetas do bodyJson; null quando o login falha.</summary>
        public Task<RetornoElgin> PostBindComLoginAsync(string url, string loginJson, string bodyJson)
        {
            return PostComLoginAsync(url, "/api/bind", loginJson, bodyJson);
        }

        /// <summary>Desvincula as etiquetas do bodyJson; null quando o login falha.</summary>
        public Task<RetornoElgin> PostUnbindComLoginAsync(string url, string loginJson, string bodyJson)
        {
            return PostComLoginAsync(url, "/api/unbind", loginJson, bodyJson);
        }

        private async Task<RetornoElgin> PostComLoginAsync(string url, string rota, string loginJson, string bodyJson)
        {
            HttpResponseMessage respostaLogin = await cliente.PostAsync(url + "/api/login", new StringContent(loginJson, Encoding.UTF8, "application/json"));
            RetornoLoginElgin login = JsonConvert.DeserializeObject<RetornoLoginElgin>(await respostaLogin.Content.ReadAsStringAsync());
            if (!respostaLogin.IsSuccessStatusCode || login == null || login.resultCode != 1001)
                return null;

            var requisicao = new HttpRequestMessage(HttpMethod.Post, url + rota) { Content = new StringContent(bodyJson, Encoding.UTF8, "application/json") };
            requisicao.Headers.Authorization = new AuthenticationHeaderValue("Bearer", login.token);
            HttpResponseMessage resposta = await cliente.SendAsync(requisicao);
            return JsonConvert.DeserializeObject<RetornoElgin>(await resposta.Content.ReadAsStringAsync());
        }
    }
}
