namespace TechSite.Admin
{
    public partial class UserAdministration
    {
        protected global::System.Web.UI.WebControls.Label LabelFN;
        protected global::System.Web.UI.WebControls.TextBox fSearchName;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.DropDownList ddlRoles;
        protected global::System.Web.UI.WebControls.SqlDataSource ProductListDataSource;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource UserDataSource;
    }
}
