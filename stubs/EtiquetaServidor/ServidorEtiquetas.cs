// Stand-in for the Elgin and Hanshow electronic shelf-label servers (the vendors' servers cannot be had):
// one HTTP server on 127.0.0.1 that checks the user and password it was started with, knows a list of
// label ids and keeps each label's bound product (SKU) in memory.
//   Elgin:   POST /api/login {username, password} -> {resultCode: 1001, token}, or 401 {resultCode: 1002};
//            POST /api/bind and /api/unbind, header "Authorization: Bearer TOKEN", body [{storeCode, eslId, goodsSku}]
//            -> {resultCode: 1001, data: [{eslId, resultCode}]}, 1001 per label, 1002 for a label it does not know.
//   Hanshow: POST /integration/CUSTOMER/STORE, Basic user:password, body {BatchNo, CustomerStoreCode, StoreCode,
//            Items: [{EslId, IISCOMMAND (BIND or UNBIND), Sku, ...}]} -> 200, or 4xx {Message} on bad credentials
//            or a bad body (no items, an unknown label or command).
//   GET /vinculos -> the bindings {eslId: sku}; each change is also printed.
// dotnet run --project stubs/EtiquetaServidor -- [--porta 8080] [--usuario coletor] [--senha coletor] [--etiquetas 5001,5002,5003]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using System.Threading;

namespace EtiquetaServidor
{
    public sealed class ServidorEtiquetas : IDisposable
    {
        public int Porta { get; }
        public string Usuario { get; }
        public string Senha { get; }
        public HashSet<string> Etiquetas { get; }

        /// <summary>Etiqueta (eslId) -> produto (SKU) vinculado a ela.</summary>
        public ConcurrentDictionary<string, string> Vinculos { get; } = new ConcurrentDictionary<string, string>();

        private readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
        private readonly HttpListener ouvinte = new HttpListener();
        private static readonly JsonSerializerOptions opcoes = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public ServidorEtiquetas(int porta, string usuario, string senha, IEnumerable<string> etiquetas)
        {
            Porta = porta;
            Usuario = usuario;
            Senha = senha;
            Etiquetas = new HashSet<string>(etiquetas);
        }

        public ServidorEtiquetas Iniciar()
        {
            ouvinte.Prefixes.Add("http://127.0.0.1:" + Porta + "/");
            ouvinte.Start();
            new Thread(Atender) { IsBackground = true }.Start();
            return this;
        }

        public void Dispose() => ouvinte.Close();

        private void Atender()
        {
            while (true)
            {
                HttpListenerContext contexto;
                try { contexto = ouvinte.GetContext(); }
                catch (Exception) { return; }  // closed
                string corpo = new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string caminho = contexto.Request.Url.AbsolutePath;
                string autorizacao = contexto.Request.Headers["Authorization"] ?? "";
                (int status, object resposta) = (404, new { Message = "Rota desconhecida: " + caminho });
                try
                {
                    if (caminho == "/api/login") (status, resposta) = LoginElgin(JsonNode.Parse(corpo));
                    else if (caminho == "/api/bind" || caminho == "/api/unbind")
                        (status, resposta) = ElginEtiquetas(autorizacao, JsonNode.Parse(corpo).AsArray(), caminho == "/api/bind");
                    else if (caminho.StartsWith("/integration/")) (status, resposta) = Hanshow(autorizacao, JsonNode.Parse(corpo));
                    else if (caminho == "/vinculos") (status, resposta) = (200, Vinculos);
                }
                catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException || ex is NullReferenceException)
                {
                    (status, resposta) = (400, new { resultCode = 1004, Message = "Corpo inválido: " + ex.Message });
                }
                Console.WriteLine(contexto.Request.HttpMethod + " " + caminho + " -> " + status);
                byte[] saida = JsonSerializer.SerializeToUtf8Bytes(resposta, opcoes);
                contexto.Response.StatusCode = status;
                contexto.Response.ContentType = "application/json; charset=utf-8";
                contexto.Response.OutputStream.Write(saida);
                contexto.Response.Close();
            }
        }

        private (int, object) LoginElgin(JsonNode login)
        {
            if ((string)login["username"] != Usuario || (string)login["password"] != Senha)
                return (401, new { resultCode = 1002, message = "Usuário ou senha inválidos" });
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = true;
            return (200, new { resultCode = 1001, token });
        }

        private (int, object) ElginEtiquetas(string autorizacao, JsonArray etiquetas, bool vincula)
        {
            if (!autorizacao.StartsWith("Bearer ") || !tokens.ContainsKey(autorizacao.Substring(7)))
                return (401, new { resultCode = 1003, message = "Token inválido" });
            var data = new List<object>();
            foreach (JsonNode etiqueta in etiquetas)
            {
                string eslId = (string)etiqueta["eslId"];
                bool conhecida = eslId != null && Etiquetas.Contains(eslId);
                if (conhecida) Vincular(eslId, vincula ? (string)etiqueta["goodsSku"] : null);
                data.Add(new { eslId, resultCode = conhecida ? 1001 : 1002 });
            }
            return (200, new { resultCode = 1001, data });
        }

        private (int, object) Hanshow(string autorizacao, JsonNode lote)
        {
            if (autorizacao != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Usuario + ":" + Senha)))
                return (401, new { Message = "Usuário ou senha inválidos" });
            JsonArray itens = lote["Items"]?.AsArray();
            if (itens == null || itens.Count == 0)
                return (400, new { Message = "Lote sem itens" });
            foreach (JsonNode item in itens)
            {
                string comando = (string)item["IISCOMMAND"];
                if (!Etiquetas.Contains((string)item["EslId"] ?? ""))
                    return (400, new { Message = "Etiqueta " + item["EslId"] + " não cadastrada" });
                if (comando != "BIND" && comando != "UNBIND")
                    return (400, new { Message = "IISCOMMAND inválido: " + comando });
            }
            foreach (JsonNode item in itens)
                Vincular((string)item["EslId"], (string)item["IISCOMMAND"] == "BIND" ? (string)item["Sku"] : null);
            return (200, new { BatchNo = (string)lote["BatchNo"], Message = "OK" });
        }

        /// <summary>Vincula a etiqueta ao produto, ou a desvincula quando sku é null.</summary>
        private void Vincular(string eslId, string sku)
        {
            if (sku == null) Vinculos.TryRemove(eslId, out _);
            else Vinculos[eslId] = sku;
            Console.WriteLine(sku == null ? "etiqueta " + eslId + " desvinculada" : "etiqueta " + eslId + " vinculada ao produto " + sku);
        }

        public static void Main(string[] args)
        {
            string Arg(string nome, string padrao) => args.SkipWhile(a => a != "--" + nome).Skip(1).FirstOrDefault() ?? padrao;
            var servidor = new ServidorEtiquetas(int.Parse(Arg("porta", "8080")), Arg("usuario", "coletor"), Arg("senha", "coletor"),
                Arg("etiquetas", "5001,5002,5003").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)).Iniciar();
            Console.WriteLine("Servidor de etiquetas em http://127.0.0.1:" + servidor.Porta + "  usuário " + servidor.Usuario
                + "  etiquetas " + string.Join(",", servidor.Etiquetas));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
