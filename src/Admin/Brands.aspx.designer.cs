namespace TechSite.Admin
{
    public partial class Brands
    {
        protected global::System.Web.UI.WebControls.Literal ErrorMessage;
        protected global::System.Web.UI.WebControls.Literal SuccessMessage;
        protected global::System.Web.UI.WebControls.TextBox BrandName;
        protected global::System.Web.UI.WebControls.TextBox SortOrder;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource BrandDataSource;
    }
}
