using System.Linq;
using Xunit;

namespace TALLEMEX.Tests
{
    public class NamespaceJoinTests
    {
        // BaseViewModel.PushAsync builds page and view-model types by name under _TALLEMEX: every type of the app must stand there
        // (the EF migrations keep their own namespace: EF finds them by attribute).
        [Fact]
        public void EveryAppTypeStandsUnderTheJoinedRoot()
        {
            var app = typeof(_TALLEMEX.Abstractions.IClose).Assembly;
            Assert.Equal("TALLEMEX", app.GetName().Name);
            var strays = app.GetTypes().Where(t => t.Namespace != null && !t.Namespace.StartsWith("_TALLEMEX") && !t.Namespace.StartsWith("XamlGeneratedNamespace") && !t.Namespace.StartsWith("System") && !t.Namespace.StartsWith("Microsoft") && !t.Namespace.StartsWith("ConsoleApp.Migrations")).Select(t => t.FullName).ToList();
            Assert.Empty(strays);
        }
    }
}
