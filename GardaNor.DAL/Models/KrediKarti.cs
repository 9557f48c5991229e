namespace GardaNor.DAL.Models;

public class KrediKarti
{
    public string KartNo { get; set; }
    public string KartSahibi { get; set; }
    public string SktAy { get; set; }
    public string SktYil { get; set; }
    public string CVV { get; set; }
}
