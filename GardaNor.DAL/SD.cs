using GardaNor.DAL.Models;

namespace GardaNor.DAL;

public static class SD
{
    public static UserData UserData { get; set; } = new UserData();
    public static string PictureUrl { get; set; } = "https://storage.platform.example/";
    public static string PaytrPostUrl { get; set; } = "https://www.paytr.com/odeme";
    public static string PaytrIframeTokenUrl { get; set; } = "https://www.paytr.com/odeme/api/get-token";

    public enum ApiType
    {
        GET,
        POST,
        PUT,
        DELETE
    }

    public static class HataMesajlari
    {
        public const string AuthError106 = "AuthError106";
        public const string AuthError115 = "AuthError115";
    }
}
