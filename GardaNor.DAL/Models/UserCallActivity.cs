namespace GardaNor.DAL.Models;

public class UserCallActivity
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public string CalledUserId { get; set; }
    public DateTime Tarih { get; set; }
}
