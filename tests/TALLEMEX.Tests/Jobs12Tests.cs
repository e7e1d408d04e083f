using System;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace TALLEMEX.Tests
{
    public class Jobs12Tests
    {
        readonly ITestOutputHelper output;
        public Jobs12Tests(ITestOutputHelper output) { this.output = output; }
        static void Log(string s) => System.IO.File.AppendAllText("/tmp/j12scratch.log", s + "\n");

        [Fact]
        public void Scratch()
        {
            var phone = Phone.Start();
            phone.Pump();
            Log(phone.ToString());
            try
            {
                phone.Type("mail", "ana.souza@tallemex.test").Type("senha", "ana123"); phone.Items.First(i => i.Text == "LOGIN").Tap();
                phone.Pump();
                Log("----\n" + phone);
                try { phone.WaitFor(() => phone.Page is Xamarin.Forms.MasterDetailPage || phone.Page?.Parent is Xamarin.Forms.NavigationPage, 15); } catch (Exception e) { Log(e.Message); }
                Log("----\n" + phone + "\n" + phone.Page);
                Log(string.Join(",", System.IO.Directory.GetFiles(phone.DataDir, "*", System.IO.SearchOption.AllDirectories)));
            }
            catch (Exception e) { Log(e.ToString()); }
            Log("disposing");
            Android.App.Application.Current?.Finish();
            Log("finished");
            phone.Dispose();
            Log("disposed");
        }
    }
}
