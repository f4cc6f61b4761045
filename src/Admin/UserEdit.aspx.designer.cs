namespace TechSite.Admin
{
    public partial class UserEdit
    {
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
        protected global::System.Web.UI.WebControls.TextBox NewPass;
        protected global::System.Web.UI.WebControls.TextBox ConfirmPass;
        protected global::System.Web.UI.WebControls.Button ChangePw;
        protected global::System.Web.UI.WebControls.Label DisplayMessage;
    }
}
