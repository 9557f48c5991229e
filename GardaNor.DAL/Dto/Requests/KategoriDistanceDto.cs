namespace GardaNor.DAL.Dto.Requests;

public class KategoriDistanceDto
{
    public int KategoriId { get; set; }
    public string UserId { get; set; }
    public double? AliciLat { get; set; }
    public double? AliciLong { get; set; }
    public double Distance { get; set; }
}
