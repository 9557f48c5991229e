using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Syncfusion.Blazor.Buttons;

namespace Gardanor.Mobile.Pages
{
    public partial class UyelikSil
    {
        private bool IsLoading { get; set; }
        private string Onay { get; set; }
        private UserData userData { get; set; } = new UserData();

        protected override async Task OnInitializedAsync()
        {
            var storedUserData = Task.Run(async () => await SecureStorage.Default.GetAsync("UserData")).Result;
            if (!string.IsNullOrWhiteSpace(storedUserData))
            {
                userData = JsonConvert.DeserializeObject<UserData>(storedUserData);
            }
        }

        private async Task DeleteMembership()
        {
            if (string.IsNullOrEmpty(Onay))
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata",
                    Text = "Onay Boş Olamaz.",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
                StateHasChanged();
            }
            else if (Onay.ToLower() != "evet")
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata",
                    Text = "Onay için Evet Yazılmalıdır",
                    Icon = SweetAlertIcon.Error,
                    Toast = true,
                    ConfirmButtonColor = "#006633",
                    ConfirmButtonText = "Tamam"
                });
                StateHasChanged();
            }
            else if (Onay.ToLower() == "evet")
            {
                var confirm = await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "HESAP SILME ONAY",
                    Text = "Üyeliğinizi sildiğinizde kayıtlı tüm bilgileriniz, üyelikleriniz ve  işlemleriniz ile yüklediğiniz tüm fotoğraflar geri dönüşü olmayacak şekilde sistemlerimizden silinecek ve siz geri üye olsanız dahi geri kurtarılamayacaktır.",
                    Icon = SweetAlertIcon.Question,
                    ShowCancelButton = true,
                    ConfirmButtonText = "Evet, Sil",
                    CancelButtonText = "Vazgeç",
                    CancelButtonColor = "#006633",
                    ConfirmButtonColor = "#FF0000"
                });
                if (!string.IsNullOrEmpty(confirm.Value))
                {
                    IsLoading = true;

                    var response = await _MuhasebeService.DeleteMembership<ResponseDto>(userData.UserId, userData.AccessToken);

                    if (response != null && response.IsSuccess)
                    {
                        IsLoading = false;
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "Üzgünüz!",
                            Text = "Hesap Silindi.",
                            Icon = SweetAlertIcon.Success,
                            Toast = true,
                            ConfirmButtonColor = "#006633",
                            ConfirmButtonText = "Tamam"
                        });
                        StateHasChanged();
                        await Task.Run(() =>
                        {
                            SecureStorage.Default.RemoveAll();
                        });
                        _NavManager.NavigateTo("/Register", forceLoad: true);
                    }
                    else
                    {
                        IsLoading = false;
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "Hata",
                            Text = "İşleminizi şuanda gerçekleştiremiyoruz. Lütfen daha sonra tekrar deneyin.",
                            Icon = SweetAlertIcon.Error,
                            Toast = true,
                            ConfirmButtonColor = "#006633",
                            ConfirmButtonText = "Tamam"
                        });
                        StateHasChanged();
                    }
                }
            }
        }
    }
}
