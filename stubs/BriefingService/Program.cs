// Stands in for the briefing service that XMLUtilities.GetCompanies calls: its WRAP v0.9 token
// issuer and its briefings request, served on localhost from a data file of dated briefings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace BriefingService
{
    /// <summary>
    /// Usage: BriefingService.exe PORT DATAFILE. Listens on http://localhost:PORT/; POST .../WRAPv0.9
    /// with the form fields wrap_name, wrap_password and wrap_scope gets a new token, and
    /// GET .../briefings/getcenterdetail/SITE/FROM/TO (dates MM-dd-yyyy) with the header
    /// Authorization: WRAP access_token="TOKEN" gets the briefings of the data file dated from the
    /// start of FROM up to the start of TO. Any other request is refused.
    /// </summary>
    class Program
    {
        static HashSet<string> tokens = new HashSet<string>();

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string dataPath = args[1];

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            // Tells whoever started it that requests can come now.
            Console.WriteLine("Listening on http://localhost:" + port + "/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Answer(context, dataPath);
            }
        }

        static void Answer(HttpListenerContext context, string dataPath)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string[] segments = request.Url.AbsolutePath.Split('/');
            string body = null;

            if (request.HttpMethod == "POST" && segments[segments.Length - 1] == "WRAPv0.9")
            {
                body = Token(request);
                response.ContentType = "application/x-www-form-urlencoded";
            }
            else if (request.HttpMethod == "GET" && request.Url.AbsolutePath.Contains("/briefings/getcenterdetail/") && HasToken(request))
            {
                body = Briefings(dataPath, segments[segments.Length - 2], segments[segments.Length - 1]);
                response.ContentType = "application/json; charset=utf-8";
            }

            if (body == null)
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "WRAP");
                response.Close();
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// Issues a new token for a form that names a client, its password and a scope; null
        /// for any other form.
        /// </summary>
        static string Token(HttpListenerRequest request)
        {
            string form;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }

            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in form.Split('&'))
            {
                string[] parts = pair.Split(new char[] { '=' }, 2);
                if (parts.Length == 2)
                {
                    fields[WebUtility.UrlDecode(parts[0])] = WebUtility.UrlDecode(parts[1]);
                }
            }

            string[] names = { "wrap_name", "wrap_password", "wrap_scope" };
            foreach (string name in names)
            {
                if (!fields.ContainsKey(name) || fields[name] == "")
                {
                    return null;
                }
            }

            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return "wrap_access_token=" + WebUtility.UrlEncode(token);
        }

        /// <summary>
        /// True when the Authorization header carries a token this service issued.
        /// </summary>
        static bool HasToken(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            string prefix = "WRAP access_token=\"";
            if (header == null || !header.StartsWith(prefix) || !header.EndsWith("\""))
            {
                return false;
            }
            return tokens.Contains(header.Substring(prefix.Length, header.Length - prefix.Length - 1));
        }

        /// <summary>
        /// The data file holds one briefing a line, "yyyy-MM-dd,Name". Returns as JSON those dated
        /// on or after from and before to.
        /// </summary>
        static string Briefings(string dataPath, string from, string to)
        {
            DateTime start = DateTime.ParseExact(from, "MM-dd-yyyy", CultureInfo.InvariantCulture);
            DateTime end = DateTime.ParseExact(to, "MM-dd-yyyy", CultureInfo.InvariantCulture);

            List<string> briefings = new List<string>();
            foreach (string line in File.ReadAllLines(dataPath))
            {
                string[] parts = line.Split(new char[] { ',' }, 2);
                DateTime date = DateTime.ParseExact(parts[0], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (date >= start && date < end)
                {
                    briefings.Add("{\"BriefingName\":" + JsonString(parts[1]) + "}");
                }
            }

            return "{\"Briefings\":[" + string.Join(",", briefings) + "]}";
        }

        static string JsonString(string text)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
