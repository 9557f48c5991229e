using GardaNor.DAL.Models;
using GardaNor.DAL.Dto.Requests;
using GardaNor.DAL.Dto.Responses;
using Microsoft.AspNetCore.Components;

namespace Gardanor.Mobile.Pages
{
    [Route("/deneme")]
    public class Deneme : ComponentBase
    {
    }
}
