namespace GardaNor.DAL.Dto.Requests;

public class KategoriIlIlceDto
{
    public int KategoriId { get; set; }
    public string Ililce { get; set; }
    public string Gsm { get; set; }
}
