using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;

namespace Qwirkle.Web
{
    public partial class Desk : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // pokud není zadán identifikátor
            if (String.IsNullOrEmpty(Request.QueryString["pid"]))
                Response.Redirect("Default.aspx", true);
        }

        /// <summary>
        /// AJAXová metoda pro obsluhu aktualizace klientů
        /// </summary>
        /// <param name="odKlienta">aktuální data od klienta</param>
        [WebMethod]
        public static DataProKlienta Aktualizace(DataOdKlienta odKlienta)
        {
            // A static page method has no page instance, so the server is obtained again on every
            // call.
            QServer qserver = QServer.PripojitServer();

            return qserver.AktualizacniDotaz(odKlienta);
        }
    }
}
