namespace TechSite.Admin
{
    public partial class Registrations
    {
        protected global::System.Web.UI.WebControls.Label labelBrand;
        protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
        protected global::System.Web.UI.WebControls.Label labelProduct;
        protected global::System.Web.UI.WebControls.DropDownList ddlProduct;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox txtSerialNo;
        protected global::System.Web.UI.WebControls.Label NameSearchLabel;
        protected global::System.Web.UI.WebControls.TextBox txtSearchName;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource RegistrationDataSource;
    }
}
