using System;
using System.Configuration;
using EvroVo.StandIn.Server;

namespace EvroVo.Tests.Service
{
    /// <summary>
    /// The stand-in server, in process, on the loopback port that the test settings
    /// (App.config, dianjing_api_url and ucenter_url) point the services at.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public StandInFixture()
        {
            Server = new StandInServer();
            Server.Start(new Uri(ConfigurationManager.AppSettings["dianjing_api_url"]).Port);
        }

        public StandInServer Server { get; }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
