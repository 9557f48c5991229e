namespace GardaNor.DAL.Models;

public class AltKategori
{
    public int Id { get; set; }
    public string AltKategoriAdi { get; set; }
    public int KategoriId { get; set; }
    public Kategori Kategori { get; set; }
}
