namespace GardaNor.DAL.Dto.Requests;

public class UserUpdateDto
{
    public string Id { get; set; }
    public string Ad { get; set; }
    public string Soyad { get; set; }
    public string Gsm { get; set; }
}
