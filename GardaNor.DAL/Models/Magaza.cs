namespace GardaNor.DAL.Models;

public class Magaza
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public string MagazaAciklama { get; set; }
    public int? GoruntulenmeSay { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public bool? IsTasimaAktif { get; set; }
    public DateTime? TasimaAktivasyonTarih { get; set; }
    public string KalkisSehir { get; set; }
    public string VarisSehir { get; set; }
    public string AraSehirler { get; set; }
}
