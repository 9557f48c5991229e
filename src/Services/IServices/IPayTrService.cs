/*
 * Not an IBaseService: a BIN lookup plus two payment methods, direct and IFrame, each with a
 * concrete response type.
 */
using GardaNor.DAL.Dto.Payment.PayTr;

namespace Gardanor.Mobile.Services.IServices;
public interface IPayTrService
{
    Task<BinResponse> GetBIN(string binNumber);
    Task<SyncMode_Response> MakePaymentWithDirectApi(Request_PayTr request);
    Task<SyncMode_Response> MakePaymentWithIFrame(IFRequest_PayTr request);
}
