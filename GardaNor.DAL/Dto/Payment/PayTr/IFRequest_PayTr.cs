namespace GardaNor.DAL.Dto.Payment.PayTr;

public class IFRequest_PayTr
{
    public int merchant_id { get; set; }
    public string merchant_key { get; set; }
    public string merchant_salt { get; set; }
    public string email { get; set; }
    public double payment_amount { get; set; }
    public string merchant_oid { get; set; }
    public string user_name { get; set; }
    public string user_address { get; set; }
    public string user_phone { get; set; }
    public string merchant_ok_url { get; set; }
    public string merchant_fail_url { get; set; }
    public string card_type { get; set; }
    public int debug_on { get; set; }
    public int test_mode { get; set; }
    public int installment_count { get; set; }
    public string currency { get; set; }
    public string user_basket { get; set; }
    public string user_ip { get; set; }
    public string paytr_token { get; set; }
    public int timeout_limit { get; set; }
    public string lang { get; set; }
    public int max_installment { get; set; }
}
