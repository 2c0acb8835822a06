/*
 * Test fixture that runs a private copy of the web application. It copies the project into a temp
 * folder, skipping obj and App_Data so no saved state comes along, and rewrites t_aktualizace to
 * 1. It then picks a free loopback port and starts start.sh under bash, polling Default.aspx until
 * the site answers. The helpers send raw HTTP with redirects turned off: Lobby replays a WebForms
 * postback, Vstup finds a game's row, and Aktualizace posts JSON to the page method. Klient keeps
 * Sid, AktCislo and the tiles between calls, as the browser page does.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace Qwirkle.Web.Tests
{
    // Kopie webu s prázdným uloženým stavem a t_aktualizace 1, spuštěná přes start.sh na volném portu.
    public sealed class Web : IDisposable
    {
        /// <summary>
        /// Five directories up from the test output folder, the repository root where
        /// src/Qwirkle.Web and start.sh are looked for.
        /// </summary>
        static readonly string koren = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        static readonly JavaScriptSerializer json = new JavaScriptSerializer();
        /// <summary>
        /// The folder name includes a new identifier, so every fixture instance gets its own copy.
        /// </summary>
        readonly string slozka = Path.Combine(Path.GetTempPath(), "qwirkle-" + Podpora.NovyIdentifikator());
        readonly int port;
        Process start;

        public Web()
        {
            kopirovat(Path.Combine(koren, "src/Qwirkle.Web"), slozka);
            string cfg = Path.Combine(slozka, "web.config");
            // Any numeric value of t_aktualizace becomes 1. If the key is absent, the file is
            // written back unchanged.
            File.WriteAllText(cfg, Regex.Replace(File.ReadAllText(cfg), "\"t_aktualizace\" value=\"\\d+\"", "\"t_aktualizace\" value=\"1\""));
            // Binding to port 0 lets the OS choose a free port. The listener is stopped right away
            // so the server can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Spustit();
        }

        public void Spustit()
        {
            start = Process.Start(new ProcessStartInfo("bash", $"\"{koren}/start.sh\" {port} \"{slozka}\"") { UseShellExecute = false });
            // A WebException within the first 240 attempts waits 500 ms and retries, which gives
            // about two minutes. At i = 240 the filter fails and the exception propagates, and any
            // other exception type propagates at once.
            for (int i = 0; ; i++)
                try { Get("Default.aspx", out _); return; }
                catch (WebException) when (i < 240) { Thread.Sleep(500); }
        }

        public void Zastavit()
        {
            // kill sends its default TERM signal to the bash process. Waiting for both kill and
            // the process ensures the port and files are released before a restart or delete.
            Process.Start("kill", start.Id.ToString()).WaitForExit();
            start.WaitForExit();
        }

        public void Dispose()
        {
            Zastavit();
            // Runs after Zastavit so the server no longer holds files in the folder.
            Directory.Delete(slozka, true);
        }

        /// <summary>
        /// Recursive copy into a new folder. File.Copy would throw if a target file already
        /// existed.
        /// </summary>
        static void kopirovat(string z, string kam)
        {
            Directory.CreateDirectory(kam);
            foreach (string f in Directory.GetFiles(z))
                File.Copy(f, Path.Combine(kam, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(z))
                if (Path.GetFileName(d) != "obj" && Path.GetFileName(d) != "App_Data")
                    kopirovat(d, Path.Combine(kam, Path.GetFileName(d)));
        }

        HttpWebRequest pozadavek(string cesta, string typ, string telo)
        {
            var r = (HttpWebRequest)WebRequest.Create($"http://127.0.0.1:{port}/{cesta}");
            // Redirects are not followed, so callers can read the Location header themselves.
            r.AllowAutoRedirect = false;
            // A null body means a GET. Otherwise the UTF-8 bytes are written before GetResponse
            // sends the request.
            if (telo != null)
            {
                r.Method = "POST";
                r.ContentType = typ;
                byte[] data = Encoding.UTF8.GetBytes(telo);
                using (Stream s = r.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            return r;
        }

        static string cist(WebResponse o, out string presmerovani)
        {
            using (o)
            using (var s = new StreamReader(o.GetResponseStream()))
            {
                presmerovani = o.Headers["Location"];
                return s.ReadToEnd();
            }
        }

        public string Get(string cesta, out string presmerovani)
        {
            return cist(pozadavek(cesta, null, null).GetResponse(), out presmerovani);
        }

        // Odeslání formuláře lobby jako z prohlížeče: skrytá pole stránky, událost a jedno textové pole.
        public string Lobby(string udalost, string pole, string hodnota, out string presmerovani, string stranka = null)
        {
            // The regex expects hidden inputs with attributes in the order type, name, id, value.
            // The page's own __EVENTTARGET is dropped and replaced by udalost. Example:
            // Lobby("btnNovaHra", "tbJmenoHry", "X") posts the hidden fields plus
            // __EVENTTARGET=btnNovaHra&tbJmenoHry=X. Passing stranka posts with the hidden fields
            // of an older page.
            var data = Regex.Matches(stranka ?? Get("Default.aspx", out _), "<input type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
                .Cast<Match>().Where(m => m.Groups[1].Value != "__EVENTTARGET")
                .Select(m => m.Groups[1].Value + "=" + HttpUtility.UrlEncode(m.Groups[2].Value))
                .Concat(new[] { "__EVENTTARGET=" + HttpUtility.UrlEncode(udalost), HttpUtility.UrlEncode(pole) + "=" + HttpUtility.UrlEncode(hodnota) });
            return cist(pozadavek("Default.aspx", "application/x-www-form-urlencoded", string.Join("&", data)).GetResponse(), out presmerovani);
        }

        // Vstup hráče do hry daného jména řádkem lobby (dříve načtené stránky); vrací stránku a adresu přesměrování.
        public string Vstup(string hra, string jmeno, out string presmerovani, string stranka = null)
        {
            stranka = stranka ?? Get("Default.aspx", out _);
            // From the cell holding the game name, takes the next name attribute (the text field)
            // and the next __doPostBack target, whose quotes appear encoded as &#39;. The game
            // name goes into the pattern unescaped, and with no match both groups are empty.
            Match m = Regex.Match(stranka, "<td>" + hra + "</td>.*?name=\"([^\"]+)\".*?__doPostBack\\(&#39;([^&]+)&#39;", RegexOptions.Singleline);
            return Lobby(m.Groups[2].Value, m.Groups[1].Value, jmeno, out presmerovani, stranka);
        }

        // Hra daného jména naposledy aktualizovaná v roce 2000, takže ji příští založení hry uklidí.
        public void Zestarnout(string hra)
        {
            Zastavit();
            string xml = Path.Combine(slozka, "App_Data/qserver.xml");
            // The saved XML is edited while the server is stopped, and the restart makes the
            // server load it. The pattern assumes Jmeno comes before PosledniAktualizace in the
            // same element.
            File.WriteAllText(xml, Regex.Replace(File.ReadAllText(xml), "(Jmeno=\"" + hra + "\"[^>]*PosledniAktualizace=\")[^\"]*", "${1}2000-01-01T00:00:00"));
            Spustit();
        }

        // Aktualizační dotaz jako PageMethods klienta; chyba serveru se vyhodí se svou zprávou.
        public DataProKlienta Aktualizace(DataOdKlienta odKlienta)
        {
            // The anonymous object serializes as {"odKlienta": ...}, and the result comes back
            // wrapped under the key "d".
            var r = pozadavek("Desk.aspx/Aktualizace", "application/json; charset=utf-8", json.Serialize(new { odKlienta }));
            try
            {
                return json.Deserialize<Dictionary<string, DataProKlienta>>(cist(r.GetResponse(), out _))["d"];
            }
            catch (WebException e) when (e.Response != null)
            {
                throw new Exception(json.Deserialize<Dictionary<string, object>>(cist(e.Response, out _))["Message"].ToString());
            }
        }
    }

    // Hráč u stolu: drží SID, aktualizační číslo a kameny podle čísla jako klient stránky.
    public class Klient
    {
        readonly Web web;
        /// <summary>
        /// Sid starts empty and is filled from the server's first answer.
        /// </summary>
        public string Pid, Sid = "";
        public int AktCislo;
        public readonly Dictionary<int, QKamen> Kameny = new Dictionary<int, QKamen>();

        // adresa: kam lobby přesměrovala hráče, Desk.aspx?pid=…
        public Klient(Web web, string adresa) { this.web = web; Pid = adresa.Substring(adresa.IndexOf("pid=") + 4); }

        /// <summary>
        /// Sends the stored Pid, Sid and AktCislo. An empty Sid in the reply keeps the old one.
        /// Kameny is updated by Cislo, so it holds the latest position the server reported for each
        /// tile.
        /// </summary>
        public DataProHrace Dotaz(DataOdHrace odHrace = null)
        {
            DataProKlienta d = web.Aktualizace(new DataOdKlienta { Pid = Pid, Sid = Sid, AktCislo = AktCislo, OdHrace = odHrace });
            if (d.Sid != "") Sid = d.Sid;
            AktCislo = d.AktCislo;
            foreach (QKamen k in d.ProHrace.Kameny) Kameny[k.Cislo] = k;
            return d.ProHrace;
        }
    }
}
