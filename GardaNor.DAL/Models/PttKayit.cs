namespace GardaNor.DAL.Models;

public class PttKayit
{
    public int Id { get; set; }
    public string Il { get; set; }
    public string Ilce { get; set; }
    public string Mahalle { get; set; }
}
