/*
 * Unit tests that drive a QHra game object directly, with no web layer in between. Players join
 * through VytvoritHrace and send moves as DataOdHrace through Aktualizace. The tests then check
 * the game state, the player order and the exceptions raised. xUnit builds a new class instance
 * for every Fact, so each test starts from a fresh game in the hra field.
 */
using System;
using System.Linq;
using Xunit;

namespace Qwirkle.Web.Tests
{
    // Pravidla serveru, na kterých stojí losování, tah a konec hry.
    public class QHraTests
    {
        readonly QHra hra = new QHra("Test");

        static DataOdHrace tah(int body, params QKamen[] kameny)
        {
            return new DataOdHrace { Body = body, Kameny = kameny.ToList() };
        }

        // Hráč vezme šest kamenů ze zásoby od nejnižšího X a nahlásí hodnotu.
        void losovat(QHrac hrac, int hodnota)
        {
            // Draws from the whole game's tile list, not the player's own, picking tiles at Y -1
            // in ascending X. Example: supply tiles at X 4, 1 and 9 come out in the order 1, 4, 9
            // and are placed in the hand row Y -2 at X 0, 1, 2.
            hra.Aktualizace(hrac, tah(hodnota, hra.Kameny.Where(k => k.Y == -1).OrderBy(k => k.X).Take(6)
                .Select((k, i) => new QKamen { Cislo = k.Cislo, X = i, Y = -2 }).ToArray()));
        }

        [Fact]
        public void PriShodeLosuZacinaDrivejsiHrac()
        {
            QHrac a = hra.VytvoritHrace("A"), b = hra.VytvoritHrace("B");
            hra.PosledniAktualizace = DateTime.MinValue;
            losovat(a, 3);
            losovat(b, 3);
            Assert.True(hra.PosledniAktualizace >= hra.Zalozena); // tah odkládá úklid hry
            Assert.Equal(StavHry.Bezi, hra.Stav);
            // Both players reported 3, so A staying first in Hraci shows that a tie goes to the
            // player who joined earlier.
            Assert.Same(a, hra.Hraci[0]);
            Assert.True(a.Aktivita);
        }

        [Fact]
        public void PrazdnaRukaUkonciHruAHraciJsouPodleBodu()
        {
            QHrac a = hra.VytvoritHrace("A"), b = hra.VytvoritHrace("B");
            losovat(a, 3);
            losovat(b, 2);
            // A passes. B then lays every tile in its hand on row 0, which empties the hand. After
            // the game ends, Hraci is reordered by points, so B with 7 moves to index 0 and Body
            // reads as the string "7".
            hra.Aktualizace(a, tah(0));
            hra.Aktualizace(b, tah(7, b.Kameny.Select((k, i) => new QKamen { Cislo = k.Cislo, X = i, Y = 0 }).ToArray()));
            Assert.Equal(StavHry.Ukoncena, hra.Stav);
            Assert.Same(b, hra.Hraci[0]);
            Assert.Equal(0, b.Index);
            Assert.Equal("7", b.Body);
        }

        [Fact]
        public void VylozenyNeboCiziKamenNelzePresunout()
        {
            QHrac a = hra.VytvoritHrace("A"), b = hra.VytvoritHrace("B");
            losovat(a, 3);
            losovat(b, 2);
            // The tile comes from A's hand. Once A has laid it at 0,0, B trying to pull it back
            // into a hand row must fail with the message about a laid tile.
            QKamen vylozeny = a.Kameny[0];
            hra.Aktualizace(a, tah(1, new QKamen { Cislo = vylozeny.Cislo, X = 0, Y = 0 }));
            Assert.Contains("vyloženého", Assert.Throws<AktualizacniException>(() =>
                hra.Aktualizace(b, tah(0, new QKamen { Cislo = vylozeny.Cislo, X = 0, Y = -2 }))).Message);
            // A tile number taken from A's list and sent by B is refused with the "not in the
            // game" message.
            Assert.Contains("není ve hře", Assert.Throws<AktualizacniException>(() =>
                hra.Aktualizace(b, tah(0, new QKamen { Cislo = a.Kameny[0].Cislo, X = 0, Y = 1 }))).Message);
        }

        [Fact]
        public void CtvrtyHracZahajiHruAPateHoNeprijme()
        {
            // A fourth join switches the game straight into the Soutezeni state with the first
            // player active, and a fifth join throws FatalniException.
            foreach (string jmeno in new[] { "A", "B", "C", "D" })
                hra.VytvoritHrace(jmeno);
            Assert.Equal(StavHry.Soutezeni, hra.Stav);
            Assert.True(hra.Hraci[0].Aktivita);
            Assert.Throws<FatalniException>(() => hra.VytvoritHrace("E"));
        }
    }
}
