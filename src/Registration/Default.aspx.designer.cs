namespace TechSite.Registration
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.Label LabelFN;

        protected global::System.Web.UI.WebControls.TextBox FullName;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.TextBox StreetAddress;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.TextBox City;

        protected global::System.Web.UI.WebControls.Label Label3;

        protected global::System.Web.UI.WebControls.TextBox County;

        protected global::System.Web.UI.WebControls.Label Label4;

        protected global::System.Web.UI.WebControls.TextBox PostCode;

        protected global::System.Web.UI.WebControls.Label Label5;

        protected global::System.Web.UI.WebControls.TextBox CountryCode;

        protected global::System.Web.UI.WebControls.Label Label10;

        protected global::System.Web.UI.WebControls.TextBox EmailAddress;

        protected global::System.Web.UI.WebControls.Label Label6;

        protected global::System.Web.UI.WebControls.TextBox PhoneNo;

        protected global::System.Web.UI.WebControls.Label Label7;

        protected global::System.Web.UI.WebControls.TextBox CompanyName;

        protected global::System.Web.UI.WebControls.Label labelBrand;

        protected global::System.Web.UI.WebControls.DropDownList ddlBrand;

        protected global::System.Web.UI.WebControls.Label labelProduct;

        protected global::System.Web.UI.WebControls.DropDownList ddlProduct;

        protected global::System.Web.UI.WebControls.Label Label12;

        protected global::System.Web.UI.WebControls.TextBox SerialNo;

        protected global::System.Web.UI.WebControls.Label SerialFormatLabel;

        protected global::System.Web.UI.WebControls.Label Label9;

        protected global::System.Web.UI.WebControls.TextBox DateOfPurchase;

        protected global::System.Web.UI.WebControls.FileUpload fileUploadReceipt;

        protected global::System.Web.UI.WebControls.Button btnSubmit;

        protected global::System.Web.UI.WebControls.PlaceHolder ResultText;
    }
}
