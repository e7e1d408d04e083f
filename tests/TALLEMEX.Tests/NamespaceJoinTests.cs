using System.Linq;
using Xunit;

namespace TALLEMEX.Tests
{
    public class NamespaceJoinTests
    {
        // BaseViewModel.PushAsync builds page and view-model types by name under _TALLEMEX: every type of the app must stand there.
        [Fact]
        public void EveryAppTypeStandsUnderTheJoinedRoot()
        {
            var app = typeof(_TALLEMEX.Abstractions.IClose).Assembly;
            Assert.Equal("TALLEMEX", app.GetName().Name);
            var strays = app.GetTypes().Where(t => t.Namespace != null && !t.Namespace.StartsWith("_TALLEMEX") && !t.Namespace.StartsWith("XamlGeneratedNamespace") && !t.Namespace.StartsWith("ConsoleApp.Migrations") && !t.Namespace.StartsWith("System") && !t.Namespace.StartsWith("Microsoft")).Select(t => t.FullName).ToList();
            Assert.Empty(strays);
        }
    }
}
