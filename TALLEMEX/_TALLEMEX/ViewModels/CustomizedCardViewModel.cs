/*
 * Drives the screen where the user picks a card's accent and text colours and saves them.
 * LoadAsync first runs CarregarCartao, which loads profile data from the server, falling back to
 * the stored login to build a guest card, and splits the stored "accent,text" pair into CollorCardR
 * and CollorCardL; it then highlights the black or white text-colour frame on the page at the top
 * of the navigation stack. The colour editor keeps hue, saturation, value and alpha as its state: sliders
 * write H, S and V, UpdateHex copies the result to the hex text and CollorCardR, and typing into
 * Hex parses back into H, S and V. Saving posts the pair without '#', then stores it in the
 * profile and the local backup before closing the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.UI.Util;
using _TALLEMEX.View;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged is listed again so the interface is served by the PropertyChanged
    /// event declared in the colour editor region, which the private SetProperty and
    /// RaisePropertyChanged below raise.
    /// </summary>
    public class CustomizedCardViewModel : BaseViewModel,INotifyPropertyChanged
    {
        private DadosPessoais userDetails;
        public DadosPessoais UserDetails
        {
            get => userDetails;
            set => SetProperty(ref userDetails, value);
        }

        /// <summary>
        /// Text colour as "#RRGGBB"; only CarregarCartao and the black and white frame commands set
        /// it.
        /// </summary>
        private string collorCardL;
        private double minimunCardHeight;
        /// <summary>
        /// Accent colour as "#RRGGBB"; CarregarCartao, UpdateHex and every read of Hex overwrite
        /// it.
        /// </summary>
        private string collorCardR;
        private bool labelColorMain;
        public ICommand SaveCardCollorUserCommand { get; }

        public ICommand ExecuteWhiteSelection { get; }
        public ICommand ExecuteBlackSelection { get; }

        /// <summary>
        /// Guards against repeated saves: it is false while a save runs and stays false after a
        /// successful save, because the page is then popped.
        /// </summary>
        bool SaveClick = true;

        public string CollorCardL
        {
            get => collorCardL;

            set => SetProperty(ref collorCardL, value);
        }

        public double MinimunCardHeight
        {
            get => minimunCardHeight;
            set => SetProperty(ref minimunCardHeight, value);
        }

        public string CollorCardR
        {
            get => collorCardR;
            set => SetProperty(ref collorCardR, value);
        }

        public bool LabelColorMain
        {
            get => labelColorMain;
            set
            {
                SetProperty(ref labelColorMain, value);
            }
        }

        public CustomizedCardViewModel(DadosPessoais userDetails)
        {
            LabelColorMain = true;
            UserDetails = userDetails;
            SaveCardCollorUserCommand = new Command(async () => await ExecuteSaveCardCollorUserCommand(),()=> IsEnabled);
            ExecuteWhiteSelection = new Command(() => ExecuteWhiteFrameSelection());
            ExecuteBlackSelection = new Command(() => ExecuteBlackFrameSelection());
            // Starting minimum height of the card, in layout units.
            MinimunCardHeight = 250;
        }

        public async Task CarregarCartao()
        {
            LoadingValues = true;
            var dd = await HubService.GetDadosPessoaisAsync();

            // Server data wins only when it carries a colour; otherwise the UserDetails given to
            // the constructor is kept if it has one.
            if (!string.IsNullOrEmpty(dd?.cartaocor))
            {
                UserDetails = dd;
            }
            else
            {
                if (UserDetails == null || string.IsNullOrEmpty(UserDetails.cartaocor))
                {
                    // A guest card is built from the last stored login, and only when that login
                    // has an email.
                    var login = serviceBackup.ReadLastBackup<Login>();

                    if (login != null && !string.IsNullOrEmpty(login.emailusuario))
                    {
                        UserDetails = new DadosPessoais()
                        {
                            caminhoimagem = "CIO.png",
                            cargousuario = "Nenhum Dado encontrado",
                            cartaocor = "ff0000,000000",
                            nomecracha = login.emailusuario,
                            nomeusuario = login.emailusuario,
                            codigousuario = login.codigousuario,
                            emailusuario = login.emailusuario,
                            empresausuario = "fenbeLia",
                            nivelcargousuario = 1108,
                            telefoneusuario = "55 (00) 0000-0000",
                            nivelcargousuarionome = "Convidado",
                            segmentoempresanome = "fenbeLia",
                            cependereco = "00.000-000",
                            nomelogradouro = "Endereço da rua",
                            numerologradouro = "000",
                            complementologradouro = "compremento",
                            cidadelogradouro = "Cidade",
                            estadologradouro = 0,
                            estadologradouronome = "Estado"
                        };
                    }
                }
            }
            

            // The stored pair is "accent,text", so index 1 feeds the left (text) colour. Example:
            // "ff0000,000000" gives CollorCardR "#ff0000" and CollorCardL "#000000". A part that
            // is not exactly six hex digits is left as it is, without '#'.
            var partes = UserDetails?.cartaocor?.Split(',');
            CollorCardL = partes != null && partes.Length > 1 ? Regex.Replace(partes[1], "^([0-9a-fA-F]{6})$", "#$1") : "#000000";
            CollorCardR = partes != null ? Regex.Replace(partes[0], "^([0-9a-fA-F]{6})$", "#$1") : "";
            // Only the accent is checked. Example: "f00,000000" leaves "f00" untouched; three
            // digits are fewer than six, so both colours reset to red and black.
            if (CollorCardR.Replace("#", "").Length < 6)
            {
                CollorCardR = "#FF0000";
                CollorCardL = "#000000";
            }

            // A card without an image gets one of two bundled images, chosen by tipoconvidado.
            if (UserDetails != null && string.IsNullOrEmpty(UserDetails.img))
            {
                if (UserDetails.tipoconvidado == "cxo")
                    UserDetails.img = "CIO.png";
                else
                    UserDetails.img = "Pat.png";
            }            
            LoadingValues = false;
        }

        public override async Task LoadAsync()
        {
            await CarregarCartao();
            var master = GetMaster();
            // The frames are reached through the page at the top of the detail navigation stack;
            // if another page is on top, no border changes.
            CustomizedCardPage customizedCard = master.Detail.Navigation.NavigationStack.LastOrDefault() as CustomizedCardPage;
            if (customizedCard != null)
            {
                // Green border marks the selected frame, the other becomes transparent.
                if (string.Equals(CollorCardL, "#FFFFFF", StringComparison.OrdinalIgnoreCase))
                {
                    customizedCard.CustomWhiteFrame.BorderColor = Color.FromHex("#8DC63F");
                    customizedCard.CustomBlackFrame.BorderColor = Color.Transparent;
                }
                else
                {
                    customizedCard.CustomBlackFrame.BorderColor = Color.FromHex("#8DC63F");
                    customizedCard.CustomWhiteFrame.BorderColor = Color.Transparent;
                }
            }

            EventColor = Application.Current.Resources["GrayBarCollorDefault"].ToString();

            // Assigning Hex runs its setter, which parses the accent into H, S and V so the
            // sliders start at the saved colour.
            Hex = CollorCardR.Replace("#","");
            LoadingValues = false;
        }
        /// <summary>
        /// Validates the accent, checks connectivity, posts the colour pair and, on success,
        /// persists it locally and leaves the page. Any failure shows an alert and allows another
        /// try.
        /// </summary>
        private async Task ExecuteSaveCardCollorUserCommand()
        {
            if (SaveClick)
            {
                // Same length rule as CarregarCartao: under six digits after removing '#' is
                // refused before anything is sent.
                if (CollorCardR.Replace("#", "").Length < 6)
                {
                    await DisplayAlertApp("Aviso", "O código informado não é valido. Informe um condigo valido para sua cor de detalhe do cartão.", "OK");
                    LoadingValues = false;
                    return;
                }
                LoadingValues = true;
                SaveClick = false;
                var verify = await ConnectionsService.VerifyConnect();
                if (verify == true)
                {

                    // Example: "#FF0000" and "#000000" become "FF0000,000000", the same
                    // accent-first order CarregarCartao splits.
                    var corcartao = CollorCardR + "," + CollorCardL;
                    corcartao = corcartao.Replace("#", "");

                    var result = await HubService.PostMeusDadosAsync(corcartao, 0, null, "", "");
                    if (result)
                    {
                        // The saved pair is copied into the profile and the local backup so later
                        // loads see it even without a server reply.
                        if (UserDetails != null)
                        {
                            UserDetails.cartaocor = corcartao;
                            serviceBackup.WriteLastBackup(UserDetails);
                        }
                        LoadingValues = false;
                        await DisplayAlertApp("Aviso", "A cor do seu cartão foi alterada com sucesso.", "OK");

                        await Navigation.PopAsync();
                    }
                    else
                    {
                        // Re-enables saving so the user can retry after a failed post.
                        SaveClick = true;
                        await DisplayAlertApp("Aviso", "Não foi possivel alterar a cor do seu cartão, verifique sua conexão e tente novamente.", "OK");
                    }
                }
                else
                {
                    SaveClick = true;
                    await DisplayAlertApp("Aviso", "Não foi possivel alterar a cor do seu cartão, verifique sua conexão e tente novamente.", "OK");
                }
            }
            LoadingValues = false;
        }

        /// <summary>
        /// Highlights the black frame and makes the card text black; the accent is unchanged.
        /// </summary>
        private void ExecuteBlackFrameSelection()
        {
            var master = GetMaster();
            CustomizedCardPage customizedCard = master.Detail.Navigation.NavigationStack.LastOrDefault() as CustomizedCardPage;
            if (customizedCard != null)
            {
                customizedCard.CustomBlackFrame.BorderColor = Color.FromHex("#8DC63F");
                customizedCard.CustomWhiteFrame.BorderColor = Color.Transparent;
            }            
            CollorCardL = "#000000";
        }

        /// <summary>
        /// Highlights the white frame and makes the card text white; the accent is unchanged.
        /// </summary>
        private void ExecuteWhiteFrameSelection()
        {
            var master = GetMaster();
            CustomizedCardPage customizedCard = master.Detail.Navigation.NavigationStack.LastOrDefault() as CustomizedCardPage;
            if (customizedCard != null)
            {
                customizedCard.CustomWhiteFrame.BorderColor = Color.FromHex("#8DC63F");
                customizedCard.CustomBlackFrame.BorderColor = Color.Transparent;
            }            
            CollorCardL = "#FFFFFF";
        }

        #region editor de cores
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isAlphaEnabled = true;
        public bool IsAlphaEnabled
        {
            get { return _isAlphaEnabled; }
            set { SetProperty(ref _isAlphaEnabled, value); }
        }

        private double luminousChange;
        public double LuminousChange
        {
            get => luminousChange;
            set
            {
                SetProperty(ref luminousChange, value);
            }
        }
        private string luminousThis;
        public string LuminousThis
        {
            get => luminousThis;
            set
            {
                SetProperty(ref luminousThis, value);
            }
        }

        /// <summary>
        /// Computed from H, S, V and A on every read. Setting it goes through the A, H, S and V
        /// setters, so each changed channel raises its own notifications.
        /// </summary>
        public Color Color
        {
            get => SKColor.ToFormsColor();
            set
            {
                SKColor c = value.ToSKColorUtil();
                // SkiaSharp's ToHsv gives hue in 0–360 and saturation and value in 0–100; alpha is
                // taken separately from the colour.
                c.ToHsv(out float h, out float s, out float v);
                A = c.Alpha;
                H = h;
                S = s;
                V = v;
            }
        }

        /// <summary>
        /// atualiza o textBox quando o usuario mecxe em um slider
        /// </summary>
        public void UpdateHex()
        {
            // Writes the backing field directly under the name "Hex", so the Hex setter's
            // filtering and parsing are skipped and the slider values are not fed back into H, S
            // and V.
            SetProperty(ref _hex, Color.ToRgbHex(), "Hex");
            CollorCardR = "#" + Color.ToRgbHex();
        }

        /// <summary>
        /// Example: luminosities 1 and 0 give (1 + 0.05) / (0 + 0.05) = 21; two equal luminosities
        /// give 1.
        /// </summary>
        private double contrast(Color rgb1, Color rgb2)
        {
            // http://www.w3.org/TR/2008/REC-WCAG20-20081211/#contrast-ratiodef
            double l1 = rgb1.Luminosity;
            double l2 = rgb2.Luminosity;

            double brightest = Math.Max(l1, l2);
            double darkest = Math.Min(l1, l2);
            return (brightest + 0.05) / (darkest + 0.05);
        }

        public SKColor SKColor => SKColorUtil.FromHsv(H, S, V, A);
        /// <summary>
        /// Pure hue at full saturation and value, opaque, independent of the current S, V and A.
        /// </summary>
        public Color HueColor => SKColorUtil.FromHsv(H, 100, 100, 255).ToFormsColor();
        
        /// <summary>
        /// Held without '#'.
        /// </summary>
        private string _hex = "000000";
        /// <summary>
        /// <para><c>input example: </c>ff0034 or #ff0034</para>
        /// </summary>
        public string Hex
        {
            get
            {
                // Every read also copies the hex into CollorCardR, so a binding refresh keeps the
                // accent in step with the text.
                CollorCardR = "#" + _hex;
                return _hex;
            }
            set
            {
                //Filter to ensure it's actually hex chars
                StringBuilder builder = new StringBuilder();
                // Keeps only hex digits. Example: "#ff0034" becomes "ff0034", and "g12" becomes
                // "12".
                foreach (char c in value)
                {
                    if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || c >= 'A' && c <= 'F')
                    {
                        builder.Append(c);
                    }
                }
                value = builder.ToString();

                // SetProperty raises "Hex" and returns true only when the filtered text differs
                // from the stored one.
                if (SetProperty(ref _hex, value))
                {
                    // Text shorter than three digits is stored but does not change the colour.
                    if (value.Length >= 3)
                    {
                        Color clr = Color.FromHex(value);
                        // A Default result from parsing is replaced by white.
                        if (clr == Color.Default)
                            clr = Color.White;

                        SKColor c = clr.ToSKColorUtil();
                        c.ToHsv(out float h, out float s, out float v);

                        // Backing fields are set directly rather than through the H, S and V
                        // setters, so "Color" is raised once. Alpha is never changed by typed hex.
                        bool changedH = SetProperty(ref _h, h, "H");
                        bool changedS = SetProperty(ref _s, s, "S");
                        bool changedV = SetProperty(ref _v, v, "V");

                        if (changedH || changedS || changedV)
                            RaisePropertyChanged("Color");
                        if (changedH)
                            RaisePropertyChanged("HueColor");
                    }
                }
            }
        }

        private float _h;
        private float _s;
        private float _v;
        /// <summary>
        /// Alpha starts fully opaque.
        /// </summary>
        private byte _a = 255;

        public byte A { get => _a; set { if (SetProperty(ref _a, value, "A")) RaisePropertyChanged("Color"); } }

        /// <summary>
        /// A hue change also raises HueColor, because that colour depends on H alone.
        /// </summary>
        public float H
        {
            get => _h;
            set
            {
                if (SetProperty(ref _h, value, "H"))
                {
                    RaisePropertyChanged("Color");
                    RaisePropertyChanged("HueColor");
                }
            }
        }
        public float S { get => _s; set { if (SetProperty(ref _s, value, "S")) RaisePropertyChanged("Color"); } }

        public float V { get => _v; set { if (SetProperty(ref _v, value, "V")) RaisePropertyChanged("Color"); } }

        /// <summary>
        /// Returns true only when the value changed. Every two-argument SetProperty call in this
        /// class binds to this overload, with the caller's member name as the property name.
        /// </summary>
        private bool SetProperty<T>(ref T obj, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(obj, value))
                return false;
            obj = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises the PropertyChanged event declared in this class; nothing happens when no handler
        /// is attached.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
