using CurrieTechnologies.Razor.SweetAlert2;
using Gardanor.Mobile.Services;
using Gardanor.Mobile.Services.IServices;
using Microsoft.Extensions.DependencyInjection;

namespace Gardanor.Mobile
{
    public static class MauiProgram
    {
        /// <summary>
        /// The app's own service registration: every service the pages inject. The host that
        /// shows the app calls it.
        /// </summary>
        public static void RegisterServices(IServiceCollection services)
        {
            services.AddHttpClient();
            services.AddHttpClient<IIdentityService, IdentityService>();
            services.AddScoped<IKategoriService, KategoriService>();
            services.AddScoped<IMagazaService, MagazaService>();
            services.AddScoped<IMuhasebeService, MuhasebeService>();
            services.AddScoped<IPttService, PttService>();
            services.AddScoped<IImageService, ImageService>();
            services.AddScoped<IUserActivityService, UserActivityService>();
            services.AddScoped<ILocationProvider, LocationProvider>();
            services.AddScoped<IPayTrService, PayTrService>();
            services.AddSweetAlert2();
        }
    }
}
