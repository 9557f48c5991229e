/*
 * Once the page has rendered, removes every value the app keeps in MAUI secure storage, then
 * forces a full reload at the home route; any failure is reported to App Center Crashes.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.Storage;
using System;
using System.Threading.Tasks;

namespace Gardanor.Mobile.Pages
{
    [Route("/Logout")]
    public class Logout : ComponentBase
    {

        [Inject] private NavigationManager _NavManager { get; set; } = null!;
 
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                // Task.Run moves the storage call off the render thread.
                await Task.Run(() =>
                {

                    SecureStorage.Default.RemoveAll();
                });
                 _NavManager.NavigateTo("/Anasayfa", true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
