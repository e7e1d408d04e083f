/*
 * Code-behind for a contacts page holding a list and a search box that a button shows or hides.
 * The view model is read from BindingContext by a cast that gives null if another type is bound.
 */
using System.Threading.Tasks;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContatosPage : BasePage
    {
        private ContatosViewModel ViewModel => BindingContext as ContatosViewModel;

        public ContatosPage()
        {
            InitializeComponent();

			BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection on each appearance lets the same contact be picked again
            // after returning.
            ListViewContatos.SelectedItem = null;
        }


        async void SearchCommand(object sender, System.EventArgs e)
        {
            // The press animation finishes before the search box is toggled.
            await ButtonSearch.ScaleTo(0.9, 50, Easing.Linear);
            await Task.Delay(100);
            await ButtonSearch.ScaleTo(1, 50, Easing.Linear);

            if (!FrameEntry.IsVisible)
            {
                FrameEntry.IsVisible = true;
                EntrySearch.Focus();
            }
            else
            {
                FrameEntry.IsVisible = false;
                // Hiding the box also empties its text, so no search text stays in the entry once
                // it is closed.
                if (!string.IsNullOrEmpty(EntrySearch.Text))
                {
                    EntrySearch.Text = string.Empty;
                }
            }
        }
    }
}
