/*
 * Xamarin.Forms routing effect resolved by name to platform-specific implementations.
 */
namespace _TALLEMEX.UI.Effects
{
    public class BorderlessEntryEffect : Xamarin.Forms.RoutingEffect
    {
        public BorderlessEntryEffect() : base("Caeno.BorderlessEntryEffect")
        {
        }
    }
}
