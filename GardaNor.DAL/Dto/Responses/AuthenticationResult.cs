namespace GardaNor.DAL.Dto.Responses;

public class AuthenticationResult
{
    public bool Success { get; set; }
    public string Token { get; set; }
    public string RefreshToken { get; set; }
    public string Error { get; set; }
}
