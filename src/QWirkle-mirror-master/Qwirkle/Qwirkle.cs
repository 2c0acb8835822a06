using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Web.Script.Serialization;

namespace Qwirkle
{
    // 
    // DataOdHrace
    // 
    // Data od hrace, odesílaná při ukončení tahu.
    // V tomto objektu je kompletní seznam přesouvaných kamenů.
    public class DataOdHrace
    {
        // DataOdHrace.Body
        // Body za tah, ve fázi soutěžení hodnota kamenů.
        public int Body { get; set; }

        // DataOdHrace.Kameny
        // Seznam přesouvaných kamenů
        public List<QKamen> Kameny { get; set; }
    }

    // 
    // DataOdKlienta
    // 
    // Data od klienta, odesílána v aktualizačním dotazu.
    public class DataOdKlienta
    {
        // DataOdKlienta.Pid
        // Hráčský identifikátor je v každém aktualizačním dotazu.
        public string Pid { get; set; }

        // DataOdKlienta.Sid
        // Identifikátor sezení klienta, kterým signalizuje že je připojen.
        public string Sid { get; set; }

        // DataOdKlienta.AktCislo
        // Aktualizační číslo hráče, které má hráč z předešlého aktualizačního dotazu.
        // Server podle čísla odešle všechny změny od daného čísla.
        public int AktCislo { get; set; }

        // DataOdKlienta.OdHrace
        // Informace o přesouvaných kamenech.
        // Pokud je null, jedná se o prázdný aktualizační dotaz.
        public DataOdHrace OdHrace { get; set; }
    }

    // 
    // DataProHrace
    // 
    // Změny hry pro hráče v odpovědi na aktualizační dotaz.
    public class DataProHrace
    {
        // DataProHrace.Kameny
        // Seznam změněných kamenů.
        // Kamen . Y == -2  // Kamen v ruce hrace
        // Kamen . Y == -3  // Kamen v ruce jineho hrace
        public List<QKamen> Kameny { get; set; }

        // DataProHrace.HraciInfo
        // Seznam s informacemi o hráčích.
        public List<QHrac> HraciInfo { get; set; }

        // DataProHrace.Aktivita
        // Příznak že je na řadě aktuální hráč.
        public bool Aktivita { get; set; }

        // DataProHrace.KonecHry
        // Hra je ukončena.
        public bool KonecHry { get; set; }
    }
	
    // 
    // DataProKlienta
    // 
    // Odpoveď pro klienta na požadavek.
    public class DataProKlienta
    {
        // DataProKlienta.Sid
        // Session identifikátor hráče. Vyplněn jen při přidělení nového SID, jinak prázdný.
        public string Sid { get; set; }

        // DataProKlienta.AktCislo
        // Aktualizační číslo pro pozdější porovnávání s DataOdKlienta.AktCislo.
        public int AktCislo { get; set; }

        // DataProKlienta.ProHrace
        // Přenos dat.
        public DataProHrace ProHrace { get; set; }
    }

    //
    // QHra
    // 
    // Hra pro 2-4 hráče. Obsahuje hráče, kameny ve hře a stav hry.
    //
    public class QHra
    {
        // QHra.POC_KAMENU
        // Počet kamenů ve hře.
        private const int POC_KAMENU = 108;

        // QHra.MAX_HRACU
        // Maximální počet hráčů ve hře.
        public const int MAX_HRACU = 4;

        // QHra.Y_ZASOBA
        // Kameny v zasobe hry.
        private const int Y_ZASOBA = -1;

        // QHra.Y_HRAC
        // Kameny v ruce u hráče
        private const int Y_HRAC = -2;

        // QHra.rwLock
        // Zámek pro přístup ke stavu hry.
        private System.Threading.ReaderWriterLockSlim rwLock =
            new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// Připojení hráči (1-4).
        /// </summary>
        [XmlElement( "p" )]
        public List<QHrac> Hraci { get; set; }

        /// <summary>
        /// Kameny ve hře.
        /// </summary>
        [XmlElement("k")]
        public List<QKamen> Kameny { get; set; }

        /// <summary>
        /// Identifikátor hry.
        /// </summary>
        [XmlAttribute]
        public string Gid { get; set; }

        /// <summary>
        /// Jméno hry.
        /// </summary>
        [XmlAttribute]
        public string Jmeno { get; set; }

        /// <summary>
        /// Kdy byla hra založena.
        /// </summary>
        [XmlAttribute]
        public DateTime Zalozena { get; set; }

        /// <summary>
        /// Stav hry
        /// </summary>
        [XmlAttribute]
        public StavHry Stav { get; set; }

        /// <summary>
        /// Aktualizační číslo hry
        /// </summary>
        [XmlAttribute]
        public int AktCislo { get; set; }

        /// <summary>
        /// Čas poslední aktualizace pro úklid.
        /// </summary>
        [XmlAttribute]
        public DateTime PosledniAktualizace { get; set; }

        /// <summary>
        /// Test jestli je možno se připojit do hry.
        /// </summary>
        [XmlIgnore]
        public bool VstupPovolen
        {
            get
            {
                // Players may join only before the start and while fewer than MAX_HRACU are in the
                // game.
                return Stav == StavHry.Nezahajena && Hraci.Count < MAX_HRACU;
            }
        }

        /// <summary>
        /// Konstruktor pro deserializaci.
        /// </summary>
        public QHra() { }

        /// <summary>
        /// Konstruktor nové hry.
        /// </summary>
        /// <param name="jmeno">Jméno hry.</param>
        public QHra( string jmeno )
        {
            // The game starts at 1, so stones created now have AktCislo 1. That is above a
            // client's 0, so they are sent on the first full request.
            AktCislo = 1;
            Hraci = new List<QHrac>( MAX_HRACU );
            Zalozena = DateTime.Now;
            PosledniAktualizace = Zalozena;
            Gid = Podpora.NovyIdentifikator();
            Jmeno = jmeno;
            Stav = StavHry.Nezahajena;

            // zaplnění kamenů náhodnou zásobou pro hru
            Kameny = new List<QKamen>();
            // Stone numbers 0-107 are shuffled and stored in supply order. Example: if pole[0] is
            // 57, stone 57 gets X = 0 and is the first one drawn by lowest X.
            int[] pole = new int[POC_KAMENU];
            int i = 0;
            for ( ; i < POC_KAMENU; i++ )
                pole[i] = i;
            Podpora.NahodneUsporadaniPole( pole );
            for ( i = 0 ; i < POC_KAMENU ; i++ )
                Kameny.Add( new QKamen()
                {
                    X = i, // Na X je uloženo pořadí v zásobníku.
                    Y = Y_ZASOBA,
                    Cislo = pole[i],
                    AktCislo = AktCislo
                } );
        }

        /// <summary>
        /// Připojení nového hráče do hry. Je-li hráč čtvrtý, hra se zahajuje.
        /// </summary>
        /// <param name="jmeno">Jméno hráče.</param>
        /// <returns>Instance hráče.</returns>
        public QHrac VytvoritHrace( string jmeno )
        {
            // Checks run under the upgradeable lock. Only the change itself takes the write lock.
            rwLock.EnterUpgradeableReadLock();
            try
            {
                if ( Stav != StavHry.Nezahajena )
                    throw new FatalniException( "Hra byla zahájena, nelze se přidat." );

                foreach ( QHrac h in Hraci )
                    if ( h.Jmeno == jmeno )
                        throw new FatalniException( "Požadované jméno hráče je již v této hře použito." );

                QHrac hrac;

                if ( Hraci.Count < MAX_HRACU )
                {
                    rwLock.EnterWriteLock();
                    try
                    {
                        hrac = new QHrac( this, jmeno );
                        Hraci.Add( hrac );
                        // Raising the game number makes every other client receive the new
                        // player's info.
                        AktCislo++;
                        PosledniAktualizace = DateTime.Now;
                        hrac.AktCislo = AktCislo;
                        // Pokud se připojí 4. hráč, zahaj hru.
                        // Je-li více hráčů, aktivuj prvního.
                        if ( Hraci.Count == MAX_HRACU)
                        {
                            Stav = StavHry.Soutezeni;
                            Hraci[0].Aktivita = true;
                            Hraci[0].AktCislo = AktCislo;
                        }
                        else if ( Hraci.Count > 1 )
                        {
                            Hraci[0].Aktivita = true;
                            Hraci[0].AktCislo = AktCislo;
                        }
                    }
                    finally { rwLock.ExitWriteLock(); }
                }
                else
                    throw new FatalniException( "Maximální počet hráčů ve zvolené je vyčerpán." );

                return hrac;
            }
            finally { rwLock.ExitUpgradeableReadLock(); }
        }

        /// <summary>
        /// Ukončení tahu, aktualizace stavu hry a předání tahu dalšímu hráči.
        /// </summary>
        /// <param name="hrac">Instance hráče.</param>
        /// <param name="odHrace">Data od hráče.</param>
        public void Aktualizace( QHrac hrac, DataOdHrace odHrace )
        {
            bool testKonceHry = false;

            rwLock.EnterUpgradeableReadLock();
            try
            {
                // A move from a player who is not on turn is ignored without an error.
                if ( !hrac.Aktivita ) return;

                if ( Stav == StavHry.Ukoncena )
                    throw new AktualizacniException( "Pokus o aktualizaci ukončené hry." );

                // The next player is taken before any sorting below, so it follows the old order.
                QHrac hracDalsi = nasledujiciHrac( hrac );

                rwLock.EnterWriteLock();
                try
                {
                    AktCislo++;
                    PosledniAktualizace = DateTime.Now;

                    // The first move in a game of two or three players starts the draw phase and
                    // closes entry.
                    if ( Stav == StavHry.Nezahajena )
                    {
                        Stav = StavHry.Soutezeni;
                    }

                    // If an exception is thrown partway through, stones already processed,
                    // AktCislo and the state stay as changed.
                    QKamen kamen;
                    foreach ( QKamen zmena in odHrace.Kameny )
                    {
                        // Kameny holds both supply and board stones. Hand stones live only in the
                        // player's own list.
                        kamen = Kameny.Find( x => x.Cislo == zmena.Cislo );
                        if ( kamen != null )
                        {// Úprava pozice kamenů, které nejsou vyloženy na stole.
                            // Only supply stones (Y < 0) may move. A stone already on the board
                            // cannot be taken back.
                            if ( kamen.Y < 0 ) // Datová konzistence.
                                if ( zmena.Y == Y_HRAC )
                                { // Přesun kamene ze zásoby do ruky hráče
                                    // The stored stone keeps Y = -1 while in a hand. Zmeny sends a
                                    // copy with Y -2 or -3 instead.
                                    hrac.Kameny.Add( kamen );
                                    Kameny.Remove( kamen );
                                    kamen.X = zmena.X;
                                    kamen.AktCislo = AktCislo;
                                }
                                else
                                {
                                    kamen.X = zmena.X;
                                    kamen.AktCislo = AktCislo;
                                }
                            else
                                throw new AktualizacniException( String.Format(
                                    "Pokus o změnu vyloženého kamene {0}[{1},{2}]",
                                    kamen.Cislo, kamen.X, kamen.Y )
                                );
                        }
                        else // Přesun kamene z ruky aktuálního hráče
                        {
                            // Only the current player's hand is searched, so another player's
                            // stone fails here.
                            kamen = hrac.Kameny.Find( x => x.Cislo == zmena.Cislo );
                            if ( kamen != null )
                                if ( zmena.Y == Y_ZASOBA ) // Vrácení kamene do zásoby
                                {
                                    Kameny.Add( kamen );
                                    hrac.Kameny.Remove( kamen );
                                    kamen.X = zmena.X;
                                    kamen.AktCislo = AktCislo;
                                }
                                else if ( zmena.Y == Y_HRAC ) // Přesun ve skupině Hráče
                                {
                                    kamen.X = zmena.X;
                                    kamen.AktCislo = AktCislo;
                                }
                                else // Přesun kamene z ruky aktuálního hráče na stůl
                                {
                                    // Any Y other than -1 or -2 places the stone on the board at
                                    // X,Y.
                                    Kameny.Add( kamen );
                                    hrac.Kameny.Remove( kamen );
                                    kamen.X = zmena.X;
                                    kamen.Y = zmena.Y;
                                    kamen.AktCislo = AktCislo;
                                }
                            else
                                throw new AktualizacniException( String.Format( 
                                    "Kámen {0}[{1},{2}] není ve hře ani u akt. hráče" ,
                                    zmena.Cislo, zmena.X, zmena.Y )
                                );
                        }
                    }
                    if ( Stav == StavHry.Bezi )
                    {
                        // Body -1 means no score for this move. Zero still counts and clears the
                        // draw value.
                        if ( odHrace.Body > -1 )
                        {
                            hrac.BodyPosledni = odHrace.Body;
                            hrac.BodyCelkem += odHrace.Body;
                            hrac.HodnotaKamenu = 0;
                        }

                        // An empty hand ends the game. Players are ranked by total score, and
                        // their indexes and numbers are reset so every client gets the final
                        // table.
                        if ( hrac.Kameny.Count == 0 )
                        {
                            Stav = StavHry.Ukoncena;
                            hrac.Aktivita = false;
                            testKonceHry = true;
                            Hraci.Sort( ( h1, h2 ) => h2.BodyCelkem.CompareTo( h1.BodyCelkem ) );
                            int index = 0;
                            foreach ( QHrac hrc in Hraci )
                            { hrc.AktCislo = AktCislo; hrc.Index = index; index++; }
                        }
                    }
                    else if ( Stav == StavHry.Soutezeni )
                    {
                        hrac.HodnotaKamenu = odHrace.Body;
                        // When the next player already holds a value, every player has drawn. A
                        // value of 0 counts as not drawn.
                        if ( hracDalsi.HodnotaKamenu > 0 )
                        {
                            // Example: values 3 and 3 at positions 0 and 1 give 30 and 29.
                            // Subtracting at most 3 never crosses a whole step of 10.
                            for ( int poz = 0 ; poz < Hraci.Count ; poz++ )
                                Hraci[poz].BodyPosledni = 10 * Hraci[poz].HodnotaKamenu - poz; // Při shodě má přednost dřívější hráč
                            Hraci.Sort( ( h1, h2 ) => h2.BodyPosledni.CompareTo( h1.BodyPosledni ) );
                            int index = 0;
                            foreach ( QHrac hrc in Hraci )
                            { hrc.BodyPosledni = 0; hrc.AktCislo = AktCislo; hrc.Index = index; index++; }
                            Stav = StavHry.Bezi;
                            hrac.Aktivita = false;
                            Hraci[0].Aktivita = true;
                            testKonceHry = true;
                        }
                    }
                    else throw new AktualizacniException( "Nečekaný stav hry " + Stav.ToString() );

                    // Ordinary turn hand-over. Both stage changes above pick the active player
                    // themselves.
                    if ( !testKonceHry )
                    {
                        hrac.Aktivita = false;
                        hrac.AktCislo = AktCislo;
                        if ( hracDalsi == null )
                            throw new AktualizacniException( "Další hráč neexistuje" );
                        hracDalsi.Aktivita = true;
                        hracDalsi.AktCislo = AktCislo;
                    }
                }
                finally { rwLock.ExitWriteLock(); }
            }
            finally { rwLock.ExitUpgradeableReadLock(); }
        }

        /// <summary>
        /// Vytvoř odpověď pro hráče.
        /// </summary>
        /// <param name="hrac">Instance hráče</param>
        /// <param name="akt">Vytvoř jen změny od čísla akt.</param>
        /// <returns>Změny hry pro hráče.</returns>
        public DataProHrace Zmeny( QHrac hrac, int akt )
        {
            DataProHrace dZmeny = new DataProHrace();
            dZmeny.HraciInfo = new List<QHrac>();
            dZmeny.Kameny = new List<QKamen>();
            // The caller's own activity is stamped before the offline check, so the caller is
            // never reported offline.
            hrac.PosledniAkt = DateTime.Now;

            rwLock.EnterReadLock();
            try
            {
                int i;
                bool offline;
                for ( i = 0 ; i < Hraci.Count ; i++ )
                {
                    // Offline means silent longer than TOffline seconds. Example: t_aktualizace =
                    // 5 gives 15 seconds.
                    offline = DateTime.Now > Hraci[i].PosledniAkt.AddSeconds( QServer.TOffline );
                    if ( offline != Hraci[i].Offline )
                    {
                        Hraci[i].Offline = offline;
                        // Raising the player's own number makes the offline change reach every
                        // client.
                        Hraci[i].AktCislo++;
                    }
                    if ( Hraci[i].AktCislo > akt )
                    {
                        dZmeny.HraciInfo.Add( Hraci[i] );
                    }
                }

                foreach ( QKamen k in this.Kameny )
                {
                    if ( k.AktCislo > akt )
                        dZmeny.Kameny.Add( k );
                }
                // Hand stones are sent as copies: Y -2 for the caller's own stones, Y -3 for
                // another player's.
                foreach ( QHrac h in Hraci )
                    foreach ( QKamen k in h.Kameny )
                    {
                        if ( k.AktCislo > akt )
                            dZmeny.Kameny.Add( k.KamenHrace( h == hrac ) );
                    }

                dZmeny.Aktivita = hrac.Aktivita;
                dZmeny.KonecHry = hrac.Hra.Stav == StavHry.Ukoncena;

                return dZmeny;
            }
            finally { rwLock.ExitReadLock(); }
        }

        /// <summary>
        /// Najde hráče následujícího za zadaným hráčem.
        /// </summary>
        /// <param name="hrac">Instance hráče.</param>
        /// <returns>Instance nalezeného hráče.</returns>
        private QHrac nasledujiciHrac( QHrac hrac )
        {
            // Wraps to the first player. Example: with three players, position 2 is followed by 0.
            // Returns null only for a sole player. A player not in the list gives -1, so the first
            // player is returned.
            int pozice = Hraci.FindIndex( x => x == hrac );
            int pozDalsi = pozice + 1;
            if ( Hraci.Count == pozDalsi ) pozDalsi = 0;
            if ( pozice == pozDalsi ) return null;
            return Hraci[pozDalsi];
        }

        /// <summary>
        /// Does not check the game state. It only moves the turn on and raises the numbers so both
        /// players' info is resent.
        /// </summary>
        public void AktivovatNasledujicihoHrace( QHrac hrac )
        {
            rwLock.EnterWriteLock();
            try
            {
                QHrac hracDalsi = nasledujiciHrac( hrac );
                if ( hracDalsi != null )
                {
                    hrac.Aktivita = false;
                    hracDalsi.Aktivita = true;
                    hrac.Hra.AktCislo++;
                    hrac.Hra.PosledniAktualizace = DateTime.Now;
                    hracDalsi.AktCislo = hrac.Hra.AktCislo;
                    hrac.AktCislo = hrac.Hra.AktCislo;
                }
            }
            finally { rwLock.ExitWriteLock(); }
        }
    }

    // 
    // QHrac
    // 
    // Hráč ve hře.
    //
    public class QHrac
    {
        /// <summary>
        /// Back-link that is not saved, rebuilt after load. ScriptIgnore keeps the JSON from
        /// looping back to the game.
        /// </summary>
        [XmlIgnore]
        [ScriptIgnore]
        public QHra Hra;

        /// <summary>
        /// Hidden from JSON, so HraciInfo does not expose other players' PIDs.
        /// </summary>
        [XmlAttribute]
        [ScriptIgnore]
        /// <summary>
        /// Hráčský identifikátor.
        /// </summary>
        public string Pid { get; set; }

        /// <summary>
        /// Hidden from JSON like Pid. A new player has no SID until the first request with an empty
        /// SID.
        /// </summary>
        [XmlAttribute]
        [ScriptIgnore]
        /// <summary>
        /// Session hráče je přidělována až poté, co se hráč poprvé připojí ke hře.
        /// </summary>
        public string Sid { get; set; }

        [XmlAttribute]
        /// <summary>
        /// Jméno hráče
        /// </summary>
        public string Jmeno { get; set; }

        [XmlAttribute]
        /// <summary>
        /// Příznak že je na řadě hráč.
        /// </summary>
        public bool Aktivita { get; set; }
        
        [XmlAttribute]
        [ScriptIgnore]
        /// <summary>
        /// Body celkem.
        /// </summary>
        public int BodyCelkem { get; set; }

        [XmlAttribute]
        [ScriptIgnore]
        /// <summary>
        /// Body za poslední tah.
        /// </summary>
        public int BodyPosledni { get; set; }

        [XmlAttribute]
        [ScriptIgnore]
        /// <summary>
        /// Hodnota kamene při ukončení ve fázi soutěžení
        /// </summary>
        public int HodnotaKamenu { get; set; }

        [XmlIgnore]
        /// <summary>
        /// Body pro klienta.
        /// </summary>
        public string Body
        {
            get
            {
                return bodyInfo();
            }
        }

        /// <summary>
        /// Not saved. PripojitServer and the end-of-game sort rebuild it from list order.
        /// </summary>
        [XmlIgnore]
        /// <summary>
        /// Pořadí hráče ve hře.
        /// </summary>
        public int Index { get; set; }

        [XmlAttribute]
        [ScriptIgnore]
        /// <summary>
        /// Aktualizační číslo hráče.
        /// </summary>
        public int AktCislo { get; set; }

        /// <summary>
        /// Offline and PosledniAkt are not saved. After a reload, PosledniAkt is DateTime.MinValue,
        /// so every player counts as offline until they send a request.
        /// </summary>
        [XmlIgnore]
        /// <summary>
        /// Info o offline hráči.
        /// </summary>
        public bool Offline { get; set; }

        [XmlIgnore]
        [ScriptIgnore]
        /// <summary>
        /// Čas poslední aktivity pro příznak offline.
        /// </summary>
        public DateTime PosledniAkt { get; set; }

        /// <summary>
        /// The hand is saved to file but never sent as JSON. Zmeny sends copies instead.
        /// </summary>
        [XmlElement( "k" )]
        [ScriptIgnore]
        public List<QKamen> Kameny { get; set; }

        public QHrac() { }

        public QHrac( QHra hra, string jmeno )
        {
            Hra = hra;
            // The name is stored trimmed, but the duplicate check in VytvoritHrace compares the
            // untrimmed value.
            Jmeno = jmeno.Trim();
            Pid = Podpora.NovyIdentifikator();
            Aktivita = false;
            AktCislo = 0;
            BodyCelkem = 0;
            BodyPosledni = 0;
            // Count before the player is added gives a zero-based position.
            Index = hra.Hraci.Count;
            Offline = false;
            PosledniAkt = DateTime.Now;
            Kameny = new List<QKamen>();
        }

        /// <summary>
        /// Informace pro zobrazení v tabulce stavů hráčů.
        /// </summary>
        /// <returns>Text s body hráče.</returns>
        private string bodyInfo()
        {
            // Examples: ended game "7"; draw value 3 shows "(3)"; running game with last 5, total
            // 12 and 4 stones shows "5/12 K4"; with six stones it shows "5/12".
            if ( Hra.Stav == StavHry.Ukoncena )
                return BodyCelkem.ToString();
            else if ( HodnotaKamenu > 0 )
                return String.Format( "({0})", HodnotaKamenu );
            else if ( Hra.Stav == StavHry.Bezi )
                return String.Format(
                    Kameny.Count < 6 ? "{0}/{1} K{2}" : "{0}/{1}",
                    Hra.Stav == StavHry.Soutezeni ? 0 : BodyPosledni,
                    BodyCelkem,
                    Kameny.Count
                );
            else
                return "-";
        }
    }
    
    // 
    // QKamen
    // 
    // Instance kamene ve hře.
    public class QKamen
    {
        [XmlAttribute( "c" )]
        /// <summary>
        /// Identifikátor kamene 0-107
        /// </summary>
        public int Cislo { get; set; }

        [XmlAttribute( "a" )]
        [ScriptIgnore]
        /// <summary>
        /// Aktualizační číslo.
        /// </summary>
        public int AktCislo { get; set; }

        [XmlAttribute( "x" )]
        /// <summary>
        /// Pozice kamene ve hře, viz Y.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Stones sent to clients by Zmeny carry -2 or -3. The stored hand stones keep their
        /// earlier Y.
        /// </summary>
        [XmlAttribute( "y" )]
        /// <summary>
        /// Pozice kamene ve hře.
        ///  Y == -1 && X == # Kamen v zasobe.     X je poradi kamene v zasobniku.
        ///  Y == -2 && X == # Kamen v ruce.       X je poradi kamene v ruce.
        ///  Y == -3 && X == # Kamen v ruce další. X je poradi kamene v ruce.
        ///  Y >= 0			Kamen ve hre		X,Y ~ souradnice pole.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Returns a new object without AktCislo, so the game's own stone is never changed.
        /// </summary>
        public QKamen KamenHrace( bool vlastni )
        {
            return new QKamen()
            {
                Cislo = this.Cislo,
                X = this.X,
                Y = vlastni ? -2 : -3
            };
        }

        public QKamen() { } // Pro deserializer
    }
}
