namespace TechSite.Tech
{
    public partial class RegistrationDetails
    {
        protected global::System.Web.UI.WebControls.FormView FormView1;

        protected global::System.Web.UI.WebControls.TextBox txtNote;

        protected global::System.Web.UI.WebControls.Button btnSubmit;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.SqlDataSource RegNotesDataSource;
    }
}
