namespace GardaNor.DAL.Models;

public class UyelikPaket
{
    public int Id { get; set; }
    public string PaketAdi { get; set; }
    public decimal Fiyat { get; set; }
    public int SureAy { get; set; }
    public bool IsActive { get; set; }
    public string DisplayName { get; set; }
}
