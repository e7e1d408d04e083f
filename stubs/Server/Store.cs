// Stand-in for the TALLEMEX backend's database: the seed (seed.json beside this file, dates made relative to
// today at load) and, in memory, every state the app's calls change (sessions, enrolments, visits, votes, survey
// answers, consents, terms, notification inboxes/settings/push tokens, card invites, contacts, blocks, chat, SMS).
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace TALLEMEX.Server;

public class Store
{
    public record Session(int Usuario, int Convidado);
    public class Msg { public int Id, De, Para; public string Texto; public DateTime Data; public bool Lida; }

    public readonly JsonObject Seed;
    public readonly List<JsonObject> Users, Eventos;
    public readonly object Lock = new();
    public readonly Dictionary<string, Session> Sessions = new();
    public readonly Dictionary<int, HashSet<int>> Inscritos = new();        // codigoatividade -> codigoconvidado
    public readonly HashSet<(int Convidado, int Cota)> Visitas = new();
    public readonly List<(int Usuario, int Premiacao, int Categoria, string Opcao)> Votos = new();
    public readonly Dictionary<int, Dictionary<string, string>> Respostas = new(); // codigoconvidado -> answers
    public readonly Dictionary<int, JsonObject> Consents = new();           // codigousuario -> AcceptContactUser
    public readonly Dictionary<int, JsonObject> Termos = new();             // codigousuario -> UserTermAppModel
    public readonly List<JsonObject> OptinsRelatorio = new();
    public readonly Dictionary<string, JsonObject> NotifConfigs = new();    // iduser -> NotificationsConfigs
    public readonly Dictionary<string, string> PushTokens = new();          // tokenazure -> iduser
    public readonly Dictionary<string, List<JsonObject>> Inbox = new();     // iduser -> NotificationsModel
    public readonly Dictionary<string, List<JsonObject>> Pending = new();   // iduser -> push data (FCM keys)
    public readonly HashSet<(int De, int Para)> Invites = new(), Contacts = new(), Blocks = new();
    public readonly List<Msg> Messages = new();
    public readonly HashSet<string> SmsTokens = new();
    public readonly Dictionary<string, JsonObject> SmsSent = new();         // destino (digits) -> last SMS
    public readonly Dictionary<string, byte[]> Uploads = new();
    int lastId = 1000;

    public Store(string seedPath)
    {
        Seed = (JsonObject)Dates(JsonNode.Parse(File.ReadAllText(seedPath)));
        Users = Seed["users"].AsArray().Select(u => (JsonObject)u).ToList();
        Eventos = Seed["eventos"].AsArray().Select(e => (JsonObject)e).ToList();
        foreach (var a in Seed["atividades"].AsArray())
            Inscritos[I(a, "CodigoAtividade")] = a["inscritos"].AsArray().Select(x => (int)x).ToHashSet();
        foreach (var c in Seed["consents"].AsArray()) Consents[I(c, "codigousuario")] = (JsonObject)c.DeepClone();
        foreach (var p in Seed["invites"].AsArray()) Invites.Add(((int)p[0], (int)p[1]));
        foreach (var p in Seed["contacts"].AsArray()) { Contacts.Add(((int)p[0], (int)p[1])); Contacts.Add(((int)p[1], (int)p[0])); }
        foreach (var m in Seed["messages"].AsArray())
            Messages.Add(new Msg { Id = NextId(), De = I(m, "de"), Para = I(m, "para"), Texto = (string)m["texto"], Data = DateTime.Parse((string)m["data"]) });
        foreach (var n in Seed["notifications"].AsArray())
        {
            var o = (JsonObject)n.DeepClone(); var to = (string)o["to"]; o.Remove("to");
            AddInbox(to, o);
        }
    }

    public static int I(JsonNode n, string key) => n?[key] is JsonValue v ? (v.TryGetValue(out int i) ? i : int.TryParse(v.ToString(), out i) ? i : 0) : 0;
    public int NextId() => Interlocked.Increment(ref lastId);
    public static string Iso(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

    // "@d-1 08:00" = yesterday at 08:00, "@h2" = two hours after the current hour, " sql" = yyyy-MM-dd HH:mm:ss
    static JsonNode Dates(JsonNode n)
    {
        switch (n)
        {
            case JsonObject o: foreach (var k in o.Select(p => p.Key).ToList()) o[k] = Dates(o[k]?.DeepClone()); return o;
            case JsonArray a: for (int i = 0; i < a.Count; i++) a[i] = Dates(a[i]?.DeepClone()); return a;
            case JsonValue v when v.TryGetValue(out string s) && s.StartsWith('@'):
                var m = Regex.Match(s, @"^@([dh])(-?\d+)(?: (\d\d):(\d\d))?( sql)?$");
                if (!m.Success) return v;
                int off = int.Parse(m.Groups[2].Value), hh = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0, mm = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0;
                var now = DateTime.Now;
                var d = m.Groups[1].Value == "d" ? DateTime.Today.AddDays(off).AddHours(hh).AddMinutes(mm) : now.Date.AddHours(now.Hour + off);
                return m.Groups[5].Success ? d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Iso(d);
            default: return n;
        }
    }

    public JsonObject Event0 => (JsonObject)Eventos[0]["evento"];
    public IEnumerable<JsonObject> EventosDe(int cc) => Eventos.Where(e => e["convidados"].AsArray().Any(x => (int)x == cc));
    public int CodigoEvento => I(Event0, "codigoevento");
    public JsonObject UserByConvidado(int cc) => Users.FirstOrDefault(u => I(u, "codigoconvidado") == cc);
    public JsonObject UserByUsuario(int cu) => cu == 0 ? null : Users.FirstOrDefault(u => I(u, "codigousuario") == cu);
    public static string IdUser(JsonObject u) => I(u, "codigousuario") != 0 ? I(u, "codigousuario").ToString() : "0-" + I(u, "codigoconvidado");

    public string NewSession(JsonObject u)
    {
        var token = Guid.NewGuid().ToString("N");
        Sessions[token] = new Session(I(u, "codigousuario"), I(u, "codigoconvidado"));
        return token;
    }

    public Session SessionOf(string authorization)
    {
        var parts = (authorization ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var token = parts.Length == 2 && parts[0].Equals("Bearer", StringComparison.OrdinalIgnoreCase) ? parts[1] : parts.FirstOrDefault();
        return token != null && Sessions.TryGetValue(token, out var s) ? s : null;
    }

    // The user's registration in an event, by default the first of theirs (Eventos of #5/#6, Login.evento)
    public JsonObject Evento(JsonObject u, JsonObject ev = null)
    {
        var e = (JsonObject)(ev ?? EventosDe(I(u, "codigoconvidado")).First())["evento"].DeepClone();
        e["codigoconvidado"] = I(u, "codigoconvidado"); e["codigousuario"] = I(u, "codigousuario");
        e["tipoconvidado"] = I(u, "tipoconvidadocodigo"); e["emailusuario"] = (string)u["emailusuario"]; e["codigocota"] = I(u, "codigocota");
        return e;
    }

    public JsonObject Login(JsonObject u, string token) => new()
    {
        ["Token"] = token, ["codigousuario"] = I(u, "codigousuario"), ["codigoconvidado"] = I(u, "codigoconvidado"),
        ["emailusuario"] = (string)u["emailusuario"], ["nome"] = (string)u["nomeusuario"], ["apelido"] = (string)u["apelidopessoa"],
        ["cpf"] = (string)u["cpf"], ["datalogin"] = Iso(DateTime.Now), ["evento"] = Evento(u)
    };

    // DadosPessoais: the user's record less what stays on the server
    public static JsonObject Dados(JsonObject u)
    {
        var d = (JsonObject)u.DeepClone();
        foreach (var k in new[] { "senha", "cpf", "checkin", "codigocota", "codigoconvidado", "administracaoempresa" }) d.Remove(k);
        return d;
    }

    public bool Consent(int cu, string key) => Consents.TryGetValue(cu, out var c) && (bool?)c[key] == true;

    // One person as seen by the caller `me`: Participantes and Contato share these keys (matched case-insensitively)
    public JsonObject Pessoa(JsonObject u, int me)
    {
        int cu = I(u, "codigousuario");
        bool contato = Contacts.Contains((me, cu));
        return new JsonObject
        {
            ["CodigoUsuario"] = cu, ["CodigoConvidado"] = I(u, "codigoconvidado"), ["NomePessoa"] = (string)u["nomeusuario"],
            ["NomeFantasia"] = (string)u["empresausuario"], ["ApelidoPessoa"] = (string)u["apelidopessoa"], ["CargoPessoa"] = (string)u["cargousuario"],
            ["Img"] = (string)u["img"], ["TipoConvidado"] = (string)u["tipoconvidado"], ["tipoconvidadocodigo"] = I(u, "tipoconvidadocodigo"),
            ["Cartaocor"] = (string)u["cartaocor"], ["CheckIn"] = (bool?)u["checkin"] == true,
            ["CartaoEnviado"] = contato || Invites.Contains((me, cu)), ["CartaoTrocado"] = contato, ["Bloqueado"] = Blocks.Contains((me, cu)),
            ["Emailusuario"] = contato && Consent(cu, "emailaccept") ? (string)u["emailusuario"] : "",
            ["TelefoneUsuario"] = contato && Consent(cu, "phoneaccept") ? (string)u["telefoneusuario"] : "",
            ["CelularUsuario"] = contato && Consent(cu, "phoneaccept") ? (string)u["celularusuario"] : ""
        };
    }

    public JsonObject Contato(JsonObject u, int me, bool mensagens)
    {
        var c = Pessoa(u, me);
        c["CodigoDestinatario"] = me; c["NomeEvento"] = (string)Event0["nomeevento"]; c["CodigoEvento"] = CodigoEvento;
        if (mensagens)
            c["Mensagens"] = new JsonArray(Messages.Where(m => (m.De, m.Para) == (me, I(u, "codigousuario")) || (m.De, m.Para) == (I(u, "codigousuario"), me))
                .Select(m => (JsonNode)Mensagem(m, me)).ToArray());
        return c;
    }

    // Mensagem as seen by `viewer`: CodigoUsuario = the other person (the contact), CodigoDestinatario = the viewer
    public static JsonObject Mensagem(Msg m, int viewer) => new()
    {
        ["IdMensagem"] = m.Id, ["Texto"] = m.Texto, ["IsSender"] = m.De == viewer, ["DataEnvio"] = Iso(m.Data), ["Lida"] = m.Lida,
        ["Status"] = m.Lida ? "lida" : "enviada", ["CodigoUsuario"] = m.De == viewer ? m.Para : m.De, ["CodigoDestinatario"] = viewer
    };

    public Msg Send(int de, int para, string texto)
    {
        if (!Contacts.Contains((de, para))) throw new InvalidOperationException("Vocês ainda não trocaram cartões.");
        if (Blocks.Contains((para, de))) throw new InvalidOperationException("Mensagem não entregue: contato bloqueado.");
        var m = new Msg { Id = NextId(), De = de, Para = para, Texto = texto, Data = DateTime.Now };
        Messages.Add(m);
        return m;
    }

    // Marks the listed messages addressed to `me` as read; returns those newly read
    public List<Msg> Read(int me, IEnumerable<int> ids)
    {
        var read = Messages.Where(m => ids.Contains(m.Id) && m.Para == me && !m.Lida).ToList();
        read.ForEach(m => m.Lida = true);
        return read;
    }

    public JsonObject AddInbox(string iduser, JsonObject n)
    {
        n["IdMsg"] = NextId(); n["VerificaAbertura"] = true; n["dataatt"] ??= Iso(DateTime.Now); n["DataReceivedPush"] = n["dataatt"].ToString();
        n["userssend"] ??= iduser;
        (Inbox.TryGetValue(iduser, out var l) ? l : Inbox[iduser] = new()).Add(n);
        return n;
    }

    public JsonObject NotifConfig(string iduser) => NotifConfigs.TryGetValue(iduser, out var c) ? c : new JsonObject
    {
        ["receivednotificationsaccept"] = true, ["warningseventaccept"] = true, ["exchangecardaccept"] = true, ["exchangemessagesaccept"] = true
    };

    // The card exchange rule (#35/#36) for caller A and destination B; the text the app tests (TROCA / EFETUADA / ?)
    public string Exchange(int a, int b)
    {
        if (!Consent(a, "exchangecardaccept")) return "Você precisa habilitar a troca de cartões. Deseja configurar agora?";
        if (UserByUsuario(b) == null || a == b) return "Participante não encontrado.";
        if (Contacts.Contains((a, b))) return "TROCA EFETUADA anteriormente.";
        if (Invites.Remove((b, a))) { Contacts.Add((a, b)); Contacts.Add((b, a)); return "TROCA EFETUADA com SUCESSO."; }
        if (Invites.Contains((a, b))) return "TROCA PENDENTE: aguardando o aceite.";
        Invites.Add((a, b));
        return "TROCA SOLICITADA com SUCESSO.";
    }
}
