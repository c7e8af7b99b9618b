// Replacement of the online photo-gallery service, on 127.0.0.1 (port as argument, 8085 by default).
// It serves the service description, the gallery list read from galleries.json with routes built
// for the page language asked for, a PNG snapshot drawn at the size asked for, and small preview
// and edit pages. The access token is not checked.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PhotogalleryServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            Start(port);
            Console.WriteLine("Photo-gallery service replacement on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port)
        {
            string root = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Answer(context, root));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        // The galleries of the data file, with their routes and pageLang for the language given.
        public static JArray Galleries(string root, string lang)
        {
            JArray galleries = JArray.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "galleries.json")));
            foreach (JObject gallery in galleries)
            {
                gallery["route"] = Route(root, lang, gallery["id"].ToString());
                foreach (JObject album in gallery["albums"])
                {
                    album["route"] = Route(root, lang, gallery["id"] + "/" + album["id"]);
                }
            }
            return galleries;
        }

        private static JObject Route(string root, string lang, string path)
        {
            return new JObject
            {
                ["edit"] = root + "edit/" + lang + "/" + path,
                ["preview"] = root + "preview/" + lang + "/" + path,
                ["image"] = root + "image/" + lang + "/" + path,
                ["pageLang"] = lang
            };
        }

        private static void Answer(HttpListenerContext context, string root)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                // services/{name}, photogalleries, or {edit|preview|image}[/{lang}/{gallery}[/{album}]]
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string lang = context.Request.QueryString["lang"] ?? "en";
                byte[] body;
                if (path[0] == "services")
                {
                    response.ContentType = "application/json";
                    body = Encoding.UTF8.GetBytes(new JObject { ["route"] = new JObject { ["list"] = root + "photogalleries", ["edit"] = root + "edit" } }.ToString());
                }
                else if (path[0] == "photogalleries")
                {
                    response.ContentType = "application/json";
                    body = Encoding.UTF8.GetBytes(Galleries(root, lang).ToString(Formatting.None));
                }
                else if (path[0] == "image")
                {
                    response.ContentType = "image/png";
                    body = Snapshot(NameOf(path, root), Pixels(context.Request.QueryString["width"]), Pixels(context.Request.QueryString["height"]));
                }
                else if (path[0] == "preview" || path[0] == "edit")
                {
                    response.ContentType = "text/html; charset=utf-8";
                    body = Encoding.UTF8.GetBytes("<html><body><h1>" + path[0] + ": " + WebUtility.HtmlEncode(NameOf(path, root)) + "</h1></body></html>");
                }
                else
                {
                    response.StatusCode = 404;
                    body = new byte[0];
                }
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception)
            {
                response.StatusCode = 404;
            }
            response.Close();
        }

        // The name of the gallery or album that a route names; every gallery when it names none.
        private static string NameOf(string[] path, string root)
        {
            JArray galleries = Galleries(root, "en");
            if (path.Length < 3)
            {
                return string.Join(", ", galleries.Select(g => (string)g["name"]));
            }
            JToken gallery = galleries.First(g => g["id"].ToString() == path[2]);
            return path.Length < 4 ? (string)gallery["name"] : (string)gallery["albums"].First(a => a["id"].ToString() == path[3])["name"];
        }

        private static int Pixels(string value)
        {
            return int.Parse(value.Replace("px", ""));
        }

        private static byte[] Snapshot(string name, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 14))
            using (MemoryStream png = new MemoryStream())
            {
                graphics.Clear(Color.SteelBlue);
                graphics.DrawString(name, font, Brushes.White, new RectangleF(0, 0, width, height), new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                bitmap.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }
    }
}
