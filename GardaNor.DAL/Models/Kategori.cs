namespace GardaNor.DAL.Models;

public class Kategori
{
    public int Id { get; set; }
    public string KategoriAdi { get; set; }
    public string KategoriPicUrl { get; set; }
    public bool IsActive { get; set; }
}
