using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Plugin.SailPlay.App.Wpf.Base;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.SailPlay.Tests
{
    /// <summary>The in-memory host with one open order, the plug-in started in it, and the SailPlay stand-in.</summary>
    public abstract class HostTest : IDisposable
    {
        private static readonly int Port = StartBackEnd();

        protected readonly OperationService Host = new OperationService();
        protected readonly HostLog HostLog = new HostLog();
        protected readonly Order Order = new Order();
        protected readonly IViewManager Keyboard = new ViewManager();
        protected readonly EntryPoint Plugin;

        /// <summary>
        /// PluginContext must be filled before EntryPoint is created, because the plug-in writes
        /// its "Start project" line to HostLog while it is being constructed, which PluginTests
        /// checks.
        /// </summary>
        protected HostTest()
        {
            Resto.Front.Api.PluginContext.Operations = Host;
            Resto.Front.Api.PluginContext.Log = HostLog;
            Host.Orders.Add(Order);
            Plugin = new EntryPoint();
            Settings.Address = $"http://127.0.0.1:{Port}/";
        }

        public void Dispose() => Plugin.Dispose();

        /// <summary>
        /// Polls until the model stops loading, for at most 15 seconds. If it is still loading
        /// after that, the assertion fails the test instead of letting it hang.
        /// </summary>
        protected static void Wait(BaseModel model) => Assert.True(SpinWait.SpinUntil(() => !model.IsLoading, 15000));

        /// <summary>
        /// Plug-in data goes through an edit session that is then submitted. This is how tests give
        /// the order a value, such as the guest's check-in, before driving a model.
        /// </summary>
        protected void SetOrderData(string key, string value)
        {
            var session = Host.CreateEditSession();
            session.SetOrderPluginData(key, value, Order);
            Host.SubmitChanges(session);
        }

        private static int StartBackEnd()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            global::SailPlay.Server.BackEnd.Start(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
            return port;
        }
    }
}
