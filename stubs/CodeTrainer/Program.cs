// Stand-in for the project's web server, www.codetrainer.example, which can't be had here. It
// answers only what AuthPractice and BidSys ask: random codes with their pictures, the forgotten
// password link and the login. It never binds a bid code, so a login never passes that check.
// Usage: CodeTrainer PORT [email=password ...]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CodeTrainer
{
    class Program
    {
        const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        static readonly Random random = new Random();
        static readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
        static readonly Dictionary<string, string> accounts = new Dictionary<string, string>();

        static void Main(string[] args)
        {
            for (int i = 1; i < args.Length; i++)
            {
                int eq = args[i].IndexOf('=');
                accounts[args[i].Substring(0, eq)] = args[i].Substring(eq + 1);
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("CodeTrainer stand-in listening on port " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    // Also a POST with no Content-Length, which the listener has already refused.
                    Console.WriteLine(e.Message);
                    context.Response.Abort();
                }
            }
        }

        static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            string host = request.Headers["Host"];
            string email = request.QueryString["email"];
            Console.WriteLine(request.HttpMethod + " " + request.Url);

            if (request.HttpMethod == "GET" && path == "/service/getAuthCode" && request.QueryString["type"] == "random")
            {
                char[] code = new char[4];
                for (int i = 0; i < code.Length; i++)
                {
                    code[i] = Chars[random.Next(Chars.Length)];
                }
                string id = Guid.NewGuid().ToString("N");
                images[id] = Draw(new string(code));
                Json(response, "1", new JObject
                {
                    { "url", "http://" + host + "/authimg/" + id + ".png" },
                    { "result", new string(code) },
                    { "notice", "请输入图片中的4位字母或数字（区分大小写）" }
                });
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/authimg/") && path.EndsWith(".png")
                && images.TryGetValue(path.Substring(9, path.Length - 13), out byte[] png))
            {
                response.ContentType = "image/png";
                response.OutputStream.Write(png, 0, png.Length);
            }
            else if (request.HttpMethod == "POST" && path == "/service/userctrl/forgetpass")
            {
                if (email != null && accounts.ContainsKey(email))
                {
                    Json(response, "1", new JObject { { "url", "http://" + host + "/resetpass?email=" + Uri.EscapeDataString(email) } });
                }
                else
                {
                    Json(response, "2", null);
                }
            }
            else if (request.HttpMethod == "POST" && path == "/service/userctrl/login")
            {
                if (email == null || !accounts.ContainsKey(email))
                {
                    Json(response, "3", null);
                }
                else
                {
                    Json(response, accounts[email] == request.QueryString["password"] ? "2" : "0", null);
                }
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        static void Json(HttpListenerResponse response, string status, JObject result)
        {
            JObject o = new JObject { { "status", status } };
            if (result != null)
            {
                o["result"] = result;
            }
            byte[] body = Encoding.UTF8.GetBytes(o.ToString());
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// The code in dark letters on a light background, crossed by a few lines.
        /// </summary>
        static byte[] Draw(string code)
        {
            using (Bitmap bitmap = new Bitmap(120, 40))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold))
            using (MemoryStream stream = new MemoryStream())
            {
                g.Clear(Color.WhiteSmoke);
                for (int i = 0; i < 4; i++)
                {
                    g.DrawLine(Pens.Silver, random.Next(120), random.Next(40), random.Next(120), random.Next(40));
                }
                g.DrawString(code, font, Brushes.DarkBlue, 8, 2);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
