namespace GardaNor.DAL.Dto.Payment.PayTr;

public class BinResponse
{
    public string status { get; set; }
    public string cardType { get; set; }
    public string bank { get; set; }
    public string brand { get; set; }
}
