namespace GardaNor.DAL.Dto.Requests;

public class KeywordDistanceDto
{
    public string Keyword { get; set; }
    public double AliciLat { get; set; }
    public double AliciLong { get; set; }
    public double Distance { get; set; }
}
