namespace GardaNor.DAL.Models;

public class Order
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public decimal Tutar { get; set; }
    public DateTime Tarih { get; set; }
    public bool IsOdendi { get; set; }
    public bool IsIptal { get; set; }
    public bool IsIade { get; set; }
    public int? KampanyaId { get; set; }
    public Kampanya Kampanya { get; set; }
}
