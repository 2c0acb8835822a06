using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using System.Threading;
using System.IO;
using System.Web.Configuration;
using System.Configuration;
using System.Web.Script.Serialization;

namespace Qwirkle
{
    // 
    // QServer
    // 
    // Server aplikace hry Qwirkle.
    // Instance serveru je uložena v HttpApplicationState a zálohována do souboru.
    //
    public class QServer {
        // QServer.APP_KEY
        // Klic pod kterym je QServer ulozen v pameti aplikace
		private const string APP_KEY = "qserver";

        // QServer.CFG_KEY
        // Klic v souboru web.config pro ziskani jmena souboru pro ukladani QServer.
		private const string CFG_KEY = "qserver";

        /// <summary>
        /// Key names for the game and player identifiers; they are not used anywhere in this class.
        /// </summary>
        public const string GID = "gid";
        public const string PID = "pid";

        // QServer.TOffline
        // Pocet sekund, po kterejch se hrac povazuje za offline od posledni akt.
		public static readonly int TOffline = 3 * int.Parse( WebConfigurationManager.AppSettings["t_aktualizace"] );

        // QServer.Uklid
        // Pocet minut, po kterejch neaktivity se hra a jeji hraci vymazou.
		public static readonly int Uklid = int.Parse( WebConfigurationManager.AppSettings["t_uklid"] );

        // QServer.zalohaServeru
        // Fyz. cesta k zálohovacímu souboru.
        private static string zalohaServeru;

        // QServer.rwLock
        // Zámek pro přístup k pamětí aplikace a práci se soubory.
        static ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim();

        // QServer.spusteniAplikace
        // Datum a čas vytvoření server. instance
        private DateTime spusteniAplikace;

        // QServer.Vytvoren
        // Datum a cas vytvoreni serveru. V aplikaci se vytvarí jen jeden server.
        private DateTime vytvoren;
        /// <summary>
        /// Vytvoren is written to the backup file, so after a reload it keeps the time the server
        /// was first created.
        /// </summary>
        [XmlAttribute]
        public DateTime Vytvoren
        {
            get { return vytvoren; }
            set { vytvoren = value; }
        }

        // QServer.SpusteniAplikace
        // Datum a čas vytvoření server. instance
        public DateTime SpusteniAplikace
        {
            // This property has no setter, so XmlSerializer leaves it out of the backup file and
            // never restores it from there.
            get { return spusteniAplikace; }
        }

        // QServer.Hry
        // Seznam běžících her
        private List<QHra> hry;
        [XmlElement("g")]
        public List<QHra> Hry
        {
            get { return hry; }
            set { hry = value; }
        }

        // QServer.QServer
        // Konstruktor server. instance
        // Je volán jen uvnitř metody PripojitServer.
		private QServer()
		{
            spusteniAplikace = DateTime.Now;

            Vytvoren = spusteniAplikace;
			Hry = new List<QHra>();
		}

        // QServer.ZalozitHru
        // Založení hry a její přidání do seznamu her.
        // jmeno Jméno hry.
		public void ZalozitHru( string jmeno )
		{
			// Game names must be unique. The comparison is exact and case-sensitive.
			foreach ( QHra h in Hry )
				if ( h.Jmeno == jmeno )
					throw new FatalniException( "Požadované jméno hry je již použito." );

			// The game is added before cleanup. Its PosledniAktualizace is the current time, so
			// uklidit keeps it.
			QHra hra = new QHra( jmeno );
			Hry.Add( hra );

			// Stale games are removed before saving, so they are also dropped from the backup
			// file.
			uklidit();
			zalohovat();
		}

        // QServer.PripojitHru
        // Vyhledání hry v Hry podle GID
        // gid GID připojované hry
        // Na výstup je připojena instance hry
		public QHra PripojitHru( string gid )
		{
			// Linear search that returns the first match. An unknown GID ends in FatalniException,
			// not null.
			foreach ( QHra h in Hry )
				if ( h.Gid == gid )
					return h;

			throw new FatalniException( "Hra neexistuje (neplatné GID)." );
		}

        // QServer.VytvorHrace
        // Založení nového hráče v zadané hře.
        // gid Id hry
        // jmeno Jméno hráče
        // Na výstup je předáno nově vytvořený PID
        public string VytvorHrace( string gid, string jmeno )
		{
			// Throws before any change if the GID is unknown or the player is rejected, so a
			// failed call saves nothing.
			QHra hra = PripojitHru( gid );
			QHrac hrac = hra.VytvoritHrace( jmeno );

			zalohovat();

			return hrac.Pid;
		}

        // QServer.pripojitHrace
        // Vyhledá daného hráče ve všech hrách.
        // pid PID hráče
        // Na výstup je připojena instance hráče
		private QHrac pripojitHrace( string pid )
		{
			// Searches every game, because the PID alone does not say which game it belongs to.
			// Returns null if no game has it, and the caller turns that into an error.
			foreach ( QHra g in Hry )
				foreach ( QHrac h in g.Hraci )
					if ( h.Pid == pid )
						return h;
			return null;
		}

        // QServer.AktualizacniDotaz
        // Metoda server. instance pro práci se hráčem a hrou.
        // odKlienta
        public DataProKlienta AktualizacniDotaz( DataOdKlienta odKlienta )
		{
			bool novySid = false;
			QHrac hrac	= pripojitHrace( odKlienta.Pid );

			if ( hrac == null )
				throw new FatalniException( "Neznámý hráč (chyba PID)" );

			// A matching SID is a normal request. When OdHrace is null, the request only polls for
			// changes.
			if ( hrac.Sid == odKlienta.Sid )
			{
				if ( odKlienta.OdHrace != null )
				{
					hrac.Hra.Aktualizace( hrac, odKlienta.OdHrace );
					zalohovat();
				}
			}
			else
			{
				// An empty SID from the client means a new connection for a known PID. The player
				// gets a new SID, and a client still holding the old one is then refused.
				if ( String.IsNullOrEmpty( odKlienta.Sid ) )
				{
					hrac.Sid = Podpora.NovyIdentifikator();
					novySid = true;
					// Zero asks for the full state. Every stone and player has an AktCislo of at
					// least 1, so all of them are resent.
					odKlienta.AktCislo = 0;
					// If the reconnecting player was on turn, the turn passes to the next player
					// and any move in progress is lost.
					if ( hrac.Aktivita )
						hrac.Hra.AktivovatNasledujicihoHrace( hrac );
					zalohovat();
				}
				else
					throw new FatalniException( "Neoprávněný požadavek (chyba SID)" );
			}

			// A client number above the game's number cannot come from this game, for example
			// after a reload from file. It is reset to 0 so the full state is sent.
			if ( odKlienta.AktCislo > hrac.Hra.AktCislo )
				odKlienta.AktCislo = 0;

			DataProHrace dph = hrac.Hra.Zmeny( hrac, odKlienta.AktCislo );

			DataProKlienta dpk = new DataProKlienta()
			{
				AktCislo = hrac.Hra.AktCislo,
				Sid = novySid ? hrac.Sid : String.Empty,
				ProHrace = dph
			};

			return dpk;
		}

        // QServer.PripojitServer
        // Připojení server. instance z aplikace nebo načtení ze souboru
        public static QServer PripojitServer()
		{
			QServer server;
			// HttpContext aplikace
            HttpContext httpContext = HttpContext.Current;

            // The backup path is read from web.config on every call. A missing key raises a plain
            // Exception, not FatalniException.
            Configuration cfg = WebConfigurationManager.OpenWebConfiguration( "~/" );
            if ( cfg.AppSettings.Settings.AllKeys.Contains( CFG_KEY ) )
                zalohaServeru = httpContext.Server.MapPath( cfg.AppSettings.Settings[CFG_KEY].Value );
            else
                throw new Exception( "Není definováno jméno souboru " + CFG_KEY );

			// Only one thread at a time can hold the upgradeable lock, so two first requests
			// cannot both load the file.
			rwLock.EnterUpgradeableReadLock();
			try
			{
				// "is" is false for null, so an empty application slot falls through to the file.
				if ( httpContext.Application[APP_KEY] is QServer )
				{
					server = (QServer)httpContext.Application[APP_KEY];
				}
				else if ( File.Exists( zalohaServeru ) )
				{
				XmlSerializer xs 	= new XmlSerializer( typeof( QServer ) );
				using ( StreamReader sr = new StreamReader( zalohaServeru ) )
				{
					server = (QServer)xs.Deserialize( sr );

                    // Hra and Index are not serialized. They are rebuilt here from list order,
                    // which after the end of a game is the ranking.
                    foreach ( QHra h in server.Hry )
                    {
                        int index = 0;
                        foreach ( QHrac hrac in h.Hraci )
                        {
                            hrac.Hra = h;
                            hrac.Index = index;
                            index++;
                        }
                    }
				}
					// The lock is upgraded to write only for the store into application state, so
					// readers are blocked briefly.
					rwLock.EnterWriteLock();
					try
					{
						httpContext.Application[APP_KEY] = server;
					}
					finally { rwLock.ExitWriteLock(); }
				}
				else
				{
					// The new instance is not stored here. zalohovat puts it into application
					// state at the first save.
					server = new QServer();
				}
						
				return server;
			}
			finally { rwLock.ExitUpgradeableReadLock(); }
		}

        // QServer.zalohovat
        // Uložení server. instance do paměti aplikace a do souboru.
        private void zalohovat()
		{
            // Needs a current HttpContext, so it can only run inside a request.
            HttpApplicationState hAppState = HttpContext.Current.Application;
			rwLock.EnterWriteLock();
			try
			{
                hAppState[APP_KEY] = this;

				// Rewrites the whole file on every save. The write lock keeps PripojitServer from
				// reading it meanwhile.
				XmlSerializer xs 	= new XmlSerializer( GetType() );
				using ( StreamWriter sw = new StreamWriter( zalohaServeru ) )
					xs.Serialize( sw, this );
			}
			finally { rwLock.ExitWriteLock(); }
		}

        // QServer.uklidit
        // Metoda pro úklid nepoužívaných her.
        private void uklidit()
		{
			// Removes in place and advances i only when a game is kept, so no entry is skipped
			// after RemoveAt. Example: with t_uklid = 60, a game last updated at 10:00 is removed
			// on the first call after 11:00.
			int i = 0;
			while ( i < Hry.Count )
			{
				if ( Hry[i].PosledniAktualizace.AddMinutes( Uklid ) < DateTime.Now )
					Hry.RemoveAt( i );
				else
					i++;
			}
        }
    }

    // 
    // Vyjimky
    // 
    // Aplikacni vyjimky.
    

    // AktualizacniException
    // Vyjimka pri chybe aktualizace stavu hry.
    [Serializable]
    public class AktualizacniException : Exception
	{
		public AktualizacniException( string message ) : base( message ) { }
	}

    // FatalniException
    // Vyjimka pri neplatnem pozadavku klienta.
    [Serializable]
    public class FatalniException : Exception
    {
        public FatalniException(string message) : base( message ) { }
    }


    //
    // Podpora
    //
    // Podpurne metody.
    //
    public static class Podpora 
    {
        public static string NovyIdentifikator()
        {
            // A GUID without dashes is 32 hex characters. The same scheme gives GID, PID and SID.
            return Guid.NewGuid().ToString().Replace( "-", "" );
        }

        /// <summary>
        /// Náhodně přeuspořádá prvky pole celých čísel.
        /// </summary>
        public static void NahodneUsporadaniPole( int[] a )
        {
            int n, m;
            Random random = new Random();

            // Walks from the last index down. Each position swaps with an index chosen below it,
            // because random.Next(0, i) never returns i.
            for( int i = a.Length - 1; i > 1 ; i-- )
            {
                n = random.Next( 0, i );
                m = a[n];
                a[n] = a[i];
                a[i] = m;
            }
        }
    }
}
