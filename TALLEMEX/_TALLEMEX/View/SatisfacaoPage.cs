/*
 * Builds in code the list cell for a multiple-choice alternative: a 24-unit checkbox image in the
 * first column and the alternative's bound title in the second. The page constructor creates
 * SatisfacaoItemTemplate with parentValues holding the page. LoadDataTemplate then uses that array
 * for two lookups: FindReference finds the named page element whose BindingContext supplies
 * CheckBoxCommand, and FindResource finds the title style. A DataTrigger on Resposta swaps the
 * image between its off and on states.
 */
namespace _TALLEMEX.View {
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    
    
    public partial class SatisfacaoPage : BasePage {
        
        private sealed partial class SatisfacaoItemTemplate {
            
            /// <summary>
            /// The objects searched, in order, by FindReference and FindResource. While it is null,
            /// name lookups return null and resource lookups go straight to the application
            /// resources.
            /// </summary>
            internal object[] parentValues;
            
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                // Gives each cell its own name scope, separate from the page's.
                NameScope.SetNameScope(cell, new NameScope());
                
                var grid = new Grid { Margin = new Thickness(15, 5), ColumnSpacing = 10 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                
                var check = new Image { Source = ImageSource.FromFile("multi_off.png"), HeightRequest = 24, WidthRequest = 24 };
                Grid.SetColumn(check, 0);
                
                var tap = new TapGestureRecognizer();
                // The command comes from the BindingContext of the named page element rather than
                // from the row. The parameter binding "." passes the row's own item, so the
                // command knows which alternative was tapped.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CheckBoxCommand", source: FindReference("SatisfacaoPageView")));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                check.GestureRecognizers.Add(tap);
                
                // The off image set above stays as the default. Only when the item's Resposta
                // equals "X" does the setter show the on image, and it reverts when the value
                // changes.
                var answered = new DataTrigger(typeof(Image)) { Binding = new Binding("Resposta"), Value = "X" };
                answered.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("multi_on.png") });
                check.Triggers.Add(answered);
                grid.Children.Add(check);
                
                var title = new Label();
                Grid.SetColumn(title, 1);
                title.SetBinding(Label.TextProperty, new Binding("tituloitem"));
                // If the key is found nowhere, the cast yields null and the label keeps its
                // default style. The font size below is a local value, so it takes precedence over
                // any size in the style.
                title.Style = FindResource("CommonTextSemiBoldStyle") as Style;
                title.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                title.HorizontalOptions = LayoutOptions.Start;
                grid.Children.Add(title);
                
                cell.View = grid;
                return cell;
            }
            
            /// <summary>
            /// Returns the first match from the name scopes of the BindableObject entries, in array
            /// order. Entries without a scope, and non-bindable entries, are skipped.
            /// </summary>
            private object FindReference(string name) {
                if (parentValues == null)
                    return null;
                foreach (var value in parentValues) {
                    var scope = value is BindableObject bindable ? NameScope.GetNameScope(bindable) : null;
                    var found = scope?.FindByName(name);
                    if (found != null)
                        return found;
                }
                return null;
            }
            
            /// <summary>
            /// Looks in the first VisualElement whose own Resources has the key, then in the
            /// application resources, and returns null when neither has it.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var value in parentValues) {
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                            return resource;
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                    return appResource;
                return null;
            }
        }
        
        private sealed partial class SatisfacaoTemplateScope {
            internal object[] parentValues;
            internal SatisfacaoPage root;
        }
    }
}
