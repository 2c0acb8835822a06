/*
 * Integration tests that use the site through its pages and page method, as a browser would.
 * IClassFixture gives every test one shared Web instance, so all tests hit the same server and
 * saved state. That is why each test uses its own game name. The helpers build on each other: hra
 * creates a game with players A and B at the table, losovat does one draw, and zahajena runs both
 * draws so play can begin.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace Qwirkle.Web.Tests
{
    // Úlohy webu přes stránky a page method, jak je volá prohlížeč.
    public class WebTests : IClassFixture<Web>
    {
        readonly Web web;

        public WebTests(Web web) { this.web = web; }

        // Nová hra se dvěma hráči A a B, kteří otevřeli stůl.
        Klient[] hra(string jmeno)
        {
            web.Lobby("btnNovaHra", "tbJmenoHry", jmeno, out _);
            // Each player enters through the lobby, and the first Dotaz gives them a Sid and the
            // initial tiles.
            return new[] { "A", "B" }.Select(h =>
            {
                web.Vstup(jmeno, h, out string adresa);
                var k = new Klient(web, adresa);
                k.Dotaz();
                return k;
            }).ToArray();
        }

        // Losování o zahájení: hráč se aktualizuje a vezme šest kamenů ze zásoby od nejnižšího X.
        static DataProHrace losovat(Klient h, int hodnota)
        {
            // The first query refreshes Kameny so the supply tiles are known before six of them
            // are picked.
            h.Dotaz();
            return h.Dotaz(new DataOdHrace
            {
                Body = hodnota,
                Kameny = h.Kameny.Values.Where(k => k.Y == -1).OrderBy(k => k.X).Take(6)
                    .Select((k, i) => new QKamen { Cislo = k.Cislo, X = i, Y = -2 }).ToList()
            });
        }

        // Zahájená hra; na tahu je vrácený první hráč (B s vyšší hodnotou losu).
        Klient[] zahajena(string jmeno)
        {
            Klient[] h = hra(jmeno);
            losovat(h[0], 2);
            losovat(h[1], 3);
            // B reported 3 against A's 2, so B starts. The array is reordered so index 0 is the
            // player on turn.
            return new[] { h[1], h[0] };
        }

        [Fact]
        public void NovaHraJeNezahajenaAJejiJmenoNelzePouzitZnovu()
        {
            string html = web.Lobby("btnNovaHra", "tbJmenoHry", "Lobby", out _);
            Assert.Matches("<td>Lobby</td>\\s*<td>NEZAHÁJENÁ", html);
            // Both labels must show a date in day.month.four-digit-year form.
            Assert.Matches("id=\"lblAplikace\">\\d+\\.\\d+\\.\\d{4}", html);
            Assert.Matches("id=\"lblSoubor\">\\d+\\.\\d+\\.\\d{4}", html);
            // Reusing the name gives an alert rather than a second row.
            html = web.Lobby("btnNovaHra", "tbJmenoHry", "Lobby", out _);
            Assert.Contains("alert('Požadované jméno hry je již použito.');", html);
            // The name with angle brackets comes back HTML-encoded inside the error text.
            Assert.Contains("(tbJmenoHry=&quot;Hra &lt;Petr&gt;&quot;)", web.Lobby("btnNovaHra", "tbJmenoHry", "Hra <Petr>", out _));
        }

        [Fact]
        public void HracVstoupiKeStoluSeSvymJmenem()
        {
            web.Lobby("btnNovaHra", "tbJmenoHry", "Predchozi", out _);
            web.Lobby("btnNovaHra", "tbJmenoHry", "Vstup", out _);
            string lobby = web.Get("Default.aspx", out _);
            web.Vstup("Vstup", "Petr", out string adresa);
            Assert.Contains("Desk.aspx?pid=", adresa);
            var petr = new Klient(web, adresa);
            Assert.Equal("Petr", petr.Dotaz().HraciInfo.Single().Jmeno);
            string html = web.Vstup("Vstup", "Petr", out adresa);
            // A duplicate player name produces no redirect, only the alert.
            Assert.Null(adresa);
            Assert.Contains("alert('Požadované jméno hráče je již v této hře použito.');", html);

            // řádek hry ve starší stránce lobby, i když se mezitím předchozí hra uklidila
            web.Zestarnout("Predchozi");
            web.Lobby("btnNovaHra", "tbJmenoHry", "Dalsi", out _);
            web.Vstup("Vstup", "Eva", out adresa, lobby);
            Assert.Equal(new[] { "Petr", "Eva" }, new Klient(web, adresa).Dotaz().HraciInfo.Select(i => i.Jmeno));
        }

        [Fact]
        public void HraPrezijeRestartWebu()
        {
            web.Lobby("btnNovaHra", "tbJmenoHry", "Restart", out _);
            web.Zastavit();
            web.Spustit();
            Assert.Contains("<td>Restart</td>", web.Get("Default.aspx", out _));
        }

        [Fact]
        public void StulDostaneSidACelouHruCiziSidJeOdmitnut()
        {
            // Desk.aspx without a pid redirects to the lobby.
            web.Get("Desk.aspx", out string adresa);
            Assert.EndsWith("Default.aspx", adresa);

            web.Lobby("btnNovaHra", "tbJmenoHry", "Stul", out _);
            web.Vstup("Stul", "A", out adresa);
            Assert.Contains("var tAktualizace = 1;", web.Get(adresa.TrimStart('/'), out _));
            var a = new Klient(web, adresa);
            DataProHrace d = a.Dotaz();
            Assert.NotEqual("", a.Sid);
            // A fresh game reports 108 tiles at Y -1.
            Assert.Equal(108, d.Kameny.Count(k => k.Y == -1));
            // A wrong Sid and then an unknown Pid each raise their own server message.
            a.Sid = "cizi";
            Assert.Equal("Neoprávněný požadavek (chyba SID)", Record.Exception(() => a.Dotaz()).Message);
            a.Pid = "neznamy";
            Assert.Equal("Neznámý hráč (chyba PID)", Record.Exception(() => a.Dotaz()).Message);
        }

        [Fact]
        public void LosovaniZahajiHruHracemSVyssiHodnotou()
        {
            Klient[] h = hra("Los");
            losovat(h[0], 2);
            DataProHrace d = losovat(h[1], 3);
            Assert.True(d.Aktivita);
            Assert.Equal("B", d.HraciInfo.Single(i => i.Index == 0).Jmeno);
            Assert.False(h[0].Dotaz().Aktivita);
        }

        [Fact]
        public void VylozenyKamenADobraniVidiDalsiHrac()
        {
            Klient[] h = zahajena("Tah");
            // vylozeny is a tile in the hand row Y -2, and dobrany is the supply tile with the
            // lowest X. The move lays vylozeny at 108,108 and puts dobrany into its freed hand
            // slot.
            QKamen vylozeny = h[0].Kameny.Values.First(k => k.Y == -2), dobrany = h[0].Kameny.Values.Where(k => k.Y == -1).OrderBy(k => k.X).First();
            h[0].Dotaz(new DataOdHrace { Body = 1, Kameny = new[] {
                new QKamen { Cislo = vylozeny.Cislo, X = 108, Y = 108 },
                new QKamen { Cislo = dobrany.Cislo, X = vylozeny.X, Y = -2 } }.ToList() });

            DataProHrace d = h[1].Dotaz();
            Assert.True(d.Aktivita);
            Assert.Contains(d.Kameny, k => k.Cislo == vylozeny.Cislo && k.X == 108 && k.Y == 108);
            // The other player sees the drawn tile at Y -3.
            Assert.Contains(d.Kameny, k => k.Cislo == dobrany.Cislo && k.Y == -3);
        }

        [Fact]
        public void ZnovunacteniStoluNaTahuPredaTah()
        {
            Klient[] h = zahajena("Reload");
            string sid = h[0].Sid;
            // An empty Sid acts like reloading the page. The server issues a new Sid, and the turn
            // passes to the other player.
            h[0].Sid = "";
            h[0].Dotaz();
            Assert.NotEqual(sid, h[0].Sid);
            Assert.True(h[1].Dotaz().Aktivita);
        }

        [Fact]
        public void HracBezDotazuJeOffline()
        {
            Klient[] h = hra("Offline");
            // B sends no queries during the wait. With t_aktualizace at 1, A's next answer marks B
            // as offline.
            Thread.Sleep(3500);
            Assert.True(h[0].Dotaz().HraciInfo.Single(i => i.Jmeno == "B").Offline);
        }
    }
}
