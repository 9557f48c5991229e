using static GardaNor.DAL.SD;

namespace GardaNor.DAL.Dto.Requests;

public class ApiRequest
{
    public ApiType ApiType { get; set; } = ApiType.GET;
    public string Url { get; set; }
    public object Data { get; set; }
    public string AccessToken { get; set; }
}
