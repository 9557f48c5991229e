using System.ComponentModel.DataAnnotations;

namespace GardaNor.DAL.Models;

public class KrediKarti
{
    [Required(ErrorMessage = "Kart Numarası Giriniz.")]
    public string KartNo { get; set; }
    [Required(ErrorMessage = "Kart Sahibini Giriniz.")]
    public string KartSahibi { get; set; }
    [Required(ErrorMessage = "Son Kullanma Ayını Giriniz.")]
    public string SktAy { get; set; }
    [Required(ErrorMessage = "Son Kullanma Yılını Giriniz.")]
    public string SktYil { get; set; }
    [Required(ErrorMessage = "CVV Giriniz.")]
    public string CVV { get; set; }
}
