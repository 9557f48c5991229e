/*
 * Runs a subscription purchase page. On load it reads the stored user session, and if the access
 * token has not expired it either sends the user straight to the payment page for an already
 * active order or loads the package list and the pending categories. OnChangePaket turns the
 * chosen package into the displayed unit price, label and total. SaveAndGo uses those values to
 * create one order, one inactive subscription per pending category linked to that order, and a
 * basket for the payment page. Values pass between steps through component properties and the
 * SecureStorage keys OrderId, ToplamTutar and UserBasket.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL;
using GardaNor.DAL.Dto.Responses;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Models;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.IdentityModel.Tokens.Jwt;
using System.Text;

namespace Gardanor.Mobile.Pages;
public partial class NewSubscription
{

    /// <summary>
    /// The Blazor runtime sets these injected properties, and NotNull tells the compiler they are
    /// non-null when used.
    /// </summary>
    [Inject, NotNull] SweetAlertService? Swal { get; set; }
    [Inject, NotNull] NavigationManager? _NavManager { get; set; }
    [Inject, NotNull] IMuhasebeService? _MuhasebeService { get; set; }

    private bool IsLoggedIn { get; set; }
    /// <summary>
    /// Holds the number of pending categories, which OnChangePaket multiplies by the package price
    /// to get ToplamTutar.
    /// </summary>
    private int BekleyenOdeme { get; set; }
    UserData userData { get; set; } = new();
    private List<UyelikPaket> Paketler { get; set; } = new();
    /// <summary>
    /// Stays at zero until a package is chosen, and SaveAndGo will not proceed while it is zero.
    /// </summary>
    private int SelectedPaket { get; set; }
    private decimal PaketFiyati { get; set; } = 0;
    /// <summary>
    /// These display strings start as a dash and are filled in by OnChangePaket.
    /// </summary>
    private string Tutar { get; set; } = "-";
    private string Sure { get; set; } = "-";
    private string ToplamTutar { get; set; }
    private List<Kategori> Kategoriler { get; set; } = new();
    private bool IsLoading { get; set; } = false;
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The stored session JSON is read synchronously, and when it is missing or blank
            // nothing loads and the user stays logged out.
            string userJson = Task.Run(async () => await SecureStorage.Default.GetAsync("UserData")).Result;
            if (!string.IsNullOrWhiteSpace(userJson))
            {
                userData = JsonConvert.DeserializeObject<UserData>(userJson);
                var jwtToken = new JwtSecurityTokenHandler().ReadToken(userData.AccessToken) as JwtSecurityToken;
                // The session is published to SD.UserData before the expiry check, so it is shared
                // even when the token has expired.
                SD.UserData = userData;

                // A token whose ValidTo lies in the past leaves IsLoggedIn false, which skips
                // every service call below.
                if (jwtToken.ValidTo > DateTime.UtcNow) { IsLoggedIn = true; }
                if (IsLoggedIn)
                {
                    var response = await _MuhasebeService.GetActiveOrderWithSubscriptionsByUserId<ResponseDto>(userData.UserId, userData.AccessToken);
                    if (response != null && response.IsSuccess)
                    {
                        // The untyped result is turned back into a string and parsed again as the
                        // typed DTO.
                        var deserializeOrder = JsonConvert.DeserializeObject<ActiveOrderWithSubscriptionsDto>(Convert.ToString(response.Result));
                        if (deserializeOrder != null && deserializeOrder.ActiveOrder != null)
                        {
                            // An existing active order takes priority: its id and amount are
                            // stored for the payment page, the page is force-reloaded there, and
                            // return skips package loading.
                            await Task.Run(async () => await SecureStorage.Default.SetAsync("OrderId", deserializeOrder.ActiveOrder.Id.ToString()));
                            await Task.Run(async () => await SecureStorage.Default.SetAsync("ToplamTutar", deserializeOrder.ActiveOrder.Tutar.ToString()));
                            _NavManager.NavigateTo("/IFrameOdemeSayfasi", true);
                            return;
                        }
                    }
                    // no open order: the packages and the unpaid categories are loaded
                    {
                        var responsePaket = await _MuhasebeService.GetAllUyelikPaket<ResponseDto>(true, userData.AccessToken);
                        if (responsePaket != null && responsePaket.IsSuccess)
                        {
                            Paketler = JsonConvert.DeserializeObject<List<UyelikPaket>>(Convert.ToString(responsePaket.Result));
                            if (Paketler != null && Paketler.Count() > 0)
                            {
                                foreach (var item in Paketler)
                                {
                                    // Builds the dropdown text from name and price, so a package
                                    // named Basic priced 49.99 shows as "Basic - 49.99 ₺" in the
                                    // current culture's number format.
                                    item.DisplayName = item.PaketAdi + " - " + item.Fiyat.ToString() + " ₺";
                                }
                            }
                        }
                        var bekleyenResponse = await _MuhasebeService.Get_BekleyenOdeme<ResponseDto>(userData.UserId, userData.AccessToken);
                        if (bekleyenResponse != null && bekleyenResponse.IsSuccess)
                        {
                            var kategoriList = JsonConvert.DeserializeObject<KategoriListDto>(Convert.ToString(bekleyenResponse.Result));
                            if (kategoriList != null)
                            {
                                // The number of categories returned by Get_BekleyenOdeme becomes
                                // the price multiplier.
                                BekleyenOdeme = kategoriList.NonUyeKategoriList.Count();
                                Kategoriler = kategoriList.NonUyeKategoriList;

                                // Re-renders once the categories have arrived.
                                StateHasChanged();
                            }

                        }

                    }



                }


            }
        }
        catch (Exception ex)
        {
            // Any failure here, such as bad JSON or an unreadable token, is only reported to App
            // Center, and the page renders with whatever state was already set.
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Reads the package from the dropdown event's ItemData. With 3 pending categories and a price
    /// of 49.99, the total is 149.97, rounded to two places with banker's rounding and shown in N2
    /// format. With no pending categories the total is 0.00.
    /// </summary>
    void OnChangePaket(Syncfusion.Blazor.DropDowns.ChangeEventArgs<int, UyelikPaket> args)
    {
        ToplamTutar = Math.Round((BekleyenOdeme * Convert.ToDouble(args.ItemData.Fiyat)), 2, MidpointRounding.ToEven).ToString("N2");
        Tutar = args.ItemData.Fiyat.ToString("N2");
        Sure = args.ItemData.PaketAdi;
        // The price is kept as a decimal so SaveAndGo can format the per-row price in the basket.
        PaketFiyati = args.ItemData.Fiyat;
    }
    private async Task SaveAndGo()
    {
        try
        {
            // A SelectedPaket of zero means no package was chosen, so a warning toast is shown and
            // nothing is saved.
            if (SelectedPaket == 0)
            {
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Uyarı",
                    Text = "Paket Seçilmeden işleme devam edilemez.",
                    Icon = SweetAlertIcon.Warning,
                    Toast = true,
                    ConfirmButtonColor = "#053828",
                    ConfirmButtonText = "Tamam"
                });
                StateHasChanged();
                return;
            }

            // The loading flag is set and rendered before the first await, so the page shows
            // progress during the service calls.
            IsLoading = true;
            StateHasChanged();

            // The total is stored before the category check, so this key is written even when no
            // order is created.
            await Task.Run(async () => await SecureStorage.Default.SetAsync("ToplamTutar", ToplamTutar));
            if (Kategoriler != null && Kategoriler.Count() > 0)
            {
                // The order carries the total from OnChangePaket, parsed back from its N2 string,
                // and a timestamp three hours ahead of UTC.
                Order addOrder = new()
                {
                    Tutar = Convert.ToDecimal(ToplamTutar),
                    Tarih = DateTime.UtcNow.AddHours(3),
                    UserId = userData.UserId
                };
                Order addedOrder = new();
                var response = await _MuhasebeService.UpsertOrder<ResponseDto>(addOrder, userData.AccessToken);
                if (response != null && response.IsSuccess)
                {
                    addedOrder = JsonConvert.DeserializeObject<Order>(Convert.ToString(response.Result));
                    // The new order's id is needed by the payment page and for linking each
                    // subscription below.
                    await Task.Run(async () => await SecureStorage.Default.SetAsync("OrderId", addedOrder.Id.ToString()));
                }
                else
                {
                    // If the order cannot be created, loading is cleared and an error toast ends
                    // the flow before any subscription exists.
                    IsLoading = false;
                    StateHasChanged();
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Hata",
                        Text = "Sipariş oluşturulamadı, ödemeye geçilmedi. Lütfen tekrar deneyin.",
                        Icon = SweetAlertIcon.Error,
                        Toast = true,
                        ConfirmButtonColor = "#053828",
                        ConfirmButtonText = "Tamam"
                    });
                    return;
                }
                // Basket rows are gathered in a jagged array that Array.Resize grows by one slot
                // per category.
                object[][] user_basket = new object[][] { };
                foreach (var item in Kategoriler)
                {
                    // Each pending category gets its own subscription for the selected package,
                    // created inactive.
                    var subscription = new Subscription
                    {
                        UserId = userData.UserId,
                        Baslangic = DateTime.UtcNow.AddHours(3),
                        IsActive = false,
                        UyelikPaketId = SelectedPaket,
                        KategoriId = item.Id
                    };
                    // A row holds the label, the unit price as an N2 string and a quantity fixed
                    // at 1.
                    var row = new object[]
                    {
                        item.KategoriAdi+" - "+Sure,
                        PaketFiyati.ToString("N2"),
                        1
                    };
                    Array.Resize(ref user_basket, user_basket.Length + 1);
                    user_basket[user_basket.Length - 1] = row;
                    // The row is added before the upsert, and on failure the method returns before
                    // the basket is saved, so partial rows are discarded.
                    var subscriptionResponse = await _MuhasebeService.UpsertSubscription<ResponseDto>(subscription, userData.AccessToken);
                    if (subscriptionResponse != null && subscriptionResponse.IsSuccess)
                    {
                        var addedSubscription = JsonConvert.DeserializeObject<Subscription>(Convert.ToString(subscriptionResponse.Result));
                        var upsertDto = new OrderSubscriptionDto
                        {
                            OrderId = addedOrder.Id,
                            SubscriptionId = addedSubscription.Id
                        };
                        // Links the subscription to the order through their ids.
                        await _MuhasebeService.OrderaSubscriptionEkle<ResponseDto>(upsertDto, userData.AccessToken);
                    }
                    else
                    {
                        // A failed subscription calls OrderSubscriptionIptalEt with the order id,
                        // then clears loading and shows an error toast, so later categories are
                        // not processed.
                        await _MuhasebeService.OrderSubscriptionIptalEt<ResponseDto>(addedOrder.Id, userData.AccessToken);
                        IsLoading = false;
                        StateHasChanged();
                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "Hata",
                            Text = "Abonelik kaydedilemedi, ödemeye geçilmedi. Lütfen tekrar deneyin.",
                            Icon = SweetAlertIcon.Error,
                            Toast = true,
                            ConfirmButtonColor = "#053828",
                            ConfirmButtonText = "Tamam"
                        });
                        return;
                    }


                }

                // The basket is serialized to JSON and Base64-encoded from UTF-8 bytes, so a
                // single row becomes [["Name - Sure","49.99",1]] before encoding.
                string jsonString = JsonConvert.SerializeObject(user_basket);
                string user_basketStr = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonString));
                await Task.Run(async () => await SecureStorage.Default.SetAsync("UserBasket", user_basketStr));
                // This is only reached after every category succeeded, and it force-reloads onto
                // the payment page.
                _NavManager.NavigateTo("/IFrameOdemeSayfasi", true);
                return;
            }

            else
            {
                // With no pending categories there is nothing to buy, so loading is cleared and an
                // info toast is shown.
                IsLoading = false;
                StateHasChanged();
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Bilgi",
                    Text = "Henüz bir servise kayıt olmadınız. Kayıt olduktan sonra Odeme işlemine devam edebilirsiniz. ",
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#053828",
                    ConfirmButtonText = "Tamam"
                });
                StateHasChanged();
            }

        }

        catch (Exception ex)
        {
            // Unexpected exceptions are reported and the loading state is reset so the page leaves
            // its busy state.
            Crashes.TrackError(ex);
            IsLoading = false;
            StateHasChanged();
        }
    }
}
