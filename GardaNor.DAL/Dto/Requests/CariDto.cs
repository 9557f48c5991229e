namespace GardaNor.DAL.Dto.Requests;

public class CariDto
{
    public string Id { get; set; }
    public string Ad { get; set; }
    public string Soyad { get; set; }
    public string Gsm { get; set; }
    public string CariAdi { get; set; }
    public string CariTipi { get; set; }
    public string CariEmail { get; set; }
    public string CariAdres { get; set; }
    public string CariIl { get; set; }
    public string CariIlce { get; set; }
    public string CariMahalle { get; set; }
    public string CariSabitTelefon { get; set; }
    public string CariVergiDairesi { get; set; }
    public string CariVergiNo { get; set; }
    public bool IsProfilCari { get; set; }
    public bool IsCariHizmetAktif { get; set; }
    public string ProfilePicUrl { get; set; }
    public double? Puan { get; set; }
    public int GoruntulenmeSay { get; set; }
    public double AliciyaMesafe { get; set; }
    public string KalkisSehir { get; set; }
    public string VarisSehir { get; set; }
    public string AraSehirler { get; set; }
}
