namespace GardaNor.DAL.Dto.Payment.PayTr;

public class Request_PayTr
{
    public int merchant_id { get; set; }
    public string merchant_key { get; set; }
    public string merchant_salt { get; set; }
    public string cc_owner { get; set; }
    public string card_number { get; set; }
    public string expiry_month { get; set; }
    public string expiry_year { get; set; }
    public string cvv { get; set; }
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
    public int non_3d { get; set; }
    public int non3d_test_failed { get; set; }
    public int installment_count { get; set; }
    public string payment_type { get; set; }
    public string currency { get; set; }
    public string user_basket { get; set; }
    public string user_ip { get; set; }
    public string paytr_token { get; set; }
    public int sync_mode { get; set; }
    public int timeout_limit { get; set; }
    public string lang { get; set; }
    public int max_installment { get; set; }
}
