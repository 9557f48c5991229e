// Stand-in for the PayTR payment gateway (https://www.paytr.com), written from the app's callers
// (src/Services/PayTrService.cs): MakePaymentWithDirectApi posts a form to SD.PaytrPostUrl,
// MakePaymentWithIFrame posts a form to SD.PaytrIframeTokenUrl. Billing is not rebuilt: both answer
// "failed" unless a test switches the stand-in to paid in-process (PayTrGateway.AnswerPaid(true)).
// Listens on http://127.0.0.1:5091 unless --urls / ASPNETCORE_URLS say otherwise.
using System.Security.Cryptography;
using System.Text.Json;

namespace GardaNor.PayTr;

public class Program
{
    public const string DefaultUrl = "http://127.0.0.1:5091";

    // Form fields without which the gateway refuses a request, as PayTR does.
    private static readonly string[] Required = { "merchant_id", "merchant_oid", "payment_amount", "paytr_token" };

    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls(DefaultUrl);
        }

        var app = builder.Build();

        app.MapGet("/", () => Results.Text("PayTR stand-in: POST /odeme (direct API), POST /odeme/api/get-token (iFrame token). Answers unpaid."));

        // Direct API (SD.PaytrPostUrl): {"status":"failed","msg":...} or, when paid, {"status":"success",...}.
        app.MapPost("/odeme", async (HttpRequest request) =>
        {
            var form = await ReadFormAsync(request);
            var missing = Missing(form);
            object answer;
            if (missing.Count > 0)
            {
                answer = new { status = "failed", msg = "Eksik alan: " + string.Join(", ", missing) };
            }
            else if (PayTrGateway.Paid)
            {
                answer = new
                {
                    status = "success",
                    msg = "Ödeme onaylandı",
                    merchant_oid = form["merchant_oid"],
                    payment_amount = form["payment_amount"],
                };
            }
            else
            {
                answer = new { status = "failed", msg = "Ödeme alınamadı: banka ödemeyi onaylamadı (PayTR stand-in, ödeme almaz)." };
            }
            return Answer("direct", form, null, answer);
        }).DisableAntiforgery();

        // iFrame token API (SD.PaytrIframeTokenUrl): {"status":"failed","reason":...} or, when paid, {"status":"success","token":...}.
        app.MapPost("/odeme/api/get-token", async (HttpRequest request) =>
        {
            var form = await ReadFormAsync(request);
            var missing = Missing(form);
            string? token = null;
            object answer;
            if (missing.Count > 0)
            {
                answer = new { status = "failed", reason = "Eksik alan: " + string.Join(", ", missing) };
            }
            else if (PayTrGateway.Paid)
            {
                token = RandomNumberGenerator.GetHexString(64, lowercase: true);
                answer = new { status = "success", token };
            }
            else
            {
                answer = new { status = "failed", reason = "Ödeme servisi kullanılamıyor (PayTR stand-in, ödeme almaz)." };
            }
            return Answer("iframe", form, token, answer);
        }).DisableAntiforgery();

        app.Run();
    }

    private static async Task<Dictionary<string, string>> ReadFormAsync(HttpRequest request)
    {
        var fields = new Dictionary<string, string>(StringComparer.Ordinal);
        if (request.HasFormContentType)
        {
            var form = await request.ReadFormAsync();
            foreach (var field in form)
            {
                fields[field.Key] = field.Value.ToString();
            }
        }
        return fields;
    }

    private static List<string> Missing(Dictionary<string, string> form) =>
        Required.Where(name => !form.TryGetValue(name, out var value) || string.IsNullOrWhiteSpace(value)).ToList();

    private static IResult Answer(string kind, Dictionary<string, string> form, string? token, object answer)
    {
        var json = JsonSerializer.Serialize(answer, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        PayTrGateway.Record(new PayTrCall(kind, form, token, json));
        return Results.Text(json, "application/json; charset=utf-8");
    }
}
