// Stands in for the game's server (Define.ServerUrl): the level editor's stage list, load and save,
// analytics, push-token registration and the purchase receipt check. Requests are POSTs whose form
// field "params" holds DGCipher's encrypted JSON; answers are JSON with result_packet.status (0 = ok).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Serves the game's POST paths on a loopback HttpListener, one request at a time, on a background
/// thread. Start launches the thread; Stop closes the listener, so the blocking GetContext throws
/// and the loop returns. Each request's form field "params" is URL-decoded, Base64-decoded and
/// AES-CBC decrypted, with the first 16 bytes used as the IV, then parsed as JSON. An unknown path
/// answers 404; params that are missing or fail to decrypt or parse answer status 1. Known paths
/// answer status 0 and work on files in the data folder: one stage_N.json per stage, users.json
/// numbering devices in first-launch order, and append-only logs. Requests records each path with
/// its decrypted JSON under a lock.
/// </summary>
public class GameServerHost
{
    // The protocol's params encoding: AES-256-CBC, PKCS7, Base64(IV(16) + ciphertext), same key as DGCipher.
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("dg-params-key-0123456789abcdefgh");
    private static readonly string[] Paths = {
        "/admin/load_stage_list", "/admin/load_stage", "/admin/save_stage", "/analytics/log_launch",
        "/analytics/log_level", "/analytics/log_spent_credit", "/analytics/log_consume_item",
        "/user/register_remote_notification_token", "/iap/verify_receipt" };
    private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

    private readonly HttpListener listener = new HttpListener();
    private readonly string dataDir;
    private Thread thread;

    public List<string> Requests = new List<string>();

    public GameServerHost(int port, string dataDir)
    {
        this.dataDir = dataDir;
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
    }

    public void Start()
    {
        Directory.CreateDirectory(dataDir);
        listener.Start();
        thread = new Thread(Loop) { IsBackground = true };
        thread.Start();
    }

    public void Stop()
    {
        listener.Stop();
        listener.Close();
        thread.Join(2000);
    }

    private void Loop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Handle(ctx);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                ctx.Response.Abort();
            }
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath;
        string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
        string json = null;
        JObject p = null;
        try
        {
            string field = body.Split('&').Select(kv => kv.Split('=', 2)).Where(kv => kv.Length == 2 && kv[0] == "params").Select(kv => WebUtility.UrlDecode(kv[1])).FirstOrDefault();
            json = Decrypt(field);
            p = Parse(json);
        }
        catch (Exception)
        {
        }

        int code = 200;
        JObject answer;
        if (!Paths.Contains(path))
        {
            code = 404;
            answer = Fail(1, "unknown path " + path);
        }
        else if (p == null)
        {
            answer = Fail(1, "missing or undecryptable params");
        }
        else
        {
            try
            {
                answer = Answer(path, p, json);
            }
            catch (Exception e)
            {
                answer = Fail(1, "bad request: " + e.Message);
            }
        }

        lock (Requests)
        {
            Requests.Add(path + " " + json);
        }
        string summary = json == null ? "(no params)" : json.Length > 80 ? json.Substring(0, 80) + "..." : json;
        Console.WriteLine("{0} {1} -> status {2}", path, summary, answer["result_packet"]["status"]);

        byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
        ctx.Response.StatusCode = code;
        ctx.Response.ContentType = "application/json";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    private JObject Answer(string path, JObject p, string json)
    {
        JObject ok = new JObject { ["result_packet"] = new JObject { ["status"] = 0 } };
        switch (path)
        {
            case "/admin/load_stage_list":
                ok["stageList"] = new JArray(Directory.GetFiles(dataDir, "stage_*.json")
                    .Select(f => Parse(File.ReadAllText(f)))
                    .OrderBy(s => (int)s["stageId"])
                    .Select(s => new JObject { ["stageId"] = s["stageId"], ["creator"] = s["creator"], ["hard"] = s["hard"] }));
                break;
            case "/admin/load_stage":
                string file = StageFile((int)p["stageId"]);
                ok["stageData"] = new JObject { ["stage"] = File.Exists(file) ? Parse(File.ReadAllText(file))["stage"] : JValue.CreateNull() };
                break;
            case "/admin/save_stage":
                JObject stage = Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)p["stageData"])));
                JObject saved = new JObject { ["stageId"] = (int)p["stageId"], ["creator"] = (string)p["creator"] ?? "", ["hard"] = (int?)p["hard"] ?? 0, ["stage"] = stage };
                File.WriteAllText(StageFile((int)p["stageId"]), saved.ToString());
                break;
            case "/analytics/log_launch":
                string deviceId = (string)p["device_id"] ?? "";
                string usersFile = Path.Combine(dataDir, "users.json");
                JObject users = File.Exists(usersFile) ? Parse(File.ReadAllText(usersFile)) : new JObject();
                if (users[deviceId] == null)
                {
                    users[deviceId] = users.Count + 1;
                    File.WriteAllText(usersFile, users.ToString());
                }
                ok["userId"] = users[deviceId];
                break;
            case "/user/register_remote_notification_token":
                File.AppendAllText(Path.Combine(dataDir, "push_tokens.log"), json + "\n");
                break;
            case "/iap/verify_receipt":
                JObject receipt;
                try
                {
                    receipt = Parse((string)p["receipt"]);
                }
                catch (Exception)
                {
                    return Fail(2, "receipt does not parse");
                }
                if (receipt == null || receipt["product_id"] == null)
                {
                    return Fail(2, "receipt has no product_id");
                }
                ok["product_id"] = receipt["product_id"];
                break;
            default:
                File.AppendAllText(Path.Combine(dataDir, "analytics.log"), path + " " + json + "\n");
                break;
        }
        return ok;
    }

    private string StageFile(int stageId)
    {
        return Path.Combine(dataDir, string.Format("stage_{0}.json", stageId));
    }

    private static JObject Fail(int status, string message)
    {
        return new JObject { ["result_packet"] = new JObject { ["status"] = status, ["message"] = message } };
    }

    private static JObject Parse(string json)
    {
        return JsonConvert.DeserializeObject<JObject>(json, JsonSettings);
    }

    private static string Decrypt(string param)
    {
        byte[] packet = Convert.FromBase64String(param);
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(packet.AsSpan(16), packet.AsSpan(0, 16)));
        }
    }
}
