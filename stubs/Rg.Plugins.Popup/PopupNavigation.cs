// Stand-in for Rg.Plugins.Popup's PopupNavigation: one stack of popup pages for the whole app.
// A pushed page appears (its Appearing runs) and a popped one disappears; the device shows
// PopupNavigation.Instance.PopupStack's last page above the app.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// Only pushing and popping all are declared here; the library's IPopupNavigation also has
    /// PopAsync, RemovePageAsync and pushing and popping events.
    /// </summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (stack) return stack.ToArray(); }
        }

        /// <summary>
        /// The animate argument is ignored here, while the library plays the page's animation when
        /// it is true.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (stack)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The page is already in the popup stack.");
                stack.Add(page);
            }
            if (page.Parent == null)
                page.Parent = Application.Current;
            ((IPageController)page).SendAppearing();
            page.SendAppearingAnimationEnd();
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            PopupPage[] pages;
            lock (stack)
            {
                if (stack.Count == 0)
                    return Task.FromException(new InvalidOperationException("The popup stack is empty."));
                pages = stack.ToArray();
            }
            for (int i = pages.Length - 1; i >= 0; i--)
                Remove(pages[i]);
            return Task.CompletedTask;
        }

        internal static void Remove(PopupPage page)
        {
            var stack = ((PopupNavigation)Instance).stack;
            lock (stack)
            {
                if (!stack.Remove(page))
                    return;
            }
            page.SendDisappearingAnimationBegin();
            ((IPageController)page).SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return Services.PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
        {
            return Services.PopupNavigation.Instance.PopAllAsync(animate);
        }
    }
}
