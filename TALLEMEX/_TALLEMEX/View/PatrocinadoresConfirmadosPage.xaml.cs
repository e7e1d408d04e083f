/*
 * Declares a page type that inherits everything from BasePage and only records its XAML path by
 * attribute.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlFilePath("View\\PatrocinadoresConfirmadosPage.xaml")]
    public class PatrocinadoresConfirmadosPage : BasePage
    {
        public PatrocinadoresConfirmadosPage()
        {
        }
    }
}
