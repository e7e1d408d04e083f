/*
 * The chat client: one instance for the signed-in user, holding the user's contacts.
 * It keeps the contacts and their messages in the local store (ContatoDatabaseHelper, SQLite),
 * talks to the chat hub at Constants.MessageSignalR (SignalR, the user's token as access token)
 * and raises the app's own events through MessagingCenter: "ReceiveMessage" and
 * "AddMensagemPage" (Mensagem) for a message received, "ReadMensagemPage" (IdMensagem) when the
 * contact read one of the user's messages. A received message that no open chat marks as read
 * is shown as a local notification (ILocalPush).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Forms;

namespace _TALLEMEX.Service
{
    public class MessageService
    {
        static MessageService instance;
        readonly Login user;
        readonly IHubApiService hubService;
        readonly ContatoDatabaseHelper<ContatoDatabaseContext> database = new ContatoDatabaseHelper<ContatoDatabaseContext>();
        readonly SemaphoreSlim databaseLock = new SemaphoreSlim(1);
        HubConnection hubConnection;

        public List<Contato> ListaContatosBackup { get; set; } = new List<Contato>();
        public Mensagem LastMessage { get; set; }

        MessageService(Login user, IHubApiService hubService)
        {
            this.user = user;
            this.hubService = hubService;
        }

        /// <summary>
        /// The instance of the signed-in user; made on the first call that knows a user (the one
        /// given, else the backed-up login). Null while no user with a codigousuario is known.
        /// </summary>
        public static MessageService GetInstance(Login user = null, IHubApiService hubService = null)
        {
            if (instance == null)
            {
                user = user ?? new BackupService().ReadLastBackup<Login>();
                if (user == null || user.codigousuario == 0)
                    return null;
                instance = new MessageService(user, hubService ?? new HubApiService());
            }
            return instance;
        }

        public void ClearInstance()
        {
            instance = null;
        }

        public async Task Connect()
        {
            if (hubConnection == null)
            {
                hubConnection = new HubConnectionBuilder()
                    .WithUrl(Constants.MessageSignalR, options => options.AccessTokenProvider = () => Task.FromResult(user.Token))
                    .WithAutomaticReconnect()
                    .Build();
                hubConnection.On<Mensagem>("ReceiveMessage", mensagem => Device.BeginInvokeOnMainThread(async () => await ReceiveMessage(mensagem)));
                hubConnection.On<int>("ReadMessage", idMensagem => Device.BeginInvokeOnMainThread(async () => await MessageRead(idMensagem)));
            }
            if (hubConnection.State == HubConnectionState.Disconnected)
            {
                try
                {
                    await hubConnection.StartAsync();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERRO CHAT: " + ex.Message);
                }
            }
        }

        public async Task Disconnect()
        {
            if (hubConnection != null)
            {
                await hubConnection.DisposeAsync();
                hubConnection = null;
            }
        }

        /// <summary>
        /// Stores the contacts the server gives (with their messages) and reads the user's contacts
        /// back from the local store, so the list stays when the server cannot be reached.
        /// </summary>
        public async Task LoadContatosAsync()
        {
            var contatos = (await hubService.GetContatosAsync()).ToList();
            await databaseLock.WaitAsync();
            try
            {
                if (contatos.Count > 0)
                    await database.AddOrUpdateContatosAsync(contatos);
                ListaContatosBackup = (await database.GetContatosAsync(user.codigousuario)).ToList();
            }
            finally
            {
                databaseLock.Release();
            }
        }

        public async Task AddOrUpdateContatosAsync(Contato contato)
        {
            await databaseLock.WaitAsync();
            try
            {
                await database.AddOrUpdateContatosAsync(new[] { contato });
            }
            finally
            {
                databaseLock.Release();
            }
        }

        /// <summary>Tells the hub that the user read the contact's message.</summary>
        public async Task ReadMessage(int codigoUsuario, int idMensagem)
        {
            try
            {
                await Connect();
                await hubConnection.InvokeAsync("ReadMessage", codigoUsuario, idMensagem);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERRO CHAT: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the message (already in the contact's list) through the hub; once the hub gives
        /// its IdMensagem it is "enviada" and stored. A message the hub refuses stays "enviando".
        /// </summary>
        public async Task SendMessage(int codigoUsuario, Mensagem mensagem, string nomeCracha)
        {
            mensagem.CodigoUsuario = codigoUsuario;
            mensagem.CodigoDestinatario = user.codigousuario;
            try
            {
                await Connect();
                mensagem.IdMensagem = await hubConnection.InvokeAsync<int>("SendMessage", codigoUsuario, mensagem.Texto, nomeCracha);
                mensagem.Status = "enviada";
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERRO CHAT: " + ex.Message);
                return;
            }
            var contato = ListaContatosBackup.FirstOrDefault(c => c.CodigoUsuario == codigoUsuario);
            if (contato != null)
                await AddOrUpdateContatosAsync(contato);
        }

        public async Task UpdateLidaMensagensAsync(List<int> idsMensagem)
        {
            await hubService.UpdateLidaMensagensAsync(idsMensagem);
        }

        async Task ReceiveMessage(Mensagem mensagem)
        {
            var contato = ListaContatosBackup.FirstOrDefault(c => c.CodigoUsuario == mensagem.CodigoUsuario);
            if (contato == null)
            {
                await LoadContatosAsync();
                contato = ListaContatosBackup.FirstOrDefault(c => c.CodigoUsuario == mensagem.CodigoUsuario);
                if (contato == null)
                    return;
            }
            var existente = contato.Mensagens.FirstOrDefault(m => m.IdMensagem == mensagem.IdMensagem);
            if (existente == null)
                contato.Mensagens.Add(mensagem);
            else
                mensagem = existente;

            MessagingCenter.Send(this, "ReceiveMessage");
            // An open chat with this contact marks the message read as it gets it.
            MessagingCenter.Send(this, "AddMensagemPage", mensagem);
            await AddOrUpdateContatosAsync(contato);

            if (!mensagem.Lida)
                DependencyService.Get<ILocalPush>()?.SendLocalNotificationFromMessage(contato);
        }

        async Task MessageRead(int idMensagem)
        {
            var contato = ListaContatosBackup.FirstOrDefault(c => c.Mensagens.Any(m => m.IdMensagem == idMensagem && m.IsSender));
            if (contato != null)
            {
                contato.Mensagens.First(m => m.IdMensagem == idMensagem).Lida = true;
                await AddOrUpdateContatosAsync(contato);
            }
            MessagingCenter.Send(this, "ReadMensagemPage", idMensagem);
        }
    }
}
