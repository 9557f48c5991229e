namespace GardaNor.DAL.Models;

public class Subscription
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public int KategoriId { get; set; }
    public Kategori Kategori { get; set; }
    public int UyelikPaketId { get; set; }
    public UyelikPaket Paket { get; set; }
    public DateTime Baslangic { get; set; }
    public DateTime? Bitis { get; set; }
    public bool IsActive { get; set; }
}
