// Stand-in for the app's SignalR chat hub (Constants.MessageSignalR = {host}/chatHub), which carries the contacts' live chat.
// The caller is the session of ?access_token= (or the Authorization header); each connection joins "user:{codigousuario}".
// Client -> server: SendMessage(codigoUsuarioDestinatario, texto, nomeRemetente) -> IdMensagem; ReadMessage(codigoUsuarioContato, idMensagem).
// Server -> client: ReceiveMessage(Mensagem) to the recipient, MessageSent(Mensagem) to the sender, ReadMessage(idMensagem) to the sender.
using Microsoft.AspNetCore.SignalR;

namespace TALLEMEX.Server;

public class ChatHub : Hub
{
    readonly Store S;
    public ChatHub(Store store) { S = store; }

    int Me => (int)Context.Items["cu"];

    public override async Task OnConnectedAsync()
    {
        var h = Context.GetHttpContext();
        var token = h?.Request.Query["access_token"].ToString();
        Store.Session se;
        lock (S.Lock) se = S.SessionOf(string.IsNullOrEmpty(token) ? h?.Request.Headers.Authorization.ToString() : token);
        if (se == null || se.Usuario == 0) { Context.Abort(); return; }
        Context.Items["cu"] = se.Usuario;
        await Groups.AddToGroupAsync(Context.ConnectionId, "user:" + se.Usuario);
    }

    public async Task<int> SendMessage(int codigoUsuarioDestinatario, string texto, string nomeRemetente)
    {
        if (string.IsNullOrWhiteSpace(texto)) throw new HubException("Mensagem vazia.");
        Store.Msg m;
        lock (S.Lock)
            try { m = S.Send(Me, codigoUsuarioDestinatario, texto); }
            catch (InvalidOperationException e) { throw new HubException(e.Message); }
        await Clients.Group("user:" + m.Para).SendAsync("ReceiveMessage", Store.Mensagem(m, m.Para));
        await Clients.Caller.SendAsync("MessageSent", Store.Mensagem(m, m.De));
        return m.Id;
    }

    public async Task ReadMessage(int codigoUsuarioContato, int idMensagem)
    {
        List<Store.Msg> read;
        lock (S.Lock) read = S.Read(Me, new[] { idMensagem });
        foreach (var m in read) await Clients.Group("user:" + m.De).SendAsync("ReadMessage", m.Id);
    }
}
