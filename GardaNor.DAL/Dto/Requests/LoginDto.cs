using System.ComponentModel.DataAnnotations;

namespace GardaNor.DAL.Dto.Requests;

public class LoginDto
{
    [Required(ErrorMessage = "GSM No Giriniz.")]
    public string UserName { get; set; }
    public string Code { get; set; }
}
