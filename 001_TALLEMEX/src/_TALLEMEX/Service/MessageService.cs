/*
 * The chat client: one instance for the signed-in user, holding the user's contacts.
 * issue 11: the hub connection (Constants.MessageSignalR), the local contact store
 * (ContatoDatabaseHelper) and sending and reading messages are not written yet. Until then
 * Connect and Disconnect open and close nothing, LoadContatosAsync takes the contacts from the
 * server, and the message calls throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;

namespace _TALLEMEX.Service
{
    public class MessageService
    {
        static MessageService instance;
        readonly Login user;
        readonly IHubApiService hubService;

        public List<Contato> ListaContatosBackup { get; set; } = new List<Contato>();
        public Mensagem LastMessage { get; set; }

        MessageService(Login user, IHubApiService hubService)
        {
            this.user = user;
            this.hubService = hubService;
        }

        public static MessageService GetInstance(Login user = null, IHubApiService hubService = null)
        {
            if (instance == null)
            {
                user = user ?? new BackupService().ReadLastBackup<Login>();
                instance = new MessageService(user, hubService ?? new HubApiService());
            }
            return instance;
        }

        public void ClearInstance()
        {
            instance = null;
        }

        public Task Connect()
        {
            return Task.CompletedTask;
        }

        public Task Disconnect()
        {
            return Task.CompletedTask;
        }

        public async Task LoadContatosAsync()
        {
            ListaContatosBackup = (await hubService.GetContatosAsync()).ToList();
        }

        public async Task AddOrUpdateContatosAsync(Contato contato)
        {
            throw new NotImplementedException("issue 11");
        }

        public async Task ReadMessage(int codigoUsuario, int idMensagem)
        {
            throw new NotImplementedException("issue 11");
        }

        public async Task SendMessage(int codigoUsuario, Mensagem mensagem, string nomeCracha)
        {
            throw new NotImplementedException("issue 11");
        }

        public async Task UpdateLidaMensagensAsync(List<int> idsMensagem)
        {
            throw new NotImplementedException("issue 11");
        }
    }
}
