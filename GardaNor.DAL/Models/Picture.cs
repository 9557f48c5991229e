namespace GardaNor.DAL.Models;

public class Picture
{
    public string Id { get; set; }
    public string UserId { get; set; }
    public string PictureData { get; set; }
    public string PictureUrl { get; set; }
    public bool IsApproved { get; set; }
    public bool IsProfilePicture { get; set; }
}
