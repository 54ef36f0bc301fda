// Local stand-in for the bank's payment gateways (merchant pre-login, ePay aggregator, double
// verification), the SMS gateway and the visitor portal, for local runs and tests only. State is kept in memory:
// every payment is answered failed unless POST /control/pay?ref=<registration no> marked it paid.
// Answers to the site go back through the browser as auto-submitting HTML forms.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;

var builder = WebApplication.CreateBuilder(args);
var cfg = builder.Configuration;
if (string.IsNullOrEmpty(cfg["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:" + (cfg["Port"] ?? "8090"));
var app = builder.Build();

string Set(string key, string def) => string.IsNullOrEmpty(cfg[key]) ? def : cfg[key];
string keyFile = Set("KeyFile", Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "src", "key", "RB-VISIT.key"));
byte[] BankKey() => Convert.FromBase64String(File.ReadAllText(keyFile).Trim());
byte[] EpayKey(string name, string def) => SHA256.HashData(Encoding.UTF8.GetBytes(Set(name, def)))[..16];

var paid = new ConcurrentDictionary<string, string>(); // registration no -> bank reference
var sms = new List<Sms>();
int seq = 0;

// Control endpoints for tests.
app.MapPost("/control/pay", (string @ref) => paid[@ref.Trim()] = "BR" + Interlocked.Increment(ref seq).ToString("D8"));
app.MapPost("/control/reset", () => { paid.Clear(); lock (sms) sms.Clear(); return "OK"; });
app.MapGet("/control/sms", () => { lock (sms) return Results.Json(sms.ToArray()); });

// SMS gateway: GET ?username=&pin=&message=&mnumber=<n[,n...]>&signature= (as sms_test.aspx.cs builds it).
app.MapGet("/failsafe/HttpLink", (HttpRequest r) =>
{
    foreach (var n in r.Query["mnumber"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        lock (sms) sms.Add(new Sms(n, r.Query["message"].ToString(), DateTime.Now));
    return "Message Accepted";
});

// Merchant pre-login (payment.aspx, payment_admin.aspx): encdata = tools.Encrypt("RB_REF_NO=..|Amount=..|checkSum=md5").
// Answer read by lansaviagpay.aspx: BankRefNo|RB_REF_NO|Amount|Status (S or F)|Status_desc.
app.MapPost("/merchant/merchantprelogin.htm", async (HttpRequest r) =>
{
    var q = BankRequest((await r.ReadFormAsync())["encdata"], BankKey());
    if (q == null) return Results.BadRequest("bad encdata or checksum");
    string reg = q.GetValueOrDefault("RB_REF_NO", ""), amount = q.GetValueOrDefault("Amount", "0");
    string ans = paid.TryGetValue(reg, out var bref)
        ? $"BankRefNo={bref}|RB_REF_NO={reg}|Amount={amount}|Status=S|Status_desc=Success"
        : $"BankRefNo=null|RB_REF_NO={reg}|Amount={amount}|Status=F|Status_desc=Failure";
    return AutoPost(Set("PreloginReturnUrl", "http://127.0.0.1:8080/lansaviagpay.aspx"), Aes(BankKey(), ans + "|checkSum=" + Md5(ans), true));
});

// Double verification (payment_re_verification*.aspx): "rb_ref_no=..|amount=..|returnurl=..|checkSum=md5".
// Answer to returnurl: sbi_ref_no|rb_ref_no|amount|Status (S or F)|Status_desc.
app.MapPost("/thirdparties/doubleverification.htm", async (HttpRequest r) =>
{
    var q = BankRequest((await r.ReadFormAsync())["encdata"], BankKey());
    if (q == null || !q.ContainsKey("returnurl")) return Results.BadRequest("bad encdata or checksum");
    string reg = q.GetValueOrDefault("rb_ref_no", ""), amount = q.GetValueOrDefault("amount", "0");
    string ans = paid.TryGetValue(reg, out var bref)
        ? $"sbi_ref_no={bref}|rb_ref_no={reg}|amount={amount}|Status=S|Status_desc=Success"
        : $"sbi_ref_no=NA|rb_ref_no={reg}|amount={amount}|Status=F|Status_desc=Failure";
    return AutoPost(q["returnurl"], Aes(BankKey(), ans + "|checkSum=" + Md5(ans), true));
});

// ePay aggregator (payementepay.aspx, tst.aspx): EncryptTrans = AES128Bit("merchant|DOM|IN|INR|amount|other|
// successUrl|failUrl|SBIEPAY|regno|NA|NB|ONLINE|ONLINE"). Answer read by lansaviagepay.aspx:
// regno|bankref|SUCCESS or FAIL|amount|currency|paymode|other|remark, posted as encdata.
app.MapPost("/secure/AggregatorHostedListener", async (HttpRequest r) =>
{
    string enc = (await r.ReadFormAsync())["EncryptTrans"];
    string[] t = null;
    foreach (var k in new[] { EpayKey("EpayRequestKey", "YOUR_PRIVATE_KEY"), EpayKey("EpayTestRequestKey", "YOUR_SALT") })
        try { t = Aes(k, enc, false).Split('|'); if (t.Length >= 14) break; t = null; } catch { t = null; }
    if (t == null) return Results.BadRequest("bad EncryptTrans");
    string reg = t[9];
    bool ok = paid.TryGetValue(reg, out var bref);
    string ans = string.Join("|", reg, ok ? bref : "NA", ok ? "SUCCESS" : "FAIL", t[4], t[3], t[11], t[5], ok ? "Transaction Successful" : "Transaction Failed");
    return AutoPost(ok ? t[6] : t[7], Aes(EpayKey("EpayResponseKey", "YOUR_EPAYMENT_AES_KEY"), ans, true));
});

// Visitor portal (NORSATIX-iftifacalendar.aspx posts data=<visitor fields or Invalid_reg_no>): shows what it was posted.
app.MapPost("/visitorportal/search.aspx", async (HttpRequest r) => Results.Content("<html><body><h1>Visitor portal</h1>" +
    string.Concat((await r.ReadFormAsync()).Select(f => "<p id=\"" + WebUtility.HtmlEncode(f.Key) + "\">" + WebUtility.HtmlEncode(f.Value.ToString()) + "</p>")) +
    "</body></html>", "text/html"));

app.Run();

// Decrypts a bank request and checks its checkSum (MD5 of the text before "|checkSum=", lowercase hex).
static Dictionary<string, string> BankRequest(string encdata, byte[] key)
{
    string plain;
    try { plain = Aes(key, encdata, false); } catch { return null; }
    int i = plain.LastIndexOf("|checkSum=");
    if (i < 0 || !string.Equals(Md5(plain[..i]), plain[(i + 10)..], StringComparison.OrdinalIgnoreCase)) return null;
    var d = new Dictionary<string, string>();
    foreach (var p in plain[..i].Split('|').Select(p => p.Split('=', 2)).Where(p => p.Length == 2)) d[p[0]] = p[1];
    return d;
}

// AES ECB PKCS7 over UTF-8 text, Base64 ciphertext (tools.Encrypt and AES128Bit both use it).
static string Aes(byte[] key, string text, bool encrypt)
{
    using var a = System.Security.Cryptography.Aes.Create();
    a.Key = key;
    return encrypt ? Convert.ToBase64String(a.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7))
                   : Encoding.UTF8.GetString(a.DecryptEcb(Convert.FromBase64String(text), PaddingMode.PKCS7));
}

static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));

static IResult AutoPost(string url, string encdata) => Results.Content(
    "<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"" + WebUtility.HtmlEncode(url) + "\">" +
    "<input type=\"hidden\" name=\"encdata\" value=\"" + WebUtility.HtmlEncode(encdata) + "\" />" +
    "<noscript><input type=\"submit\" id=\"btn_continue\" name=\"btn_continue\" value=\"Continue\" /></noscript></form></body></html>", "text/html");

record Sms(string number, string text, DateTime time);
