namespace Qwirkle.Web
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Label lblSoubor;

        protected global::System.Web.UI.WebControls.Label lblAplikace;

        protected global::System.Web.UI.WebControls.Repeater qgr;

        protected global::System.Web.UI.WebControls.TextBox tbJmenoHry;

        protected global::System.Web.UI.WebControls.LinkButton btnNovaHra;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    }
}
