/*
 * Lets the current user pick which subcategories of a chosen category belong to them, saving each
 * checkbox change to the server at once. On first render it reads the stored user and loads every
 * category. Choosing a category fetches that category's subcategories and the user's own, then
 * rebuilds a checkbox list with the user's existing ones ticked. Ticking or unticking a box calls
 * the add or remove service with the user id and access token. Failures are sent to AppCenter
 * Crashes and not shown on the page. Save only navigates away.
 */
using Gardanor.Mobile.Helpers;
using Gardanor.Mobile.Services.IServices;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Newtonsoft.Json;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;

namespace Gardanor.Mobile.Pages
{


    [Route("/MyServices")]
    public partial class MyServices
    {
        [Inject]
        private IKategoriService _KategoriService { get; set; }

        [Inject]
        private NavigationManager _NavManager { get; set; }

        [Inject]
        private IMuhasebeService _MuhasebeService { get; set; }
        #region Lists Represents
        private List<AltKategori>? AltKategoriler { get; set; } = new List<AltKategori>();
        private List<AltKategori>? AltKategorilerByUser { get; set; } = new List<AltKategori>();
        private List<Kategori>? Kategoriler { get; set; } = new List<Kategori>();
        private List<AltKategori_Select> SelectedAltKategories { get; set; } = new List<AltKategori_Select>();

        #endregion

        #region Classes Represents
        private UserData userData { get; set; } = new UserData();



        #endregion

        private bool IsLoggedIn { get; set; }
        private int SelectedKategori { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // IsLoggedIn is set only when this returns a user; the handlers below read
                // userData.UserId without checking, so a null user ends them in their catch block.
                userData = UserDataHelper.Check();
                if (userData != null)
                {
                    IsLoggedIn = true;
                }

                //Tüm Kategoriler Getirilir.
                ResponseDto? kategoriResponse = await _KategoriService.GetAll_Kategori<ResponseDto>();
                if (kategoriResponse != null && kategoriResponse.IsSuccess == true && kategoriResponse != null)
                {
                    // Result is turned into a string and parsed as a JSON array of categories; on
                    // a failed response Kategoriler stays an empty list.
                    Kategoriler = JsonConvert.DeserializeObject<List<Kategori>>(Convert.ToString(kategoriResponse.Result));
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

            }
        }

        private async Task OnChangeKategori(Syncfusion.Blazor.DropDowns.ChangeEventArgs<int, Kategori>  args)
        {
            try
            {
                // Cleared first so the checkbox list is rebuilt from scratch for the new category
                // rather than appended to.
                SelectedAltKategories.Clear();
                // The category id comes from the bound SelectedKategori property, not from args.
                ResponseDto? altKategoriResponse = await _KategoriService.GetAll_AltKategoriByKategori<ResponseDto>(SelectedKategori);
                if (altKategoriResponse != null && altKategoriResponse.IsSuccess == true)
                {
                    AltKategoriler = JsonConvert.DeserializeObject<List<AltKategori>>(Convert.ToString(altKategoriResponse.Result));
                }
                else
                {
                    // A failed request leaves no rows, so the previous category's list is not
                    // shown under the new one.
                    AltKategoriler = new List<AltKategori>();
                }

                // The user's subcategories are fetched only when the chosen category has any rows
                // to show.
                if (AltKategoriler != null && AltKategoriler.Count() > 0)
                {
                    ResponseDto? altKategoriByUserResponse = await _KategoriService.Get_AltKategoriByUser<ResponseDto>(userData.UserId);
                    // On a failed response AltKategorilerByUser keeps its previous contents, which
                    // is the empty initial list or the result from an earlier category.
                    if (altKategoriByUserResponse != null && altKategoriByUserResponse.IsSuccess == true)
                    {
                        AltKategorilerByUser = JsonConvert.DeserializeObject<List<AltKategori>>(Convert.ToString(altKategoriByUserResponse.Result));
                    }

                    foreach (AltKategori alt in AltKategoriler)
                    {
                        AltKategori_Select dto = new AltKategori_Select();
                        dto.Id = alt.Id;
                        dto.Name = alt.AltKategoriAdi;
                        // Example: category subcategories with ids 3, 5 and 7 and a user holding 5
                        // and 9 give three rows with only 5 ticked; 9 is ignored.
                        if (AltKategorilerByUser != null && AltKategorilerByUser.Count() > 0 &&
                            AltKategorilerByUser.Any(a => a.Id.Equals(alt.Id)))
                        {
                            dto.IsChecked = true;
                        }
                        SelectedAltKategories.Add(dto);
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        private async Task ToggleItem(Syncfusion.Blazor.Buttons.ChangeEventArgs<bool> args, AltKategori_Select dto)
        {
            try
            {
                // The row is updated before the request, and the service result is not checked, so
                // a failed save leaves the box showing the new state.
                dto.IsChecked = args.Checked;

                if (args.Checked == true)
                {
                    await _KategoriService.SaticiyaAltKategoriEkle<ResponseDto>(new Satici_AltKategori_Dto()
                    {
                        AltKategoriId = dto.Id,
                        UserId = userData.UserId
                    },
                    userData.AccessToken);

                }
                else
                {

                    await _KategoriService.SaticidanAltKategoriSil<ResponseDto>(new Satici_AltKategori_Dto()
                    {
                        AltKategoriId = dto.Id,
                        UserId = userData.UserId
                    },
                    userData.AccessToken);
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        public void Save()
        {
            // Passing true forces a full page load of the target rather than in-app routing.
            _NavManager.NavigateTo("/MySubscriptions", true);
        }


        #region FormDatas Class
        /// <summary>
        /// One checkbox row; Id holds an AltKategori.Id and is sent as AltKategoriId when toggled.
        /// </summary>
        public class AltKategori_Select
        {
            public int Id { get; set; }
            public bool IsChecked { get; set; }
            public string Name { get; set; }

        }


        #endregion
    }
}
