namespace GardaNor.DAL.Dto.Payment.PayTr;

public class SyncMode_Response
{
    public string status { get; set; }
    public string msg { get; set; }
    public string reason { get; set; }
    public string token { get; set; }
}
