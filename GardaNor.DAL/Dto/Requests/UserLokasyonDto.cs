namespace GardaNor.DAL.Dto.Requests;

public class UserLokasyonDto
{
    public string Id { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
