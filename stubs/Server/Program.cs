// Stand-in for every server the TALLEMEX app calls, all served from one host bound to 127.0.0.1 only
// (the app points its settings at it: BaseEndpoint = {host}/api/, HubApifenbeLia = {host}/, MessageSignalR = {host}/chatHub,
// SMS_ENDPOINT = {host}):
//   REST api      {host}/api/...                        every call HubApiService makes on BaseEndpoint, on Store (seed.json + memory)
//   push relay    POST {host}/api/notifications         keeps the notification in each user's inbox and holds it as a push
//   chat hub      {host}/chatHub                        SignalR, ChatHub.cs (the app's live chat)
//   SMS gateway   POST {host}/request_token, POST {host}/sms/send   (the SMS sent is kept)
//   public files  {host}/public/...                     wwwroot: terms-of-use PDFs, material PDF, blank images; uploaded photos
//   certificate   GET {host}/index/loginautomatico/codconv/{cc}/emailconv/{email}/senconv/{md5}/lasturl/{b64}  (a PDF)
// Hooks for the phone stand-in and the tests:
//   GET {host}/push/pending?user={iduser}  or  ?token={tokenazure}  -> {"pushes":[{FCM data keys}]}, each push handed out once
//   GET {host}/sms/last/{number}                                     -> {"destino":..,"texto":..,"codigo":..} last SMS to that number
// Run: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// Tests: var app = ServerApp.Start("http://127.0.0.1:0"); var host = app.Urls.First(); ... app.StopAsync().Wait();
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.SignalR;
using TALLEMEX.Server;
using static TALLEMEX.Server.Store;

ServerApp.Build(args).Run();

namespace TALLEMEX.Server
{
    public class HttpError : Exception { public readonly int Status; public HttpError(int status, string message = "") : base(message) { Status = status; } }

    // One request: the path values, the form, the JSON body, and the caller's session from the Authorization header
    public class Call
    {
        public Store S; public HttpContext H; public Dictionary<string, string> P; public IFormCollection F; public string Body;
        public readonly List<(int Usuario, string Method, object Arg)> Hub = new();
        public string Host => $"{H.Request.Scheme}://{H.Request.Host}";
        public Session Me => S.SessionOf(H.Request.Headers.Authorization) ?? throw new HttpError(401, "Token inválido.");
        // The seed entry of the event in the path (one of the caller's), or of the first event; its own lists come before the top-level ones
        public JsonObject Event => !P.TryGetValue("ce", out var ce) ? S.Eventos[0]
            : S.EventosDe(Me.Convidado).FirstOrDefault(e => I(e["evento"], "codigoevento").ToString() == ce) ?? throw new HttpError(404, "Evento não encontrado.");
        public JsonNode Seed(string key) => Event[key] ?? S.Seed[key];
        // The caller's record; the codigoconvidado / codigousuario / codigoevento in the path must be the caller's
        public JsonObject User
        {
            get
            {
                var me = Me; _ = Event;
                if ((P.TryGetValue("cc", out var cc) && cc != "" && cc != me.Convidado.ToString()) || (P.TryGetValue("cu", out var cu) && cu != me.Usuario.ToString()))
                    throw new HttpError(403, "Acesso negado.");
                return S.UserByConvidado(me.Convidado);
            }
        }
        public string Form(string k) => F?[k].ToString() ?? "";
        public bool Has(string k) => F?.ContainsKey(k) == true;
        public bool Bool(string k) => bool.TryParse(Form(k), out var b) && b;
        public int Int(string k) => int.TryParse(P.TryGetValue(k, out var v) ? v : Form(k), out var i) ? i : 0;
        public List<int> Ints(string k) => Form(k).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(x => int.TryParse(x, out var i) ? i : -1).ToList();
    }

    public static class ServerApp
    {
        static readonly List<(string Method, string[] Seg, Func<Call, object> Run)> Routes = new();
        static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] Dias = { "domingo", "segunda-feira", "terça-feira", "quarta-feira", "quinta-feira", "sexta-feira", "sábado" };

        public static WebApplication Start(string url)
        {
            var app = Build(new[] { "--urls", url });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static WebApplication Build(string[] args)
        {
            var b = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var url = (b.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';')[0].Replace("*", "h").Replace("+", "h");
            b.WebHost.UseUrls($"http://127.0.0.1:{new Uri(url).Port}");
            b.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            b.Services.AddSingleton(new Store(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            b.Services.AddSignalR().AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null);
            var app = b.Build();
            app.UseStaticFiles();
            app.MapHub<ChatHub>("/chatHub");
            foreach (var prefix in new[] { "/api/{**p}", "/request_token", "/sms/{**p}", "/push/{**p}", "/index/{**p}", "/public/uploads/{**p}" })
                app.Map(prefix, Dispatch);
            return app;
        }

        static Dictionary<string, string> Match(string[] pat, string[] segs)
        {
            var p = new Dictionary<string, string>();
            for (int i = 0; i < pat.Length; i++)
            {
                if (pat[i] == "**") { p["**"] = string.Join('/', segs.Skip(i)); return p; }
                if (i >= segs.Length) { if (i == pat.Length - 1 && pat[i].EndsWith("?}")) { p[pat[i][1..^2]] = ""; return p; } return null; }
                if (pat[i].StartsWith('{')) p[pat[i].Trim('{', '}', '?')] = Uri.UnescapeDataString(segs[i]);
                else if (!pat[i].Equals(segs[i], StringComparison.OrdinalIgnoreCase)) return null;
            }
            return segs.Length == pat.Length || (segs.Length == pat.Length + 1 && segs[^1] == "") ? p : null;
        }

        static async Task Dispatch(HttpContext h)
        {
            var segs = h.Request.Path.Value.TrimStart('/').Split('/');
            // HEAD is routed as GET and the handler runs in full, so a HEAD on push/pending hands
            // out and removes the pending pushes just as a GET does.
            var method = HttpMethods.IsHead(h.Request.Method) ? "GET" : h.Request.Method;
            foreach (var (m, pat, run) in Routes)
            {
                var p = m == method ? Match(pat, segs) : null;
                if (p == null) continue;
                var c = new Call { S = h.RequestServices.GetRequiredService<Store>(), H = h, P = p };
                if (h.Request.HasFormContentType) c.F = await h.Request.ReadFormAsync();
                else if (method == "POST") c.Body = await new StreamReader(h.Request.Body).ReadToEndAsync();
                object r;
                try { lock (c.S.Lock) r = run(c); }
                catch (HttpError e) { h.Response.StatusCode = e.Status; r = Msg(e.Message); }
                var hub = h.RequestServices.GetRequiredService<IHubContext<ChatHub>>();
                foreach (var (u, name, arg) in c.Hub) await hub.Clients.Group("user:" + u).SendAsync(name, arg);
                if (r is IResult res) { await res.ExecuteAsync(h); return; }
                h.Response.ContentType = "application/json; charset=utf-8";
                await h.Response.WriteAsync(((JsonNode)r).ToJsonString(Json).Replace("{host}", c.Host));
                return;
            }
            h.Response.StatusCode = 404;
        }

        static void R(string route, Func<Call, object> run) { var sp = route.Split(' ', 2); Routes.Add((sp[0], sp[1].Split('/'), run)); }
        static JsonObject Msg(string text) => new() { ["message"] = text };
        static JsonObject Obj(string key, JsonNode value) => new() { [key] = value };
        static JsonArray Arr(IEnumerable<JsonNode> items) => new(items.ToArray());
        static string Digits(string s) => Regex.Replace(s ?? "", @"\D", "");
        static string Get(JsonObject o, string k) => o.FirstOrDefault(p => p.Key.Equals(k, StringComparison.OrdinalIgnoreCase)).Value?.ToString();
        static IEnumerable<JsonObject> Seeds(Call c, string key) => c.Seed(key).AsArray().Select(x => (JsonObject)x);
        static JsonObject Cota(Call c, int codigocota) => Seeds(c, "patrocinadores").SelectMany(g => g["cotas"].AsArray()).FirstOrDefault(x => I(x, "codigocota") == codigocota) as JsonObject;
        static IEnumerable<JsonObject> Others(Call c) { var me = I(c.User, "codigoconvidado"); return c.S.Users.Where(u => I(u, "codigoconvidado") != me); }
        static DateTime D(JsonNode n) => DateTime.Parse((string)n);
        static JsonObject Dia(JsonObject o, string start) { o["DiaSemana"] = Dias[(int)D(o[start]).DayOfWeek]; return o; }

        // A one-page PDF (the certificate)
        static byte[] Pdf(params string[] lines)
        {
            var text = string.Join("\n", lines.Select((l, i) => $"BT /F1 {(i == 0 ? 22 : 13)} Tf 60 {740 - i * 36} Td ({l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET"));
            var objs = new[] { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                $"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var sb = new StringBuilder("%PDF-1.4\n"); var offsets = new List<int>();
            for (int i = 0; i < objs.Length; i++) { offsets.Add(Encoding.Latin1.GetByteCount(sb.ToString())); sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
            int xref = Encoding.Latin1.GetByteCount(sb.ToString());
            sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n").Append(string.Concat(offsets.Select(o => $"{o:D10} 00000 n \n")));
            sb.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(sb.ToString());
        }

        static ServerApp()
        {
            // ---- sign-in: e-mail/password (#24), badge QR (#26), SMS (#25), password recovery (#27)
            R("POST api/login", c =>
            {
                var u = c.S.Users.FirstOrDefault(x => I(x, "codigousuario") != 0 && ((string)x["emailusuario"]).Equals(c.Form("emailUsuario").Trim(), StringComparison.OrdinalIgnoreCase) && (string)x["senha"] == c.Form("senhaUsuario"));
                return u == null ? new JsonObject { ["Token"] = null, ["message"] = "Login ou senha incorretos" } : c.S.Login(u, c.S.NewSession(u));
            });
            R("POST api/loginqr", c =>
            {
                var u = int.TryParse(c.Form("qrcode").Trim(), out var cc) ? c.S.UserByConvidado(cc) : null;
                return Obj("message", u == null ? new JsonObject() : c.S.Login(u, c.S.NewSession(u)));
            });
            R("POST api/loginsms", c =>
            {
                var tel = Digits(c.Form("telefone"));
                var u = tel == "" ? null : c.S.Users.FirstOrDefault(x => I(x, "codigousuario") != 0 && Digits((string)x["celularusuario"]) == tel);
                return Obj("dataUser", u == null
                    ? new JsonObject { ["dados"] = new JsonObject { ["codigousuario"] = 0 }, ["access_token"] = "", ["codigo"] = 0 }
                    : new JsonObject { ["dados"] = Dados(u), ["access_token"] = c.S.NewSession(u), ["codigo"] = Random.Shared.Next(1000, 10000) });
            });
            R("POST api/senha", c => Msg(c.S.Users.Any(x => I(x, "codigousuario") != 0 && ((string)x["emailusuario"]).Equals(c.Form("emailusuario").Trim(), StringComparison.OrdinalIgnoreCase))
                ? "E-mail de recuperação enviado com SUCESSO" : "E-mail não encontrado"));

            // ---- profile (#28, #29)
            R("GET api/meus-dados/codigousuario/{cu}", c => Obj("dataUsuario", Dados(c.User)));
            R("POST api/meus-dados", c =>
            {
                var u = c.User;
                if (c.Has("codigopessoa") && c.Int("codigopessoa") != I(u, "codigopessoa")) return Msg("Pessoa não confere com o usuário.");
                if (c.Has("cartaocor") && !Regex.IsMatch(c.Form("cartaocor"), "^[0-9A-Fa-f]{6},[0-9A-Fa-f]{6}$")) return Msg("Cor do cartão inválida.");
                byte[] img = null;
                try { if (c.Has("img")) img = Convert.FromBase64String(c.Form("img")); } catch (FormatException) { return Msg("Imagem inválida."); }
                if (c.Has("cartaocor")) u["cartaocor"] = c.Form("cartaocor").ToUpperInvariant();
                if (c.Has("celularusuario")) u["celularusuario"] = c.Form("celularusuario");
                if (c.Has("apelidopessoa")) { u["apelidopessoa"] = c.Form("apelidopessoa"); u["nomecracha"] = c.Form("apelidopessoa"); }
                if (img != null) { var name = $"{I(u, "codigopessoa")}-{c.S.NextId()}.jpg"; c.S.Uploads[name] = img; u["img"] = "{host}/public/uploads/" + name; }
                return Msg("Dados atualizados com SUCESSO");
            });
            R("GET public/uploads/{name}", c => c.S.Uploads.TryGetValue(c.P["name"], out var b) ? Results.File(b, "image/jpeg") : throw new HttpError(404));

            // ---- event (#5, #6, #7), lodging (#8)
            R("GET api/eventos/codigousuario/{cu}", c => { var u = c.User; return Obj("eventos", Arr(c.S.EventosDe(I(u, "codigoconvidado")).Select(e => c.S.Evento(u, e)))); });
            R("GET api/eventos/codigousuario/{cu}/codigoevento/{ce}", c => Obj("eventos", c.S.Evento(c.User, c.Event)));
            R("GET api/eventos/codigoevento/{ce}", c => { _ = c.User; return Obj("sobre", c.Seed("sobre").DeepClone()); });
            R("GET api/hospedagem/codigoconvidado/{cc}", c =>
            {
                var h = c.S.Seed["hospedagem"][I(c.User, "codigoconvidado").ToString()];
                var o = new JsonObject();
                foreach (var k in new[] { "dataTransporteChegada", "dataTransporteSaida", "dataHospedagem" }) o[k] = h?[k]?.DeepClone() ?? new JsonObject();
                return o;
            });

            // ---- agenda (#1, #2), activities (#3, #4), seating (#30), technical content (#31)
            R("GET api/agendas/codigoconvidado/{cc}/codigoevento/{ce}/tipoconvidado/{tc}/acompanhante/{ac}/lang/{lang}/timezone/**", c =>
            {
                int cc = I(c.User, "codigoconvidado"); bool ac = c.P["ac"] == "1";
                var items = Seeds(c, ac ? "agendaAcompanhantes" : "agenda").Select(a => (JsonObject)a.DeepClone()).ToList();
                if (!ac)
                    items.AddRange(Seeds(c, "atividades").Where(a => c.S.Inscritos[I(a, "CodigoAtividade")].Contains(cc)).Select(a => new JsonObject
                    {
                        ["NomeAtividade"] = (string)a["Nome"], ["TituloDescricao"] = (string)a["TipoAtividade"], ["Descricao"] = "", ["Categoria"] = "ATIVIDADE",
                        ["Local"] = (string)a["Local"], ["DataInicio"] = (string)a["DataInicio"], ["DataTermino"] = (string)a["DataTermino"], ["CodigoCota"] = 0,
                        ["NomeGrupo"] = "", ["CorGrupo"] = "", ["LogoPatrocinador"] = "", ["NomePatrocinador"] = "", ["Mapa"] = ""
                    }));
                foreach (var a in items) { Dia(a, "DataInicio"); a["IsCurrent"] = D(a["DataInicio"]) <= DateTime.Now && DateTime.Now < D(a["DataTermino"]); }
                return Obj(ac ? "dataAgendaAcompanhantes" : "dataAgenda", Arr(items.OrderBy(a => D(a["DataInicio"]))));
            });
            R("GET api/agendas/codigoconvidado/{cc}/codigoevento/{ce}/tipoconvidado/{tc}/ultimaatividade/{x}", c =>
            {
                _ = c.User;
                var last = Seeds(c, "agenda").Max(a => D(a["DataInicio"]));
                return Obj("inicioUltimaAtividade", Math.Round((last - DateTime.Now).TotalSeconds));
            });
            R("GET api/atividades/codigoconvidado/{cc}/codigoevento/{ce}/tipoconvidado/{tc}/lang/{lang}", c =>
            {
                int cc = I(c.User, "codigoconvidado");
                return Obj("atividadesEvento", Arr(Seeds(c, "atividades").Select(a =>
                {
                    var o = Dia((JsonObject)a.DeepClone(), "DataInicio"); var ins = c.S.Inscritos[I(a, "CodigoAtividade")];
                    o.Remove("inscritos"); o["TotalParticipantes"] = ins.Count; o["PresencaConvidado"] = ins.Contains(cc);
                    return o;
                })));
            });
            R("POST api/atividades", c =>
            {
                int cc = I(c.User, "codigoconvidado");
                var a = Seeds(c, "atividades").FirstOrDefault(x => I(x, "CodigoAtividade") == c.Int("codigoatividade"));
                if (a == null) return Msg("Atividade não encontrada.");
                var ins = c.S.Inscritos[I(a, "CodigoAtividade")]; int max = I(a, "NumeroMaxParticipantes");
                if (c.Form("acao") == "sim")
                {
                    if (ins.Contains(cc)) return Msg("DUPLICADO: você já está inscrito nesta atividade.");
                    if (max > 0 && ins.Count >= max) return Msg("Atividade sem vagas.");
                    ins.Add(cc);
                    return Msg("Inscrição realizada com SUCESSO");
                }
                if (c.Form("acao") != "não") return Msg("Ação inválida.");
                return ins.Remove(cc) ? Msg("Inscrição cancelada com SUCESSO") : Msg("Você não está inscrito nesta atividade.");
            });
            R("GET api/ensalamento/codigoeventoeve/{ce}/tipoconvidado/{tc}/codigoconvidado/{cc}/timezone/**", c =>
            {
                int me = I(c.User, "codigousuario");
                return Obj("agenda", Arr(Seeds(c, "ensalamento").Select(g => new JsonObject
                {
                    ["datainicio"] = (string)g["datainicio"], ["datatermino"] = (string)g["datatermino"], ["local"] = (string)g["local"],
                    ["atividadeatual"] = D(g["datainicio"]) <= DateTime.Now && DateTime.Now < D(g["datatermino"]),
                    ["participantes"] = Arr(g["batidas"].AsArray().Select(b =>
                    {
                        var p = c.S.Pessoa(c.S.UserByConvidado(I(b, "codigoconvidado")), me); p["Databatida"] = (string)b["databatida"];
                        return p;
                    }))
                })));
            });
            R("GET api/conteudo/codigoevento/{ce}", c => { _ = c.User; return Obj("conteudo", c.Seed("conteudo").DeepClone()); });

            // ---- participants (#9, #10, #11, #12)
            R("GET api/convidados/codigoevento/{ce}/codigoconvidado/{cc}", c => { int me = I(c.User, "codigousuario"); return Obj("dataConvidados", Arr(Others(c).Select(u => c.S.Pessoa(u, me)))); });
            R("GET api/convidados/codigoevento/{ce}/codigoconvidado/{cc}/agrupar/{x}", c =>
            {
                int me = I(c.User, "codigousuario"); var others = Others(c).ToList();
                var empresas = others.Where(u => I(u, "codigocota") != 0).GroupBy(u => I(u, "codigocota")).Select(g => new JsonObject
                {
                    ["NomePessoaEmpresa"] = (string)Cota(c, g.Key)?["nomeempresa"] ?? (string)g.First()["empresausuario"], ["NomeFantasia"] = (string)g.First()["empresausuario"],
                    ["Img"] = (string)Cota(c, g.Key)?["logo"] ?? "", ["Empresa"] = true, ["CodigoCotaConvidado"] = g.Key, ["Participantes"] = Arr(g.Select(u => c.S.Pessoa(u, me)))
                });
                var pessoas = others.Where(u => I(u, "codigocota") == 0).Select(u => new JsonObject
                {
                    ["NomePessoaEmpresa"] = (string)u["nomeusuario"], ["NomeFantasia"] = (string)u["empresausuario"], ["Img"] = (string)u["img"], ["Empresa"] = false,
                    ["CodigoCotaConvidado"] = I(u, "codigoconvidado"), ["Participantes"] = new JsonArray(c.S.Pessoa(u, me))
                });
                return Obj("dataConvidados", Arr(empresas.Concat(pessoas)));
            });
            R("GET api/convidados/codigoevento/{ce}/codigoconvidado/{cc}/codigoconvidadoview/{v}", c =>
            {
                _ = c.User; var u = c.S.UserByConvidado(c.Int("v")) ?? throw new HttpError(404, "Participante não encontrado.");
                return Obj("dataConvidados", new JsonObject { ["CodigoUsuario"] = I(u, "codigousuario"), ["administracaoempresa"] = I(u, "administracaoempresa") });
            });
            R("GET api/convidados/codigoevento/{ce}/reportGuests/{x}", c =>
            {
                _ = c.User;
                var guests = c.S.Users.Where(u => I(u, "codigousuario") != 0).Select(u => new JsonObject
                {
                    ["codigousuario"] = I(u, "codigousuario"), ["nomeusuario"] = (string)u["nomeusuario"], ["cargoevento"] = (string)u["cargousuario"], ["emailusuario"] = (string)u["emailusuario"],
                    ["cnpj"] = "", ["razaosocial"] = (string)u["empresausuario"], ["nomefantasia"] = (string)u["empresausuario"], ["segmentonome"] = (string)u["segmentoempresanome"],
                    ["administracaoempresanome"] = "", ["cidade"] = (string)u["cidadelogradouro"], ["estado"] = (string)u["estadologradouronome"], ["pais"] = "Brasil",
                    ["celularusuario"] = (string)u["celularusuario"], ["telefoneusuario"] = (string)u["telefoneusuario"]
                });
                var accepts = c.S.Consents.Values.SelectMany(a => new[] { ("emailaccept", "E-mail"), ("phoneaccept", "Telefone") }.Where(k => (bool?)a[k.Item1] == true)
                    .Select(k => new JsonObject { ["codigousuario"] = I(a, "codigousuario"), ["descricaoregistro"] = k.Item2 }));
                return Obj("dataRelatorio", new JsonObject { ["Guests"] = Arr(guests), ["Accepts"] = Arr(accepts) });
            });

            // ---- sponsors (#13, #14), stands (#15, #16), Fraterno points (#23)
            R("GET api/patrocinadores/tipoevento/{te}/codigoevento/{ce}/agrupar/{x}", c => { _ = c.User; return Obj("patrocinadores", Arr(Seeds(c, "patrocinadores").OrderBy(g => I(g, "ordem")).Select(g => g.DeepClone()))); });
            R("GET api/patrocinadores/codigoevento/{ce}/codigocota/{cota}", c =>
            {
                int cota = c.Int("cota") != 0 ? c.Int("cota") : I(c.User, "codigocota");
                _ = c.User;
                return Obj("patrocinador", Cota(c, cota)?.DeepClone() ?? throw new HttpError(404, "Patrocinador não encontrado."));
            });
            R("GET api/stands/codigoconvidado/{cc}/codigoevento/{ce}", c =>
            {
                int cc = I(c.User, "codigoconvidado");
                var l = Seeds(c, "stands").Select(s =>
                {
                    int cota = I(s, "codigocota"); var e = Cota(c, cota);
                    return (JsonNode)new JsonObject
                    {
                        ["codigocota"] = cota, ["nomeempresa"] = (string)e?["nomeempresa"], ["img"] = (string)e?["logo"], ["possuistand"] = (bool)s["possuistand"],
                        ["possuimultiplo"] = (bool)s["possuimultiplo"], ["lido"] = c.S.Visitas.Contains((cc, cota)), ["logotipopatrocinador"] = !string.IsNullOrEmpty((string)e?["logo"])
                    };
                }).ToList();
                return Obj("data", l.Count == 0 ? false : Arr(l));
            });
            R("POST api/stands", c =>
            {
                int cc = I(c.User, "codigoconvidado");
                var s = int.TryParse(c.Form("codigocota").Split('/').Last().Trim(), out var cota) ? Seeds(c, "stands").FirstOrDefault(x => I(x, "codigocota") == cota) : null;
                if (s == null) return Msg("QR Code inválido.");
                var tipo = (bool)s["possuistand"] ? "STAND" : "MULTIPLO";
                return Msg(c.S.Visitas.Add((cc, cota)) ? $"Visita ao {tipo} registrada com sucesso." : $"Visita ao {tipo} já registrada.");
            });
            R("GET api/fraterno/placeholder/{x}", c =>
            {
                int cc = I(c.User, "codigoconvidado"), pontos = 10 * c.S.Visitas.Count(v => v.Convidado == cc);
                return new JsonObject { ["pontos"] = pontos, ["categoria"] = Math.Min(5, pontos / 20), ["premiacoesUsuario"] = new JsonArray() };
            });

            // ---- news and cases (#17), awards (#18, #19), survey (#20, #21, #22)
            R("GET api/materias/codigoevento/{ce}/case/{cases?}", c =>
            {
                _ = c.User; bool cases = c.P["cases"] == "cases";
                return Obj("dataMaterias", Arr(Seeds(c, "materias").Where(m => (bool)m["case"] == cases).Select(m => { var o = (JsonObject)m.DeepClone(); o.Remove("case"); return o; })));
            });
            R("GET api/votacoes/codigousuario/{cu}/codigoevento/{ce}", c => { _ = c.User; return c.S.Seed["votacoes"].DeepClone(); });
            R("POST api/votacoes", c =>
            {
                int cc = I(c.User, "codigoconvidado");
                JsonObject Vote(string m, bool ok) => new() { ["message"] = m, ["status"] = ok };
                var v = c.S.Seed["votacoes"].AsObject().Select(p => p.Value).FirstOrDefault(x => I(x, "codigopremiacao") == c.Int("codigopremiacao"));
                if (v == null) return Vote("Premiação não encontrada.", false);
                if (I(v, "fase") != 2) return Vote("A votação não está aberta.", false);
                var ids = v["concorrentes"].AsArray().Select(k => I(k, "codigoconvidado") + I(k, "codigocase") + I(k, "codigocotaeve")).ToHashSet();
                var ops = c.Ints("opcao");
                if (ops.Count == 0 || ops.Any(o => !ids.Contains(o)) || ops.Distinct().Count() != ops.Count) return Vote("Opção de voto inválida.", false);
                int q = I(v, "quantidadeexigidavotos"), cat = c.Int("categoriavoto");
                if (q > 0 && ops.Count != q) return Vote($"Selecione {q} candidato(s).", false);
                if (c.S.Votos.Any(x => x.Usuario == cc && x.Premiacao == I(v, "codigopremiacao") && x.Categoria == cat)) return Vote("Você já votou nesta categoria.", false);
                c.S.Votos.Add((cc, I(v, "codigopremiacao"), cat, string.Join(",", ops)));
                return Vote("Voto registrado com sucesso!", true);
            });
            R("GET api/pesquisa/codigoconvidado/{cc}/codigoevento/{ce}/tipoconvidado/{tc}", c => { _ = c.User; return Obj("data", c.S.Seed["pesquisa"]?.DeepClone() ?? false); });
            R("GET api/pesquisa/codigoconvidado/{cc}/codigoevento/{ce}/tipoconvidado/{tc}/respondida/{x}", c =>
                Obj("data", new JsonObject { ["pesquisarespondida"] = c.S.Respostas.ContainsKey(I(c.User, "codigoconvidado")) }));
            R("POST api/pesquisa", c =>
            {
                int cc = I(c.User, "codigoconvidado");
                var answers = c.F?.Where(p => p.Key != "codigoconvidado").ToDictionary(p => p.Key, p => p.Value.ToString()) ?? new();
                if (answers.Count == 0) return Msg("Nenhuma resposta enviada.");
                if (!c.S.Respostas.TryAdd(cc, answers)) return Msg("Pesquisa já respondida.");
                return Msg("Pesquisa salva com sucesso.");
            });

            // ---- cards: contacts (#32), invites (#33), block state (#34), exchange (#35), QR exchange (#36), block toggle (#37); chat read marks (#38)
            R("GET api/cartoes/codigousuario/{cu}", c =>
            {
                int me = I(c.User, "codigousuario");
                return Obj("contatos", Arr(c.S.Contacts.Where(x => x.De == me).Select(x => c.S.Contato(c.S.UserByUsuario(x.Para), me, true))));
            });
            R("GET api/cartoes/codigousuario/{cu}/convites/{x}", c =>
            {
                int me = I(c.User, "codigousuario");
                return Obj("contatos", Arr(c.S.Invites.Where(x => x.Para == me).Select(x => c.S.Contato(c.S.UserByUsuario(x.De), me, false))));
            });
            R("GET api/cartoes/codigousuario/{dest}/codigousuariodestinatario/{cu}", c => Obj("bloqueado", c.S.Blocks.Contains((I(c.User, "codigousuario"), c.Int("dest")))));
            R("POST api/cartoes", c =>
            {
                int a = I(c.User, "codigousuario");
                if (c.Has("qrcode"))
                {
                    var b = int.TryParse(c.Form("qrcode").Trim(), out var q) ? c.S.UserByConvidado(q) : null;
                    return b == null || I(b, "codigousuario") == 0 ? Msg("QR Code inválido;0") : Msg(c.S.Exchange(a, I(b, "codigousuario")) + ";" + I(b, "codigousuario"));
                }
                if (c.Has("codigousuariodestinatario"))
                {
                    var r = new JsonObject();
                    if (!c.S.Consent(a, "exchangecardaccept")) r[a.ToString()] = c.S.Exchange(a, 0);
                    else foreach (var d in c.Ints("codigousuariodestinatario")) r[d.ToString()] = c.S.Exchange(a, d);
                    return Obj("message", r);
                }
                var t = c.S.UserByConvidado(c.Int("codigoconvidadodestinatario"));
                if (t == null || I(t, "codigousuario") == 0) return Obj("bloqueado", new JsonObject { ["message"] = "Contato não encontrado.", ["status"] = false });
                var pair = (a, I(t, "codigousuario"));
                bool blocked = !c.S.Blocks.Remove(pair);
                if (blocked) c.S.Blocks.Add(pair);
                return Obj("bloqueado", new JsonObject { ["message"] = blocked ? "Contato bloqueado com SUCESSO" : "Contato desbloqueado com SUCESSO", ["status"] = blocked });
            });
            R("POST api/mensagem", c =>
            {
                var read = c.S.Read(c.Me.Usuario, c.Ints("ids"));
                foreach (var m in read) c.Hub.Add((m.De, "ReadMessage", m.Id));
                return Msg($"{read.Count} mensagem(ns) marcada(s) como lida(s) com SUCESSO");
            });

            // ---- notification inbox, settings and push tokens (#39 to #46), push relay (#54) and the phone's pending pushes
            R("POST api/notification", c =>
            {
                var s = c.S;
                if (c.Has("mymessage"))
                    return Obj("message", Arr((s.Inbox.TryGetValue(c.Form("iduser"), out var l) ? l : new()).OrderByDescending(n => I(n, "IdMsg")).Select(n => n.DeepClone())));
                if (c.Has("idmarkupuser") || c.Has("idremoveuser"))
                {
                    bool remove = c.Has("idremoveuser");
                    var inbox = s.Inbox.TryGetValue(c.Form(remove ? "idremoveuser" : "idmarkupuser"), out var l) ? l : new();
                    var n = inbox.FirstOrDefault(x => I(x, "IdMsg") == c.Int(remove ? "idremovemsg" : "idmsgmarkup"));
                    if (n == null) return Msg("Notificação não encontrada.");
                    if (remove) inbox.Remove(n); else n["VerificaAbertura"] = false;
                    return Msg(remove ? "Notificação removida com SUCESSO" : "Notificação marcada como lida com SUCESSO");
                }
                if (c.Has("idsuserkey"))
                {
                    if (c.Form("remove") == "OK") return Msg(s.PushTokens.Remove(c.Form("tokenazure")) ? "Token removido com SUCESSO" : "Token não encontrado.");
                    s.PushTokens[c.Form("tokenazure")] = c.Form("idsuserkey");
                    return Msg("Token registrado com SUCESSO");
                }
                var id = c.Form("iduser");
                if (c.Has("isNewUserNotification")) return Msg(s.NotifConfigs.TryAdd(id, s.NotifConfig(id)) ? "Configurações criadas com SUCESSO" : "Configurações já existentes.");
                if (c.Has("isGetNotificationsConfig")) return Obj("message", s.NotifConfig(id).DeepClone());
                if (!c.Has("receivednotificationsaccept")) throw new HttpError(400, "Operação desconhecida.");
                var cfg = new JsonObject();
                foreach (var k in new[] { "receivednotificationsaccept", "warningseventaccept", "exchangecardaccept", "exchangemessagesaccept" }) cfg[k] = c.Bool(k);
                s.NotifConfigs[id] = cfg;
                return Msg("Configurações salvas com SUCESSO");
            });
            R("POST api/notifications", c =>
            {
                var n = (c.Body == null ? null : JsonNode.Parse(c.Body)) as JsonObject ?? throw new HttpError(400, "JSON esperado.");
                var to = (Get(n, "userssends") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (to.Length == 0) throw new HttpError(400, "userssends vazio.");
                var page = Get(n, "AbrirPagina") ?? "SEM DIRECIONAMENTO";
                foreach (var id in to)
                {
                    var item = c.S.AddInbox(id, new JsonObject
                    {
                        ["Titulo"] = Get(n, "titulont"), ["SubMensagem"] = Get(n, "submessagent"), ["Mensagem"] = Get(n, "message"), ["TipoDeNotificacao"] = Get(n, "typeofnotificationnt"),
                        ["AbrirPagina"] = page, ["Evento"] = Get(n, "Eventname"), ["CodigoEvento"] = Get(n, "Eventcode"), ["usersremove"] = Get(n, "usersremove"),
                        ["userssend"] = Get(n, "userssends"), ["urlImg"] = Get(n, "urlImg") ?? "", ["urlLink"] = Get(n, "urlLink") ?? ""
                    });
                    var setting = page == "ACEITAR" ? "exchangecardaccept" : page == "ChatMessage" ? "exchangemessagesaccept" : "receivednotificationsaccept";
                    if ((bool?)c.S.NotifConfig(id)[setting] == false) continue;
                    var push = new JsonObject
                    {
                        ["titulont"] = Get(n, "titulont"), ["submessagent"] = Get(n, "submessagent"), ["typeofnotificationnt"] = Get(n, "typeofnotificationnt"), ["message"] = Get(n, "message"),
                        ["abrirpagina"] = page, ["evento"] = Get(n, "Eventname"), ["idmodel"] = page == "ChatMessage" ? Get(n, "idmodel") : item["IdMsg"].ToString(),
                        ["usersremove"] = Get(n, "usersremove"), ["userssends"] = Get(n, "userssends"), ["urlImg"] = Get(n, "urlImg") ?? "", ["urlLink"] = Get(n, "urlLink") ?? "", ["eventcode"] = Get(n, "Eventcode")
                    };
                    (c.S.Pending.TryGetValue(id, out var l) ? l : c.S.Pending[id] = new()).Add(push);
                }
                return Msg($"Notificação enviada para {to.Length} usuário(s).");
            });
            R("GET push/pending", c =>
            {
                var q = c.H.Request.Query; var id = q["user"].ToString();
                if (id == "" && !c.S.PushTokens.TryGetValue(q["token"].ToString(), out id)) return Obj("pushes", new JsonArray());
                return Obj("pushes", Arr(c.S.Pending.Remove(id, out var l) ? l : new()));
            });

            // ---- app configuration (#47 to #53)
            R("POST api/configapp", c =>
            {
                var s = c.S; _ = c.Me; int cu = c.Int("codigousuario");
                if (c.Has("insertconfigexchangecard"))
                {
                    if (cu == 0) return Msg("Usuário inválido.");
                    s.Consents[cu] = new JsonObject { ["codigousuario"] = cu, ["emailaccept"] = c.Bool("emailaccept"), ["phoneaccept"] = c.Bool("phoneaccept"), ["exchangecardaccept"] = c.Bool("exchangecardaccept") };
                    return Msg("Configuração salva com SUCESSO");
                }
                if (c.Has("configexchangecard")) return Obj("message", s.Consents.TryGetValue(cu, out var a) ? a.DeepClone() : null);
                if (c.Has("optinReportGuest"))
                {
                    s.OptinsRelatorio.Add(new JsonObject { ["codigousuario"] = cu, ["codigoevento"] = c.Int("codigoevento"), ["ipaddress"] = c.Form("ipaddress"), ["deviceinfo"] = c.Form("deviceinfo"), ["data"] = Iso(DateTime.Now) });
                    return Msg("Opt-in registrado com SUCESSO");
                }
                if (c.Has("optinUseTerm"))
                {
                    s.Termos.TryAdd(cu, new JsonObject { ["id"] = s.NextId(), ["codigoevento"] = c.Int("codigoevento"), ["codigousuario"] = cu, ["deviceinfo"] = c.Form("deviceinfo"), ["ipuser"] = c.Form("ipaddress"), ["datareport"] = Iso(DateTime.Now) });
                    return Msg("Termo de uso aceito com SUCESSO");
                }
                if (c.Has("MyoptinUseTerm")) return Obj("message", s.Termos.TryGetValue(cu, out var t) ? t.DeepClone() : null);
                if (c.Has("versionapp")) return Obj("message", s.Seed["versionapp"].DeepClone());
                if (c.Has("SemanaConhecimento")) return Obj("message", s.Seed["semanaconhecimento"].DeepClone());
                throw new HttpError(400, "Operação desconhecida.");
            });

            // ---- SMS gateway (#55, #56) and the last SMS sent to a number
            R("POST request_token", c =>
            {
                if (c.Form("client_id") == "" || c.Form("client_secret") == "") throw new HttpError(401, "client_id e client_secret obrigatórios.");
                var token = Guid.NewGuid().ToString("N"); c.S.SmsTokens.Add(token);
                return new JsonObject { ["access_token"] = token, ["token_type"] = "bearer" };
            });
            R("POST sms/send", c =>
            {
                if (!c.S.SmsTokens.Contains(c.Form("access_token"))) throw new HttpError(401, "access_token inválido.");
                var destino = Digits(c.Form("destino"));
                if (destino == "" || c.Form("texto") == "") throw new HttpError(400, "destino e texto obrigatórios.");
                var id = c.S.NextId();
                c.S.SmsSent[destino] = new JsonObject { ["id"] = id, ["destino"] = destino, ["texto"] = c.Form("texto"), ["codigo"] = Regex.Matches(c.Form("texto"), @"\d+").LastOrDefault()?.Value ?? "", ["data"] = Iso(DateTime.Now) };
                return new JsonObject { ["status"] = "enviado", ["id"] = id, ["destino"] = destino };
            });
            R("GET sms/last/{numero}", c => c.S.SmsSent.TryGetValue(Digits(c.P["numero"]), out var m) ? m.DeepClone() : throw new HttpError(404, "Nenhum SMS enviado para esse número."));

            // ---- certificate: the link CertificadoDetailViewModel builds (hash checked as the app makes it)
            R("GET index/loginautomatico/codconv/{conv}/emailconv/{email}/senconv/{hash}/lasturl/**", c =>
            {
                var u = c.S.UserByConvidado(c.Int("conv"));
                string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
                if (u == null || (string)u["emailusuario"] != c.P["email"] || Md5(c.P["email"] + Md5("YOUR_SALT_HERE|" + c.P["conv"])) != c.P["hash"].ToLowerInvariant())
                    throw new HttpError(403, "Link de certificado inválido.");
                var e = c.S.Event0;
                return Results.File(Pdf("Certificado de participação", $"Certificamos que {u["nomeusuario"]} participou do evento", $"{e["nomeevento"]}, de {D(e["DataInicio"]):dd/MM/yyyy} a {D(e["DataTermino"]):dd/MM/yyyy}."), "application/pdf", "certificado.pdf");
            });
        }
    }
}
