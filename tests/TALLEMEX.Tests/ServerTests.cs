using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using TALLEMEX.Server;
using Xunit;

namespace TALLEMEX.Tests
{
    public class ServerTests
    {
        // Sign-in: the e-mail login issues a token that identifies the user, and the user's events are read with it
        // (HubApiService does not compile yet, so the calls are made here as it makes them: form post, Bearer header, root keys).
        [Fact]
        public async Task SignsInAndReadsTheEvents()
        {
            var server = ServerApp.Start("http://127.0.0.1:0");
            try
            {
                var api = server.Urls.First() + "/api/";
                var client = new HttpClient();
                async Task<JsonElement> Login(string password) => JsonDocument.Parse(await (await client.PostAsync(api + "login", new FormUrlEncodedContent(new Dictionary<string, string>
                    { ["emailUsuario"] = "ana.souza@tallemex.test", ["senhaUsuario"] = password }))).Content.ReadAsStringAsync()).RootElement;

                Assert.Equal(JsonValueKind.Null, (await Login("errada")).GetProperty("Token").ValueKind);
                var login = await Login("ana123");
                var request = new HttpRequestMessage(HttpMethod.Get, api + "eventos/codigousuario/" + login.GetProperty("codigousuario").GetInt32());
                request.Headers.Add("Authorization", "Bearer " + login.GetProperty("Token").GetString());
                var evento = Assert.Single(JsonDocument.Parse(await (await client.SendAsync(request)).Content.ReadAsStringAsync()).RootElement.GetProperty("eventos").EnumerateArray());

                Assert.Equal(login.GetProperty("codigoconvidado").GetInt32(), evento.GetProperty("codigoconvidado").GetInt32());
                Assert.True(evento.GetProperty("DataInicio").GetDateTime().Date <= DateTime.Today && evento.GetProperty("DataTermino").GetDateTime().Date >= DateTime.Today);
            }
            finally { await server.StopAsync(); }
        }
    }
}
