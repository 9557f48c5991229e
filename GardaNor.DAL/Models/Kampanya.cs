namespace GardaNor.DAL.Models;

public class Kampanya
{
    public int Id { get; set; }
    public string KampanyaKodu { get; set; }
    public decimal IndirimTutar { get; set; }
}
