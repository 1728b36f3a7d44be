using System;
using System.Threading.Tasks;
using ColetorAndroid.Models;

namespace ColetorAndroid.Api
{
    /// <summary>Cliente do servidor de etiquetas eletrônicas Elgin.</summary>
    public class ElginEE
    {
        public Task<RetornoElgin> PostBindComLoginAsync(string url, string loginJson, string bodyJson)
        {
            throw new NotImplementedException("see issue 10: Electronic shelf labels: the Elgin and Hanshow clients and their server stand-in");
        }

        public Task<RetornoElgin> PostUnbindComLoginAsync(string url, string loginJson, string bodyJson)
        {
            throw new NotImplementedException("see issue 10: Electronic shelf labels: the Elgin and Hanshow clients and their server stand-in");
        }
    }
}
