namespace GardaNor.DAL.Models;

public class UserData
{
    public string UserId { get; set; }
    public string UserName { get; set; }
    public string Role { get; set; }
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
}
