namespace Qwirkle.Web
{
    public partial class Desk
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;
    }
}
