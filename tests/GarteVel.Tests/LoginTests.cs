using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Xunit;

namespace GarteVel.Tests
{
    public class LoginTests
    {
        [Fact]
        public async Task SignInMistakesAreShownWithoutCallingTheServer()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int connections = 0;
            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        using var client = await server.AcceptTcpClientAsync();
                        Interlocked.Increment(ref connections);
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            });
            try
            {
                Settings.IsLogin = false;
                Settings.APIBaseUrl = $"http://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}/";
                TestPlatform.Reset();
                bool signedIn = false;
                var login = new LoginViewModel();

                await login.GetLoginAsync(new LoginRequest { Login = "admin", Password = "secret", Company = "abd" }, ok => signedIn = ok);
                await login.GetLoginAsync(new LoginRequest { Login = "admin@example.com", Password = "", Company = "abd" }, ok => signedIn = ok);

                Assert.False(string.IsNullOrEmpty(LocalizationResources.ValidEmailMsg));
                Assert.False(string.IsNullOrEmpty(LocalizationResources.LoginValidationMsg));
                Assert.Equal(new[] { LocalizationResources.ValidEmailMsg, LocalizationResources.LoginValidationMsg },
                    TestPlatform.Alerts.Select(a => a.Message));
                Assert.Equal(0, connections);
                Assert.False(signedIn);
                Assert.False(Settings.IsLogin);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
