using System.ComponentModel.DataAnnotations;

namespace GardaNor.DAL.Dto.Requests;

public class UserDto
{
    public string UserName { get; set; }
    [Required(ErrorMessage = "GSM No Giriniz.")]
    public string Gsm { get; set; }
    [Required(ErrorMessage = "Adınızı Giriniz.")]
    public string Ad { get; set; }
    [Required(ErrorMessage = "Soyadınızı Giriniz.")]
    public string Soyad { get; set; }
    public string UserType { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public bool IsActive { get; set; }
    public bool IsIletisimIzin { get; set; }
}
