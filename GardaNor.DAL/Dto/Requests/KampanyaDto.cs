namespace GardaNor.DAL.Dto.Requests;

public class KampanyaDto
{
    public string UserId { get; set; }
    public string KampanyaKodu { get; set; }
}
