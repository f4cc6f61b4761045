namespace TechSite.Admin
{
    public partial class Products
    {
        protected global::System.Web.UI.WebControls.FormView FormViewBrand;
        protected global::System.Web.UI.WebControls.Literal ErrorMessage;
        protected global::System.Web.UI.WebControls.TextBox ProductName;
        protected global::System.Web.UI.WebControls.TextBox SortOrder;
        protected global::System.Web.UI.WebControls.TextBox MaskRegEx;
        protected global::System.Web.UI.WebControls.TextBox TrueRegEx;
        protected global::System.Web.UI.WebControls.TextBox ExprDays;
        protected global::System.Web.UI.WebControls.Literal SuccessMessage;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource ProductsDataSource;
    }
}
