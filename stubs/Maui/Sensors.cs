// Stand-in for MAUI Essentials Geolocation (Microsoft.Maui.Devices.Sensors): the device is at the
// location in GARDANOR_LOCATION ("lat,lon", read at call time); unset or empty means location is
// off and GetLocationAsync throws FeatureNotEnabledException.
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui.Devices.Sensors
{
    public enum GeolocationAccuracy
    {
        Medium = 3,
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public bool IsFromMockProvider { get; set; }
    }

    public interface IGeolocation
    {
        Task<Location?> GetLocationAsync(GeolocationRequest request);
        Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken);
    }

    public static class Geolocation
    {
        private static readonly IGeolocation Instance = new ConfiguredGeolocation();

        public static IGeolocation Default => Instance;

        private sealed class ConfiguredGeolocation : IGeolocation
        {
            public Task<Location?> GetLocationAsync(GeolocationRequest request) =>
                GetLocationAsync(request, CancellationToken.None);

            public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
            {
                ArgumentNullException.ThrowIfNull(request);
                cancelToken.ThrowIfCancellationRequested();
                var configured = PhoneSettings.ReadLocation();
                if (configured is null)
                    throw new FeatureNotEnabledException(
                        $"Location services are not enabled on this device ({PhoneSettings.LocationVariable} is not set).");
                var (lat, lon) = configured.Value;
                return Task.FromResult<Location?>(new Location(lat, lon) { IsFromMockProvider = false });
            }
        }
    }
}
