/*
 * Lists the games held by the server object obtained in Page_Load and lets the user found a new
 * game or join one. Joining takes the game id from the row's command argument and the name from
 * that row's tbJmeno box, then redirects to Desk.aspx with the new player id. Server-call failures
 * are shown as browser alerts.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI.HtmlControls;

namespace Qwirkle.Web
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Set anew in each Page_Load; the click handlers run after it and rely on it.
        /// </summary>
        private QServer qserver;

        protected void Page_Load(object sender, EventArgs e)
        {
            qserver = QServer.PripojitServer();
            lblAplikace.Text = qserver.SpusteniAplikace.ToString();
            lblSoubor.Text = qserver.Vytvoren.ToString();

            qgr.DataSource = qserver.Hry;
            // On postbacks the rows come back from view state instead; novaHra_Click rebinds after
            // adding a game.
            if (!IsPostBack)
                qgr.DataBind();
        }

        protected string popisStavu(object stav)
        {
            // Soutezeni and Bezi both fall to the last branch and show as running.
            if((StavHry)stav == StavHry.Nezahajena)
                return "NEZAHÁJENÁ (můžete se přidat)";
            else if((StavHry)stav == StavHry.Ukoncena)
                return "UKONČENÁ";
            else
               return "PROBÍHÁ";
        }
        protected bool nezahajena(object stav)
        {
            return (StavHry)stav == StavHry.Nezahajena;
        }
        protected void novaHra_Click(object sender, EventArgs e)
        {
            try
            {
                qserver.ZalozitHru(tbJmenoHry.Text.Trim());
                tbJmenoHry.Text = "";
                qgr.DataBind();
            }
            catch (Exception ex)
            {
                alert(ex.Message);
            }
        }

        protected void qgr_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            try
            {
                if (e.CommandName == "VstupHrace")
                {
                    string gid = e.CommandArgument.ToString();

                    string jmenoHrace = ((TextBox)e.Item.FindControl("tbJmeno")).Text;
                    string pid = qserver.VytvorHrace(gid, jmenoHrace);

                    Response.Redirect(@"~/Desk.aspx?pid=" + pid, true);
                }
            }
            catch (Exception ex)
            {
                alert(ex.Message);
            }
        }

        private void Page_Error(object sender, EventArgs e)
        {
            Response.Write(HttpUtility.HtmlEncode(Server.GetLastError().GetBaseException().Message));
            Server.ClearError();
        }

        private void alert(string text)
        {
            // JavaScriptStringEncode escapes quotes and line breaks, so the message stays inside
            // the single-quoted literal.
            ClientScript.RegisterStartupScript(GetType(), "", @"alert('" + HttpUtility.JavaScriptStringEncode(text) + "');", true);
        }
    }
}
