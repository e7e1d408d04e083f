using System.Linq;
using _TALLEMEX.Service;
using Xunit;

namespace TALLEMEX.Tests
{
    public class ServerTests
    {
        // The app's own HubApiService, pointed at the server stand-in by its settings: a wrong password is refused,
        // the right one issues a token, and the user's events are read with it.
        [Fact]
        public void HubApiServiceSignsInAndReadsTheEvents()
        {
            using var phone = Phone.Start(withServer: true);
            var hub = new HubApiService();

            var wrong = hub.PostLoginAsync("ana.souza@tallemex.test", "errada");
            phone.WaitFor(() => wrong.IsCompleted);
            Assert.True(string.IsNullOrEmpty(wrong.Result.Token));

            var login = hub.PostLoginAsync("Ana.Souza@tallemex.test", "ana123");
            phone.WaitFor(() => login.IsCompleted);
            Assert.False(string.IsNullOrEmpty(login.Result.Token));

            var eventos = new HubApiService().GetEventosAsync();
            phone.WaitFor(() => eventos.IsCompleted);
            Assert.Equal(login.Result.codigoconvidado, Assert.Single(eventos.Result).codigoconvidado);
        }
    }
}
