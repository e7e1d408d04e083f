/*
 * Builds the state for an activity detail page from one Agenda and handles the page's navigation
 * buttons. The constructor edits the passed Agenda in place. It adds an icon glyph for interactive
 * activities and decides whether a QRCODE direction label appears, based on the event type and
 * keywords in the activity text. It then looks up the sponsor quota in the last stored backup to
 * fill the description, logo, title and IsPat. Three lazily built commands close the modal, open
 * the sponsor detail with the quota found, or replace the modal with the QR scan page when the
 * activity text matches the direction keywords.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    /// <summary>
    /// ViewModel responsável por realizar mapeamento dos dados de uma atividade
    /// assim como delegar as ações de navegação para a View de detalhe de atividade.
    /// </summary>
    public class AgendaDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Atividade selecionada.
        /// </summary>
        public Agenda SelectedActivities { get; }
        /// <summary>
        /// Objeto do patrocinador selecionado.
        /// </summary>
        Cota PatrocinadorDescricao;
        /// <summary>
        /// Data exibida na view de detalhe da atividade.
        /// </summary>
        public string FormatDateDetail
        {
            get => formatDateDetail;
            set => SetProperty(ref formatDateDetail, value);
        }
        string formatDateDetail;

        /// <summary>
        /// Exibe icone de 4T na pagina de Agenda - Detalhe.
        /// </summary>
        public bool BoolFourTrobaNow
        {
            get => boolFourTrobaNow;
            set => SetProperty(ref boolFourTrobaNow, value);
        }
        bool boolFourTrobaNow;

        /// <summary>
        /// Icone de 4TNOW em Agenda Detalhe.
        /// </summary>
        public string FourTrobaNow
        {
            get => fourTrobaNow;
            set => SetProperty(ref fourTrobaNow, value);
        }
        string fourTrobaNow;

        /// <summary>
        /// Variável que controla o fechamento da tela de detalhe da atividade.
        /// </summary>
        public bool IsClosing
        {
            get => isClosing;
            set => SetProperty(ref isClosing, value);
        }
        bool isClosing;

        public bool Arquivo { get; set; }

        /// <summary>
        /// Controle de visibilidade da label de direções.
        /// </summary>
        public bool IsDirectionEnable
        {
            get => isDirectionEnable;
            set => SetProperty(ref isDirectionEnable, value);
        }
        bool isDirectionEnable;

        /// <summary>
        /// Texto da label de direção no detalhe da atividade.
        /// </summary>
        public string TextButtonDirection
        {
            get => textButtonDirection;
            set => SetProperty(ref textButtonDirection, value);
        }
        string textButtonDirection;

        /// <summary>
        /// Texto do botão de descrição do patrocinador.
        /// </summary>
        public string ButtonTextPat
        {
            get => buttonTextPat;
            set => SetProperty(ref buttonTextPat, value);
        }
        string buttonTextPat;

        public BaseViewModel baseView;
        INavigation navigation;

        /// <summary>
        /// Inicializa uma nova instância da classe
        /// <see cref="AgendaDetailViewModel"/>.
        /// </summary>
        /// <param name="Activitie">Atividade selecionada</param>
        /// <param name="nav">Componente abstrato de navegação do Xamarin Forms</param>
        public AgendaDetailViewModel
        (Agenda Activitie, INavigation nav)
        {
            // Starts true so the back command can close the page once; ExecuteMainCommand clears
            // it before popping.
            IsClosing = true;

            // Reset on the caller's Agenda object itself; it becomes true again below only when
            // the matched sponsor quota has institutional text.
            Activitie.IsPat = false;
            // The check ignores case through ToUpper, so a category of "Interactive" matches; the
            // same glyph string is set on both the Agenda and this view model.
            if (Activitie.Categoria != null && Activitie.Categoria.ToUpper().Contains("INTERACT"))
            {
                Activitie.BoolFourTroba = true;
                Activitie.FourTroba = "\ue900";
                BoolFourTrobaNow = true;
                FourTrobaNow = "\ue900";
            }

            ButtonTextPat = TranslateString.TranslateText("Conheça o patrocinador").ToUpper();

            // For the listed guest types and QR-code event types this whole block is skipped, so
            // IsDirectionEnable stays false and no direction label is shown.
            if (EventoAtual.tipoconvidado != (int)Enums.TipoObjetoAtividadeAvulso.Disparo_Privado &&
                EventoAtual.tipoconvidado != (int)Enums.TipoObjetoAtividadeAvulso.Sala_de_Transmissao &&
                EventoAtual.tipoconvidado != (int)Enums.TipoObjetoAtividadeAvulso.Sala_Principal &&
                EventoAtual.tipoconvidado != (int)Enums.TipoObjetoAtividadeAvulso.Reserva &&
                EventoAtual.tipoconvidado != (int)Enums.TipoObjetoAtividadeAvulso.Disparo &&
                EventoAtual.tipoconvidado != (int)Enums.TipoObjetoAtividadeAvulso.Agendamento &&
                EventoAtual.tipoevento != (int)Enums.TipoEvento.Quiosque_Qrcode &&
                EventoAtual.tipoevento != (int)Enums.TipoEvento.Sala_Reunioes_Qrcode &&
                EventoAtual.tipoevento != (int)Enums.TipoEvento.Plenaria_Qrcode)
            {
                // A category with accented "MÚLTIPLO" matches on its own. An unaccented category
                // also needs an accented name, and an unaccented name needs an accented title; an
                // unaccented location matches alone. Only the category has a null check, so name,
                // title and location must be non-null here.
                if (
                    (Activitie.Categoria != null && Activitie.Categoria.ToUpper().Contains("MÚLTIPLO")
                    ) || (Activitie.Categoria != null && Activitie.Categoria.ToUpper().Contains("MULTIPLO")
                        && Activitie.NomeAtividade.ToUpper().Contains("MÚLTIPLO")
                        ) || (Activitie.NomeAtividade.ToUpper().Contains("MULTIPLO")
                            && Activitie.TituloDescricao.ToUpper().Contains("MÚLTIPLO"))
                    || (Activitie.Local.ToUpper().Contains("MULTIPLO"))
                    )
                {
                    IsDirectionEnable = true;
                    TextButtonDirection = "QRCODE";
                }
                else if (
                    (Activitie.Categoria != null && Activitie.Categoria.ToUpper().Contains("NETWORK")
                    ) ||
                    (Activitie.NomeAtividade.ToUpper().Contains("NETWORK")
                    ) || (Activitie.TituloDescricao.ToUpper().Contains("NETWORK"))
                    || (Activitie.Local.ToUpper().Contains("NETWORK"))
                    )
                {
                    // "NETWORK" in any of the four fields gives the same label as the multiple
                    // case.
                    IsDirectionEnable = true;
                    TextButtonDirection = "QRCODE";
                }
            }

            // Assigned only after the Agenda has been adjusted; the property is get-only, so it
            // can be set only here.
            this.SelectedActivities = Activitie;

            // The sponsor lookup runs only for a positive quota code; otherwise
            // PatrocinadorDescricao stays null, and that null is what the sponsor command later
            // passes on.
            if (SelectedActivities.CodigoCota > 0)
            {
                var resultado = serviceBackup.ReadLastBackup<PatrocinadoresAgrupados>(
                            true, string.Empty);

                // Flattens every group's cotas and takes the first with the same code, so with
                // duplicates the first one wins; with no match the result is null and the block
                // below is skipped.
                PatrocinadorDescricao =
                    resultado.SelectMany(p => p.cotas).FirstOrDefault(c =>
                    c.codigocota == SelectedActivities.CodigoCota);

                if (PatrocinadorDescricao != null
                    && PatrocinadorDescricao.codigocota > 0)
                {
                    if (!string.IsNullOrEmpty(PatrocinadorDescricao.briefingatividade))
                    {
                        // The sponsor's briefing replaces the activity description; an empty
                        // briefing gives a translated placeholder text instead, so a matched quota
                        // always overwrites Descricao.
                        SelectedActivities.Descricao = PatrocinadorDescricao.briefingatividade;
                    }
                    else
                    {
                        SelectedActivities.Descricao = TranslateString.TranslateText("Nenhuma descrição foi informada pelo patrocinador para essa atividade.");
                    }
                    if (!string.IsNullOrEmpty(PatrocinadorDescricao.logo))
                    {
                        SelectedActivities.LogoPatrocinador = PatrocinadorDescricao.logo;
                    }
                    // Only a non-empty institutional text marks the activity as sponsored.
                    if (!string.IsNullOrEmpty(PatrocinadorDescricao.textoinstitucional))
                    {
                        SelectedActivities.IsPat = true;
                    }
                    if (!string.IsNullOrEmpty(PatrocinadorDescricao.temapalestra))
                    {
                        SelectedActivities.TituloDescricao = PatrocinadorDescricao.temapalestra;
                    }
                }

                // When the start date's text form is empty, the current time is used. This runs
                // only for activities with a quota code.
                if (string.IsNullOrEmpty(SelectedActivities.DataInicio.ToString()))
                {
                    SelectedActivities.DataInicio = DateTimeOffset.Now;
                }
            }

            // Fallback logo for any activity still without one, including those with no quota or a
            // sponsor without a logo.
            if (string.IsNullOrEmpty(SelectedActivities.LogoPatrocinador))
            {
                SelectedActivities.LogoPatrocinador = "generica.png";
            }

            // Read after the start date may have been filled above; Activitie and
            // SelectedActivities are the same object.
            FormatDateDetail = Activitie.ShowDisplayStartEndTime;

            navigation = nav;
            
            // The translation goes through shared static state: Text must be set before traducao
            // is read, and the result overwrites the quota's institutional text in place, after
            // IsPat has already been decided from it.
            if (PatrocinadorDescricao != null && !string.IsNullOrEmpty(PatrocinadorDescricao.textoinstitucional))
            {
                TranslateString.Text = PatrocinadorDescricao.textoinstitucional;
                PatrocinadorDescricao.textoinstitucional = TranslateString.traducao;
            }

        }

        /// <summary>
        /// Bind em .xaml botão voltar.
        /// </summary>
        public ICommand ShowMainCommand =>
           showMainCommand ?? (showMainCommand = new Command(async () =>
              await ExecuteMainCommand(),
                  () => IsEnabled));
        /// <summary>
        /// Backing field: the command is built on first access and reused, and its CanExecute reads
        /// IsEnabled on each query.
        /// </summary>
        ICommand showMainCommand;

        async Task ExecuteMainCommand()
        {
            
            // The flag is cleared before awaiting the pop, so a second tap during the animation
            // does nothing. It is never set back, so each instance closes the modal at most once,
            // and only while a modal is on the stack.
            if (
                IsClosing && Navigation != null && Navigation.ModalStack.Count > 0)
            {
                this.IsClosing = false;
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Bind em .xaml abrir página de descrição do patrocinador.
        /// </summary>
        public ICommand ShowPatrocinadorCommand =>
            showPatrocinadorCommand ?? (showPatrocinadorCommand = new Command(async () =>
                await ExecuteShowDetailPatrocinadorCommand(),
                    () => IsEnabled));

        ICommand showPatrocinadorCommand;

        /// <summary>
        /// pushAsync de página "Detalhes sobre o patrocinador".
        /// </summary>
        async Task ExecuteShowDetailPatrocinadorCommand()
        {
            // The current event is fetched at tap time and passed with the quota, which can be
            // null when no quota matched.
            var eventoAtual = HubService.EventoAtual();

            await PushAsyncModal<DetailPatrocinadorViewModel>(
                PatrocinadorDescricao, eventoAtual);
        }

        /// <summary>
        /// Bind em .xaml abrir página de direções.
        /// </summary>
        public ICommand PageDirection =>
            pageDirection ?? (pageDirection = new Command(async () =>
                await ExecuteDirectionsPageCommand(),
                    () => IsEnabled));

        ICommand pageDirection;

        /// <summary>
        /// pushAsync de página "Direções".
        /// </summary>
        async Task ExecuteDirectionsPageCommand()
        {
            var evento = HubService.EventoAtual();

            // This test is not the same as the constructor's. With a null category and the name
            // "Sala Múltiplo", it matches here but not there, because the constructor needs an
            // unaccented category for an accented name to count.
            if (
                   (SelectedActivities.Categoria != null &&
                   SelectedActivities.Categoria.ToUpper().Contains("MÚLTIPLO")
                   ) || (SelectedActivities.NomeAtividade.ToUpper().Contains("MÚLTIPLO")
                   || SelectedActivities.TituloDescricao.ToUpper().Contains("MÚLTIPLO"))
                   || SelectedActivities.Local.ToUpper().Contains("MULTIPLO")
                )
            {
                // With no current event the multiple branch does nothing, and the detail modal
                // stays open.
                if (evento != null)
                {
                    await Navigation.PopModalAsync();
                    await PushAsync<QrCodeScanViewModel>(evento);
                }

            }
            else if
                (
                SelectedActivities.Categoria != null &&
                SelectedActivities.Categoria.ToUpper().Contains("NETWORK")
                || (SelectedActivities.NomeAtividade.ToUpper().Contains("NETWORK")
                || SelectedActivities.TituloDescricao.ToUpper().Contains("NETWORK"))
                || SelectedActivities.Local.ToUpper().Contains("NETWORK")
                )
            {

                // The modal is popped first, so the scan page is pushed onto the main stack in
                // place of the detail page.
                await Navigation.PopModalAsync();
                await PushAsync<QrCodeScanViewModel>(evento);
            }
        }

    }
}
