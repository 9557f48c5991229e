namespace GardaNor.DAL.Dto;

public class LocationParameter
{
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? Altitude { get; set; }
    public string Error { get; set; }
}
