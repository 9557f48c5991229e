/*
 * Renders a two-step phone login page by building the render tree in code. In the first step the
 * user enters a GSM number, and SendCode passes the shared LoginDto to the identity service's
 * LoginStep1. On success ShowCodeBlock flips, and the next render swaps in a second form that
 * shows the number with the box disabled and asks for an SMS code. CheckCode then sends the same
 * LoginDto, now holding both fields, to RegisterLoginStep2, and on success reloads the app at the
 * home route. Both handlers share _spinnerClass to show a busy spinner on the submit button, and
 * every failure path ends with a toast that clears it.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using GardaNor.DAL.Dto.Requests;
using Gardanor.Mobile.Services.IServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Syncfusion.Blazor.Inputs;
using System.Linq.Expressions;

namespace Gardanor.Mobile.Pages
{
    [Route("/login")]
    public class Login : ComponentBase
    {
        /// <summary>
        /// Chooses which form BuildRenderTree emits: false gives the number-entry step, true the
        /// code step. It is set to true only when LoginStep1 reports success, and nothing in this
        /// class sets it back, so the page stays on the code step while the component lives.
        /// </summary>
        private bool ShowCodeBlock { get; set; }
        [Inject] private SweetAlertService Swal { get; set; } = null!;

        [Inject] private IIdentityService _identityService { get; set; } = null!;
        [Inject] private NavigationManager _navManager { get; set; } = null!;
        /// <summary>
        /// One model is shared by both forms and both service calls, so the UserName typed in step
        /// one is still present when CheckCode submits the Code from step two.
        /// </summary>
        private LoginDto Input { get; set; } = new LoginDto();

        /// <summary>
        /// CSS class for the span inside each submit button. The empty string gives an empty class;
        /// "spinner-border spinner-border-sm" turns the span into a small Bootstrap spinner.
        /// </summary>
        private string _spinnerClass = "";

        /// <summary>
        /// Builds by hand the structure a .razor file would compile to, so every Open call must be
        /// matched by its Close. Sequence numbers are fixed per call site and never reused, which
        /// lets Blazor's diff match frames between renders. The two branches use separate ranges
        /// (13–42 and 43–88), so switching ShowCodeBlock is seen as a different form rather than a
        /// patch of the old one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "position-relative py-4 py-xl-5");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row d-flex justify-content-center");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-md-6 col-xl-6");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card mb-5");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card-body d-flex flex-column align-items-center text-center");
            builder.AddMarkupContent(12, "<p class=\"text-white text-center text-sm\">Hoşgeldiniz.... <br> Giriş İçin lütfen Kayıtlı Cep Telefonunuzu girin.</p>");

            if (!ShowCodeBlock)
            {
                // OnValidSubmit calls SendCode only after the DataAnnotationsValidator inside the
                // form accepts whatever annotations LoginDto carries; otherwise the
                // ValidationMessage for UserName is shown and no service call is made.
                builder.OpenComponent<EditForm>(13);
                builder.AddAttribute(14, "class", "text-center");
                builder.AddAttribute(15, "Model", Input);
                builder.AddAttribute(16, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SendCode));
                builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(18);
                    form.CloseComponent();
                    form.AddMarkupContent(19, "\r\n");

                    form.OpenElement(20, "div");
                    form.AddAttribute(21, "class", "mb-3 mx-5");
                    form.AddMarkupContent(22, "<span class=\"text-sm text-white\">GSM No</span>\r\n");
                    form.OpenComponent<SfMaskedTextBox>(23);
                    form.AddAttribute(24, "class", "text-center w-100 fs-6  py-3");
                    form.AddAttribute(25, "Mask", "\\\\0 (000) 000-00-00");
                    // Value, ValueChanged and ValueExpression together are what @bind-Value would
                    // emit. The box reads Input.UserName and writes edits back to it, and the
                    // expression lets the validator and ValidationMessage tie messages to that
                    // field.
                    form.AddAttribute(26, "Value", Input.UserName);
                    form.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Input.UserName = value));
                    form.AddAttribute(28, "ValueExpression", (Expression<Func<string>>)(() => Input.UserName));
                    form.CloseComponent();
                    form.AddMarkupContent(29, "\r\n");
                    form.OpenComponent<ValidationMessage<string>>(30);
                    form.AddAttribute(31, "For", (Expression<Func<string>>)(() => Input.UserName));
                    form.AddAttribute(32, "class", "text-danger bg-white rounded-5 px-2 mt-1");
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(33, "\r\n");

                    form.OpenElement(34, "div");
                    form.AddAttribute(35, "class", "mb-3 mx-5");
                    // No type attribute is set, and an HTML button inside a form defaults to
                    // submit, so a click here submits the EditForm.
                    form.OpenElement(36, "button");
                    form.AddAttribute(37, "class", "btn btn-primary d-block w-100");
                    form.AddMarkupContent(38, "Giriş Kodu Gönder \r\n");
                    form.OpenElement(39, "span");
                    form.AddAttribute(40, "class", _spinnerClass);
                    form.AddAttribute(41, "role", "status");
                    form.AddAttribute(42, "aria-hidden", "true");
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                }));
                builder.CloseComponent();
            }
            else
            {
                // Binds the same Input instance again, so the number entered in step one appears
                // in this form without being copied.
                builder.OpenComponent<EditForm>(43);
                builder.AddAttribute(44, "class", "text-center justify-content-center");
                builder.AddAttribute(45, "Model", Input);
                builder.AddAttribute(46, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, CheckCode));
                builder.AddAttribute(47, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(48);
                    form.CloseComponent();
                    form.AddMarkupContent(49, "\r\n");

                    form.OpenElement(50, "div");
                    form.AddAttribute(51, "class", "mb-3 mx-5");
                    form.AddMarkupContent(52, "<span class=\"text-sm text-white\">GSM No</span>\r\n");
                    form.OpenComponent<SfMaskedTextBox>(53);
                    form.AddAttribute(54, "class", "text-center fs-6 py-3");
                    // The number box is rendered disabled so the number cannot be changed while
                    // the code is entered and checked.
                    form.AddAttribute(55, "disabled", true);
                    form.AddAttribute(56, "Mask", "\\\\0 (000) 000-00-00");
                    form.AddAttribute(57, "Value", Input.UserName);
                    form.AddAttribute(58, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Input.UserName = value));
                    form.AddAttribute(59, "ValueExpression", (Expression<Func<string>>)(() => Input.UserName));
                    form.CloseComponent();
                    form.AddMarkupContent(60, "\r\n");
                    form.OpenComponent<ValidationMessage<string>>(61);
                    form.AddAttribute(62, "For", (Expression<Func<string>>)(() => Input.UserName));
                    form.AddAttribute(63, "class", "text-danger bg-white rounded-5 px-2 mt-1");
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(64, "\r\n");

                    form.OpenElement(65, "div");
                    form.AddAttribute(66, "class", "mb-3 mx-5");
                    form.AddMarkupContent(67, "<span class=\"text-sm text-white\">SMS Kodu</span>\r\n");
                    form.OpenComponent<SfMaskedTextBox>(68);
                    form.AddAttribute(69, "class", "text-center w-100 fs-6  py-3");
                    // Each 0 in a Syncfusion mask takes one digit, so the code box accepts six
                    // digits shown as two groups of three.
                    form.AddAttribute(70, "Mask", "000-000");
                    form.AddAttribute(71, "Value", Input.Code);
                    form.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Input.Code = value));
                    form.AddAttribute(73, "ValueExpression", (Expression<Func<string>>)(() => Input.Code));
                    form.CloseComponent();
                    form.AddMarkupContent(74, "\r\n");
                    form.OpenComponent<ValidationMessage<string>>(75);
                    form.AddAttribute(76, "For", (Expression<Func<string>>)(() => Input.Code));
                    form.AddAttribute(77, "class", "text-danger bg-white rounded-5  px-2 mt-1");
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(78, "\r\n");

                    form.OpenElement(79, "div");
                    form.AddAttribute(80, "class", "mb-3 mx-5");
                    form.OpenElement(81, "button");
                    form.AddAttribute(82, "class", "btn btn-primary d-block w-100");
                    form.AddAttribute(83, "type", "submit");
                    form.AddMarkupContent(84, "Devam Et  \r\n");
                    form.OpenElement(85, "span");
                    form.AddAttribute(86, "class", _spinnerClass);
                    form.AddAttribute(87, "role", "status");
                    form.AddAttribute(88, "aria-hidden", "true");
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.OpenElement(89, "p");
            builder.AddAttribute(90, "class", "text-muted mt-2 justify-content-center");
            builder.AddMarkupContent(91, "Henüz Üye Olmadınız mı?");
            // NavLink renders an anchor to /register; the ChildContent fragment supplies the link
            // text.
            builder.OpenComponent<NavLink>(92);
            builder.AddAttribute(93, "class", "btn btn-warning");
            builder.AddAttribute(94, "role", "button");
            builder.AddAttribute(95, "href", "/register");
            builder.AddAttribute(96, "ChildContent", (RenderFragment)(link => link.AddMarkupContent(97, " Hemmen Üye Ol! ")));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes, innermost first, the card-body, card, column, row, container and section
            // opened at the top; these six calls must match those six Open calls.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wired as an Action through EventCallback, so the component re-renders when this method
        /// first yields at the await. That render picks up the spinner class set just before, which
        /// is why no StateHasChanged call comes first here, unlike in CheckCode. Renders after the
        /// await must be requested by hand.
        /// </summary>
        private async void SendCode()
        {
            try
            {
                _spinnerClass = "spinner-border spinner-border-sm";

                var res = await _identityService.LoginStep1(Input);
                // A null reply is handled like an unreachable server rather than a rejected
                // number.
                if (res == null)
                {
                    // Provide a simple info toast
                    await ShowServerNotResponding();
                    return;
                }
                if (res != null && res.Success)
                {
                    // Setting ShowCodeBlock and rendering swaps the number form for the code form,
                    // and clearing the spinner first lets the new submit button start idle.
                    ShowCodeBlock = true;
                    _spinnerClass = "";
                    StateHasChanged();
                    return;
                }
                // Provide a simple info toast
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata !",
                    Text = res.Error,
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#053828",
                    ConfirmButtonText = "Tamam"
                });
                // Reached when the service answered but Success is false. The toast above shows
                // the service's Error text, and the spinner is cleared only after FireAsync
                // completes.
                _spinnerClass = "";
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // A request that fails (no network, timeout) is reported to App Center and told
                // to the user as the server not answering, and the spinner is cleared.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await ShowServerNotResponding();
            }
        }
        /// <summary>
        /// Runs after the code form validates, and sends Input, now carrying both UserName and
        /// Code, to RegisterLoginStep2.
        /// </summary>
        private async void CheckCode()
        {
            try
            {
                // The spinner is drawn at once, so it shows while the check runs.
                _spinnerClass = "spinner-border spinner-border-sm";
                StateHasChanged();
                var result = await _identityService.RegisterLoginStep2(Input);
                // NavigateTo with forceLoad true reloads the whole app at /anasayfa instead of
                // changing the route in place, so the spinner is left set on this path.
                if (result.Success)
                {
                    _navManager.NavigateTo("/anasayfa", true);

                    return;
                }
                // Provide a simple info toast
                await Swal.FireAsync(new SweetAlertOptions
                {
                    Title = "Hata !",
                    Text = result.Error,
                    Icon = SweetAlertIcon.Info,
                    Toast = true,
                    ConfirmButtonColor = "#053828",
                    ConfirmButtonText = "Tamam"
                });
                // A rejected code keeps the code form, so the user can correct the code and submit
                // again.
                _spinnerClass = "";
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Handled as in SendCode: the error is sent to App Center Crashes, then the
                // server-not-responding toast is shown, which also clears the spinner.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await ShowServerNotResponding();
            }
        }

        /// <summary>
        /// Tells the user that the server did not answer and clears the button spinner. The render
        /// is needed after each await because the callback re-renders once when the handler returns,
        /// which for async void is before the awaited work finishes.
        /// </summary>
        private async Task ShowServerNotResponding()
        {
            await Swal.FireAsync(new SweetAlertOptions
            {
                Title = "Hata !",
                Text = "Server Yanıt Vermiyor!",
                Icon = SweetAlertIcon.Info,
                Toast = true,
                ConfirmButtonColor = "#053828",
                ConfirmButtonText = "Tamam"
            });
            _spinnerClass = "";
            StateHasChanged();
        }
    }

}
