/*
 * Registers a new user in two stages on one page, first sending the person's details and then
 * checking an SMS code. BuildRenderTree draws one of two EditForms, picked by ShowCodeBlock.
 * SendRegister handles the details form: it checks the phone number and the consent box, reads the
 * device location, fills Model and calls RegisterStep1. When that call succeeds it copies the
 * phone number into Input and sets ShowCodeBlock, which swaps in the code form. CheckCode then
 * sends Input to RegisterLoginStep2 and reloads the app at the home route. All three async paths
 * share _spinnerClass and re-render by hand after each change.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net.Sockets;

namespace Gardanor.Mobile.Pages
{
    /// <summary>
    /// The page answers the /Register route. The link at the bottom of the markup leads to /login.
    /// </summary>
    [Route("/Register")]
    public class Register : ComponentBase
    {
        private const string ValidationClass = "text-danger bg-white rounded-5 px-2 mt-1";

        /// <summary>
        /// Each frame carries a fixed sequence number that the renderer uses to match frames
        /// between renders. The details form uses 13–96 and the code form uses 97–143, so switching
        /// stages replaces that subtree instead of patching it. Any added frame needs its own
        /// constant number that is never computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "section");
            __builder.AddAttribute(1, "class", "position-relative py-4 py-xl-5");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "container");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "row d-flex justify-content-center text-center");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "col-md-4 col-sm-4");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "card mb-5 align-items-center");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "card-body d-flex flex-column align-items-center");
            __builder.AddMarkupContent(12, "<p class=\"text-white text-center\"><strong>gardanor</strong> Üyesi olmaya çok yakısınız !</p>");
            if (!ShowCodeBlock)
            {
                __builder.OpenComponent<EditForm>(13);
                __builder.AddComponentParameter(14, "class", "text-center");
                __builder.AddComponentParameter(15, "Model", Model);
                // OnValidSubmit fires only when the DataAnnotationsValidator finds no errors on
                // Model. Whatever rules UserDto declares are therefore enforced before
                // SendRegister runs.
                __builder.AddComponentParameter(16, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SendRegister));
                // The EditContext argument named context is not read. The fragment reads Model,
                // ShowError and ErrorMessage directly from the component.
                __builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => __builder2 =>
                {
                    __builder2.OpenComponent<DataAnnotationsValidator>(18);
                    __builder2.CloseComponent();
                    // ShowError and ErrorMessage are set only by the consent check in
                    // SendRegister. The same paragraph also appears in the code form, so a message
                    // set in stage one still shows after the switch.
                    if (ShowError)
                    {
                        __builder2.OpenElement(19, "p");
                        __builder2.AddAttribute(20, "class", ValidationClass);
                        __builder2.AddContent(21, ErrorMessage);
                        __builder2.CloseElement();
                    }

                    __builder2.OpenElement(22, "div");
                    __builder2.AddAttribute(23, "class", "mb-4 mx-5");
                    __builder2.AddMarkupContent(24, "<span class=\"text-white \">GSM No</span>\r\n                                    ");
                    __builder2.OpenComponent<SfMaskedTextBox>(25);
                    __builder2.AddComponentParameter(26, "class", "w-100 fs-6  py-3 text-center");
                    __builder2.AddComponentParameter(27, "Mask", "\\\\0 (000) 000-00-00");
                    __builder2.AddComponentParameter(28, "Value", Model.Gsm);
                    __builder2.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => Model.Gsm = __value));
                    __builder2.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => Model.Gsm));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(31, "\r\n\r\n                                    ");
                    __builder2.OpenComponent<ValidationMessage<string>>(32);
                    __builder2.AddComponentParameter(33, "For", (Expression<Func<string>>)(() => Model.Gsm));
                    __builder2.AddAttribute(34, "class", ValidationClass);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(35, "\r\n                                ");
                    __builder2.OpenElement(36, "div");
                    __builder2.AddAttribute(37, "class", "mb-4 mx-5");
                    __builder2.AddMarkupContent(38, "<span class=\"text-sm text-white\">Adınız</span>\r\n                                    ");
                    __builder2.OpenComponent<SfTextBox>(39);
                    __builder2.AddComponentParameter(40, "class", "w-100 fs-6  py-3");
                    // OnInput upper-cases the text while the user types. The value and
                    // valueChanged pair below also writes Model.Ad when the box reports a change.
                    __builder2.AddComponentParameter(41, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputAd));
                    __builder2.AddComponentParameter(42, "value", Model.Ad);
                    __builder2.AddComponentParameter(43, "valueChanged", EventCallback.Factory.Create<string>(this, (string __value) => Model.Ad = __value));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(44, "\r\n                                    ");
                    __builder2.OpenComponent<ValidationMessage<string>>(45);
                    __builder2.AddComponentParameter(46, "For", (Expression<Func<string>>)(() => Model.Ad));
                    __builder2.AddAttribute(47, "class", ValidationClass);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(48, "\r\n                                ");
                    __builder2.OpenElement(49, "div");
                    __builder2.AddAttribute(50, "class", "mb-3 mx-5");
                    __builder2.AddMarkupContent(51, "<span class=\"text-white\">Soyadınız</span>\r\n                                    ");
                    __builder2.OpenComponent<SfTextBox>(52);
                    __builder2.AddComponentParameter(53, "class", "w-100 fs-6  py-3");
                    __builder2.AddComponentParameter(54, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputSoyad));
                    __builder2.AddComponentParameter(55, "value", Model.Soyad);
                    __builder2.AddComponentParameter(56, "valueChanged", EventCallback.Factory.Create<string>(this, (string __value) => Model.Soyad = __value));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(57, "\r\n                                    ");
                    __builder2.OpenComponent<ValidationMessage<string>>(58);
                    __builder2.AddComponentParameter(59, "For", (Expression<Func<string>>)(() => Model.Soyad));
                    __builder2.AddAttribute(60, "class", ValidationClass);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(61, "\r\n                                ");
                    __builder2.OpenElement(62, "div");
                    __builder2.OpenElement(63, "div");
                    __builder2.AddAttribute(64, "class", "form-check");
                    __builder2.OpenElement(65, "input");
                    __builder2.AddAttribute(66, "class", "form-check-input big-checkbox");
                    __builder2.AddAttribute(67, "type", "checkbox");
                    __builder2.AddAttribute(68, "id", "kckkChkbx");
                    // The binder on onchange writes the box's new state into KvkkCheckBox.
                    // SendRegister reads that field to stop registration until the consent is
                    // given.
                    __builder2.AddAttribute(69, "value", BindConverter.FormatValue(KvkkCheckBox, culture: null));
                    __builder2.AddAttribute(70, "onchange", EventCallback.Factory.CreateBinder(this, (bool __value) => KvkkCheckBox = __value, KvkkCheckBox, culture: null));
                    __builder2.SetUpdatesAttributeName("value");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(71, "\r\n                                        ");
                    __builder2.AddMarkupContent(72, "<label class=\"form-check-label\" style=\"font-size:14px\" for=\"kckkChkbx\">\r\n                                            Kişisel verilerimin işlenmesine yönelik <a class=\"btn-link-white\" href=\"https://gardanor.example/\">KVKK Aydınlatma Metnini</a> Kabul Ediyorum.\r\n                                        </label>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(73, "\r\n                                ");
                    __builder2.OpenElement(74, "div");
                    __builder2.OpenElement(75, "div");
                    __builder2.AddAttribute(76, "class", "form-check");
                    __builder2.OpenElement(77, "input");
                    __builder2.AddAttribute(78, "class", "form-check-input big-checkbox");
                    __builder2.AddAttribute(79, "type", "checkbox");
                    __builder2.AddAttribute(80, "id", "iletisimChkbx");
                    // Works like the consent box above but feeds iletisimChkbx. SendRegister
                    // copies it into Model.IsIletisimIzin and does not block registration on it.
                    __builder2.AddAttribute(81, "value", BindConverter.FormatValue(iletisimChkbx, culture: null));
                    __builder2.AddAttribute(82, "onchange", EventCallback.Factory.CreateBinder(this, (bool __value) => iletisimChkbx = __value, iletisimChkbx, culture: null));
                    __builder2.SetUpdatesAttributeName("value");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(83, "\r\n                                        ");
                    __builder2.AddMarkupContent(84, "<label class=\"form-check-label\" style=\"font-size:14px\" for=\"iletisimChkbx\">\r\n                                            Kampanyalardan haberdar olabilmem için kişisel verilerimin işlenmesini ve tarafıma elektronik ileti gönderilmesini kabul ediyorum.\r\n                                        </label>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(85, "\r\n\r\n                                ");
                    __builder2.OpenElement(86, "div");
                    __builder2.AddAttribute(87, "class", "mb-3 mx-5");
                    // This button has no type attribute, and an HTML button inside a form defaults
                    // to submit. A click therefore runs validation and then SendRegister.
                    __builder2.OpenElement(88, "button");
                    __builder2.AddAttribute(89, "class", "btn btn-warning px-3");
                    __builder2.AddMarkupContent(90, "\r\n                                        hemmen Kayıt Ol\r\n                                        ");
                    __builder2.OpenElement(91, "span");
                    // The span stays in the markup at all times. With _spinnerClass empty it has
                    // no class and shows nothing; with the spinner classes it shows the small
                    // Bootstrap spinner.
                    __builder2.AddAttribute(92, "class", _spinnerClass);
                    __builder2.AddAttribute(93, "role", "status");
                    __builder2.AddAttribute(94, "aria-hidden", "true");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(95, "\r\n                                    ");
                    __builder2.AddMarkupContent(96, "<label class=\"form-check-label mt-3\" style=\"font-size:12px\">\r\n                                        Kayıt Ol'a Basarak  <a class=\"btn-link-white\" href=\"https://gardanor.example/\"> Kullanıcı Sözleşmesini</a> Kabul Ediyorum.\r\n                                    </label>");
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<EditForm>(97);
                __builder.AddComponentParameter(98, "class", "text-center");
                // The second stage binds Input instead of Model, so its validation rules come from
                // LoginDto and a valid submit calls CheckCode.
                __builder.AddComponentParameter(99, "Model", Input);
                __builder.AddComponentParameter(100, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, CheckCode));
                __builder.AddAttribute(101, "ChildContent", (RenderFragment<EditContext>)(context => __builder2 =>
                {
                    __builder2.OpenComponent<DataAnnotationsValidator>(102);
                    __builder2.CloseComponent();
                    if (ShowError)
                    {
                        __builder2.OpenElement(103, "p");
                        __builder2.AddAttribute(104, "class", ValidationClass);
                        __builder2.AddContent(105, ErrorMessage);
                        __builder2.CloseElement();
                    }

                    __builder2.OpenElement(106, "div");
                    __builder2.AddAttribute(107, "class", "mb-3");
                    // This wrapper is hidden and its input disabled. Input.UserName is still
                    // carried along: SendRegister fills it from Model.Gsm before this form
                    // appears, and CheckCode sends it with the code.
                    __builder2.AddAttribute(108, "hidden");
                    __builder2.AddMarkupContent(109, "<span class=\"text-sm text-white\">GSM No</span>\r\n                                    ");
                    __builder2.OpenElement(110, "input");
                    __builder2.AddAttribute(111, "disabled");
                    __builder2.AddAttribute(112, "class", "form-control text-black bg-white text-center");
                    __builder2.AddAttribute(113, "value", BindConverter.FormatValue(Input.UserName, culture: null));
                    __builder2.AddAttribute(114, "onchange", EventCallback.Factory.CreateBinder(this, (string __value) => Input.UserName = __value, Input.UserName, culture: null));
                    __builder2.SetUpdatesAttributeName("value");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(115, "\r\n                                    ");
                    __builder2.OpenComponent<ValidationMessage<string>>(116);
                    __builder2.AddComponentParameter(117, "For", (Expression<Func<string>>)(() => Input.UserName));
                    __builder2.AddAttribute(118, "class", ValidationClass);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(119, "\r\n                                ");
                    __builder2.OpenElement(120, "div");
                    __builder2.AddAttribute(121, "class", "mb-3 mx-5");
                    __builder2.AddMarkupContent(122, "<span class=\"text-sm text-white\">SMS Kodu</span>\r\n                                    ");
                    __builder2.OpenComponent<SfMaskedTextBox>(123);
                    __builder2.AddComponentParameter(124, "class", "text-center w-100");
                    __builder2.AddComponentParameter(125, "Mask", "000-000");
                    // The SMS code is bound the same way as the phone number, through Value,
                    // ValueChanged and ValueExpression, so its ValidationMessage can find
                    // Input.Code.
                    __builder2.AddComponentParameter(126, "Value", Input.Code);
                    __builder2.AddComponentParameter(127, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => Input.Code = __value));
                    __builder2.AddComponentParameter(128, "ValueExpression", (Expression<Func<string>>)(() => Input.Code));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(129, "\r\n                                    ");
                    __builder2.OpenComponent<ValidationMessage<string>>(130);
                    __builder2.AddComponentParameter(131, "For", (Expression<Func<string>>)(() => Input.Code));
                    __builder2.AddAttribute(132, "class", "text-danger bg-white rounded-5  px-2 mt-1");
                    __builder2.CloseComponent();
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(133, "\r\n                                ");
                    __builder2.OpenElement(134, "div");
                    __builder2.AddAttribute(135, "class", "mb-3 mx-5");
                    __builder2.OpenElement(136, "button");
                    __builder2.AddAttribute(137, "class", "btn btn-warning d-block w-100 px-1");
                    __builder2.AddAttribute(138, "type", "submit");
                    __builder2.AddMarkupContent(139, "\r\n                                        Gönder\r\n                                        ");
                    __builder2.OpenElement(140, "span");
                    __builder2.AddAttribute(141, "class", _spinnerClass);
                    __builder2.AddAttribute(142, "role", "status");
                    __builder2.AddAttribute(143, "aria-hidden", "true");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
            }

            // This login prompt sits after the stage switch, so both stages show it.
            __builder.AddMarkupContent(144, "<p class=\"text-muted mt-2\">Zaten Üye misiniz?</p>\r\n                        ");
            __builder.OpenElement(145, "p");
            __builder.AddAttribute(146, "class", "text-muted");
            __builder.OpenComponent<NavLink>(147);
            __builder.AddComponentParameter(148, "class", "btn btn-success");
            __builder.AddComponentParameter(149, "role", "button");
            __builder.AddComponentParameter(150, "href", "/login");
            __builder.AddAttribute(151, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.AddMarkupContent(152, "hemmen Giriş Yap");
            }));
            __builder.CloseComponent();
            // The seven CloseElement calls close, in order, the paragraph, card body, card,
            // column, row, container and section opened at the top.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The trailing spacer lies outside the section and is drawn on every render.
            __builder.AddMarkupContent(153, "\r\n\r\n\r\n<div height=\"300px\"></div>");
        }

        /// <summary>
        /// ShowCodeBlock picks the stage. KvkkCheckBox and iletisimChkbx hold the two checkbox
        /// states written by their onchange binders.
        /// </summary>
        private bool ShowCodeBlock { get; set; }
        private bool KvkkCheckBox { get; set; }
        private bool iletisimChkbx { get; set; }

        private bool ShowError { get; set; }

        /// <summary>
        /// The cast gives null for a non-string value, and then Model.Ad is left as it was. ToUpper
        /// with no argument uses the current culture, so letters map by the device's culture rules.
        /// </summary>
        private void OnInputAd(ChangeEventArgs e)
        {
            var Value = e.Value as string;
            if (Value != null)
            {
                Model.Ad = Value.ToUpper();
            }
        }
        /// <summary>
        /// Works like OnInputAd but writes Model.Soyad.
        /// </summary>
        private void OnInputSoyad(ChangeEventArgs e)
        {
            var Value = e.Value as string;
            if (Value != null)
            {
                Model.Soyad = Value.ToUpper();
            }
        }

        /// <summary>
        /// Swal shows every toast on this page. The location provider and identity service supply
        /// the data for the two registration steps, and the navigation manager performs the final
        /// redirect.
        /// </summary>
        [Inject] private SweetAlertService Swal { get; set; }
        [Inject] private ILocationProvider _locationProvider { get; set; }
        
        [Inject] private IIdentityService _IdentityService { get; set; }
        [Inject] private NavigationManager _navManager { get; set; }
        private LoginDto Input { get; set; } = new LoginDto();

        /// <summary>
        /// Holds the first-stage data bound to the details form. SendRegister adds the consent
        /// flag, coordinates, IsActive and UserType before sending it.
        /// </summary>
        private UserDto Model { get; set; } = new UserDto();




        /// <summary>
        /// Only the consent check writes this; every other failure is shown as a toast instead.
        /// </summary>
        private string ErrorMessage { get; set; } = "";
        /// <summary>
        /// Empty means no spinner. Every exit path of both handlers resets it to empty.
        /// </summary>
        private string _spinnerClass = "";
        /// <summary>
        /// Checks run in a fixed order: phone number, then consent, then location, then the service
        /// call. Each failing branch shows its message, clears the spinner and re-renders before
        /// returning. Because the method returns void, the event's own re-render runs at its first
        /// await, so each later UI change needs the explicit StateHasChanged calls.
        /// </summary>
        private async void SendRegister()
        {
            try
            {
                // Model.Gsm must be exactly 10 characters and start with "5", for example
                // "5321234567". If Gsm is empty, Substring throws before the length test runs. The
                // catch below then records it and shows its toast.
                string firstDigit = Model.Gsm.Substring(0, 1);
                // Worked cases: "5321234567" has length 10 and first digit "5", so it passes.
                // "4321234567" fails on the digit and "532" fails on the length; both show the
                // error toast and stop.
                if (Model.Gsm.Length != 10 || firstDigit != "5")
                {
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Hata !",
                        Text = "Hatalı GSM No. Kontrol Edin.",
                        Icon = SweetAlertIcon.Error,
                        Toast = true,
                        ConfirmButtonColor = "#053828",
                        ConfirmButtonText = "Tamam"
                    });
                    _spinnerClass = "";
                    this.StateHasChanged();
                    return;
                }
                _spinnerClass = "spinner-border spinner-border-sm";
                #region Kvkk Sözleşme Kontrol
                // A missing consent is shown in the form's error paragraph, not as a toast, and
                // the spinner class is cleared before that render.
                if (KvkkCheckBox != true)
                {
                    ShowError = true;
                    ErrorMessage = "Devam edebilmek için Sözleşmeleri Kabul Ediniz.";
                    _spinnerClass = "";
                    this.StateHasChanged();
                    return;
                }
                else
                {
                    ShowError = false;
                    this.StateHasChanged();
                }
                #endregion
                if (Model != null)
                {
                    var Location = await _locationProvider.GetLocation();
                    if (string.IsNullOrEmpty(Location.Error))
                    {
                        // Sets the contact permission explicitly on both paths, so a value left
                        // over from an earlier attempt cannot stay true.
                        if(iletisimChkbx==true)
                        {
                            Model.IsIletisimIzin = true;
                        }
                        else
                        {
                            Model.IsIletisimIzin = false;
                        }
                        Model.Latitude = Convert.ToDouble(Location.Latitude);
                        Model.Longitude = Convert.ToDouble(Location.Longitude);
                        Model.IsActive = true;
                        // The same fixed user type string is sent on every registration from this
                        // page.
                        Model.UserType = "Alici";

                        // Step one of the server flow. On success the page moves to the code form;
                        // on failure the server's Error text is shown as a toast and the user
                        // stays on the details form.
                        AuthenticationResult result = await _IdentityService.RegisterStep1(Model);
                        if (result.Success)
                        {

                            // Copying the phone number here lets step two name the same user as
                            // step one. The hidden UserName field in the code form is bound to
                            // this value.
                            Input.UserName = Model.Gsm;
                            ShowCodeBlock = true;
                            _spinnerClass = "";
                            this.StateHasChanged();
                        }
                        else
                        {
                            await Swal.FireAsync(new SweetAlertOptions
                            {
                                Title = "Hata !",
                                Text = result.Error,
                                Icon = SweetAlertIcon.Error,
                                Toast = true,
                                ConfirmButtonColor = "#053828",
                                ConfirmButtonText = "Tamam"
                            });
                            _spinnerClass = "";
                            this.StateHasChanged();
                        }
                    }
                    else
                    {

                        await Swal.FireAsync(new SweetAlertOptions
                        {
                            Title = "Uyarı !",
                            Text = Location.Error,
                            Icon = SweetAlertIcon.Info,
                            Toast = true,
                            ConfirmButtonColor = "#053828",
                            ConfirmButtonText = "Tamam"
                        });
                        _spinnerClass = "";
                        this.StateHasChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in this method ends here. It is reported to App Center and told
                // to the user as the server not answering, and the spinner is cleared.
                Crashes.TrackError(ex);
                await ShowServerNotResponding();
            }
        }

        private async void CheckCode()
        {
            try
            {
                _spinnerClass = "spinner-border spinner-border-sm";
                AuthenticationResult result = await _IdentityService.RegisterLoginStep2(Input);
                if (result.Success)
                {
                    // Clearing the spinner and re-rendering comes before navigation. NavigateTo
                    // with forceLoad true bypasses client routing and reloads the app at
                    // /anasayfa.
                    _spinnerClass = "";
                    this.StateHasChanged();
                    _navManager.NavigateTo("/anasayfa", true);
                }
                else
                {
                    // A rejected code keeps the code form visible so the user can try again. The
                    // service's Error text becomes the toast message.
                    await Swal.FireAsync(new SweetAlertOptions
                    {
                        Title = "Hata !",
                        Text = result.Error,
                        Icon = SweetAlertIcon.Error,
                        Toast = true,
                        ConfirmButtonColor = "#053828",
                        ConfirmButtonText = "Tamam"
                    });
                    _spinnerClass = "";
                    this.StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service call are tracked and told to the user as in
                // SendRegister, and the spinner is cleared.
                Crashes.TrackError(ex);
                await ShowServerNotResponding();
            }

        }


        /// <summary>
        /// Tells the user that the server did not answer and clears the button spinner.
        /// </summary>
        private async Task ShowServerNotResponding()
        {
            // The spinner is cleared only after FireAsync completes, so it stays visible while the
            // toast is pending. Both catch blocks call this method, so it is the one cleanup path
            // for exceptions.
            await Swal.FireAsync(new SweetAlertOptions
            {
                Title = "Hata !",
                Text = "Server Yanıt Vermiyor!",
                Icon = SweetAlertIcon.Error,
                Toast = true,
                ConfirmButtonColor = "#053828",
                ConfirmButtonText = "Tamam"
            });
            _spinnerClass = "";
            this.StateHasChanged();
        }
    }

}
