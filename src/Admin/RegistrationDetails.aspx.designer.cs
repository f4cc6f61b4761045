namespace TechSite.Admin
{
    public partial class RegistrationDetails
    {
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
        protected global::System.Web.UI.WebControls.TextBox txtNote;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource RegNotesDataSource;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSourceRegFiles;
        protected global::System.Web.UI.WebControls.GridView GridViewFiles;
        protected global::System.Web.UI.WebControls.FileUpload fileUpload;
        protected global::System.Web.UI.WebControls.Button btnSubmitFile;
        protected global::System.Web.UI.WebControls.PlaceHolder ResultText;
        protected global::System.Web.UI.WebControls.Image Image1;
    }
}
