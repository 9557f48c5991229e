namespace GardaNor.DAL.Dto.Requests;

public class OrderSubscriptionDto
{
    public int OrderId { get; set; }
    public int SubscriptionId { get; set; }
}
