namespace GardaNor.DAL.Dto.Requests;

public class TcKimlikNoDto
{
    public long TCNo { get; set; }
    public string Ad { get; set; }
    public string Soyad { get; set; }
    public int DogumYil { get; set; }
}
