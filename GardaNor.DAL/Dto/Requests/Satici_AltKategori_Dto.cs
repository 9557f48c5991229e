namespace GardaNor.DAL.Dto.Requests;

public class Satici_AltKategori_Dto
{
    public string UserId { get; set; }
    public int AltKategoriId { get; set; }
}
