// Stand-in for MAUI Essentials Connectivity (Microsoft.Maui.Networking): the device is online.
namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        Internet = 4,
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static readonly IConnectivity Instance = new OnlineConnectivity();

        public static IConnectivity Current => Instance;

        private sealed class OnlineConnectivity : IConnectivity
        {
            public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        }
    }
}
