using GardaNor.DAL.Dto;
using Gardanor.Mobile.Services.IServices;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices.Sensors;

namespace Gardanor.Mobile.Services
{
    public class LocationProvider : ILocationProvider
    {
        private CancellationTokenSource _cancelTokenSource;
        private bool _isCheckingLocation;
        public async Task<LocationParameter?> GetLocation()
        {

            try
            {
                _isCheckingLocation = true;
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                _cancelTokenSource = new CancellationTokenSource();
                var location = await Geolocation.Default.GetLocationAsync(request, _cancelTokenSource.Token);

                if (location is not null)
                {
                    return new LocationParameter()
                    {
                        Altitude = location.Altitude,
                        Latitude = location.Latitude,
                        Longitude = location.Longitude
                    };
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                return new LocationParameter()
                {
                    Error = "Bu Cihazda Lokasyon Desteği Bulunmuyor!"
                };
            }
            catch (FeatureNotEnabledException fneEx)
            {
                return new LocationParameter()
                {
                    Error = "Lokasyon Ayarlarınızı Açmalısınız!"
                };
            }
            catch (PermissionException pEx)
            {
                return new LocationParameter()
                {
                    Error = "Uygulamaya Konum Hizmetleri için izin vermelisiniz!"
                };
            }
            catch (Exception ex)
            {
                return new LocationParameter()
                {
                    Error = "Lokasyon Belirlenemiyor!"
                };
            }

            var fakeLocation = await CheckMock();

            if (fakeLocation is not null)
            {
                return new LocationParameter()
                {
                    Altitude = fakeLocation.Altitude,
                    Latitude = fakeLocation.Latitude,
                    Longitude = fakeLocation.Longitude
                };
            }

            return new LocationParameter()
            {
                Error = "Bilinmeyen Lokasyon Hata!"
            };
        }

        public void CancelRequest()
        {
            if (_isCheckingLocation && _cancelTokenSource != null && !_cancelTokenSource.IsCancellationRequested)
                _cancelTokenSource.Cancel();
        }

        private async Task<Location?> CheckMock()
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Medium);
            var mockLocation = await Microsoft.Maui.Devices.Sensors.Geolocation.Default.GetLocationAsync(request);

            if (mockLocation != null && mockLocation.IsFromMockProvider)
            {
                return mockLocation;
            }

            return null;
        }

    }
}
