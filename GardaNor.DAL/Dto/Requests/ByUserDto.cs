namespace GardaNor.DAL.Dto.Requests;

public class ByUserDto
{
    public string UserId { get; set; }
    public bool? IsIptal { get; set; }
    public bool? IsIade { get; set; }
}
