using GardaNor.DAL.Models;

namespace GardaNor.DAL.Dto.Responses;

public class TosDto
{
    public Order Order { get; set; }
    public List<Subscription> Subscriptions { get; set; } = new List<Subscription>();
}
