using GardaNor.DAL.Models;

namespace GardaNor.DAL.Dto.Responses;

public class ActiveOrderWithSubscriptionsDto
{
    public Order ActiveOrder { get; set; }
    public List<Subscription> Subscriptions { get; set; } = new List<Subscription>();
}
