/*
 * Checks the Hub singleton that hands out client IDs and tracks which of them are connected. Each
 * test begins with ForceHubDisconnect because Hub.Instance and aClientIsStillConnected are shared
 * across tests, and that call clears both the IDs and their connections.
 */
using ClientBasedConnectionObject;
using Xunit;

namespace WeldaZo.Tests
{
    public class HubTests
    {
        private readonly Hub hub = Hub.Instance;

        [Fact]
        public void UniqueIdsAreNumberedFromZeroAndFreedByForceHubDisconnect()
        {
            hub.ForceHubDisconnect();
            // The first request gets the bare name and later ones add 0, 1 and so on. An ID that
            // was handed out is not yet connected.
            Assert.Equal("Hub", Hub.GetUniqueDriverId("Hub"));
            Assert.Equal("Hub0", Hub.GetUniqueDriverId("Hub"));
            Assert.Equal("Hub1", Hub.GetUniqueDriverId("Hub"));
            Assert.False(hub.IsClientConnected("Hub0"));

            hub.ForceHubDisconnect();
            Assert.Equal("Hub", Hub.GetUniqueDriverId("Hub"));
        }

        [Fact]
        public void ClientsConnectAndDisconnectOneAtATime()
        {
            hub.ForceHubDisconnect();
            string first = Hub.GetUniqueDriverId("Client");
            string second = Hub.GetUniqueDriverId("Client");
            // Handing out IDs connects nothing, so no client counts as connected yet.
            Assert.False(Hub.aClientIsStillConnected);

            hub.ConnectClient(first);
            hub.ConnectClient(second);
            hub.DisconnectClient(first);
            Assert.False(hub.IsClientConnected(first));
            Assert.True(hub.IsClientConnected(second));
            // The flag stays true while any one client remains connected.
            Assert.True(Hub.aClientIsStillConnected);

            // An unknown ID is not connected, disconnecting it does nothing, and connecting it
            // registers it.
            Assert.False(hub.IsClientConnected("Unknown"));
            hub.DisconnectClient("Unknown");
            hub.ConnectClient("Unknown");
            Assert.True(hub.IsClientConnected("Unknown"));

            hub.ForceHubDisconnect();
            Assert.False(hub.IsClientConnected(second));
            Assert.False(Hub.aClientIsStillConnected);
        }
    }
}
