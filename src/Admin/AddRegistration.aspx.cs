/*
 * Records a product registration: the user picks a brand, then one of its products, fills in
 * customer details and a serial number, and submits. Page_Load runs on every request. On the first
 * load it binds the brands. On every request it fills regExpression and injects a script that
 * changes the serial placeholder and format text for the selected product. checkErrors reads that
 * array later in the same postback, so it relies on Page_Load having run first.
 * ddlBrand_SelectedIndexChanged refills the product list through the page-level dbEntity context,
 * which Page_Unload disposes. btnSubmit_Click validates the form, saves the registration in its
 * own context, emails, logs and redirects to the details page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using TechSite.Models;
using System.Net.Mail;

namespace TechSite.Admin
{
    public partial class AddRegistration : System.Web.UI.Page
    {
        /// <summary>
        /// Indexed by product Id, not by list position; Page_Load makes it longer for an enabled
        /// product with an Id of 500 or more. Only filled for enabled products on each request.
        /// </summary>
        string[] regExpression = new string[500]; //Check Valid Regular Expression for a specific product
        /// <summary>
        /// Counts the branches written into the script. It starts at 1 and each enabled product
        /// adds one, so the first product sees 2 and opens the script's if, and every later product
        /// gets else if.
        /// </summary>
        int numberOfOptions; //Build regExpression format
        /// <summary>
        /// One context per page instance, shared by the brand query, the brand handler's product
        /// query and the submit handler's product lookup. Page_Unload disposes it.
        /// </summary>
        registrationEntities dbEntity = new registrationEntities();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Brands bind only on the first request. On postbacks the dropdown keeps its items
            // from view state, so the chosen brand survives.
            if (!IsPostBack)
            {
                var brands = dbEntity.Brands
                    .Where(b => b.Enabled == true)
                    .OrderBy(b => b.SortOrder)
                    .Select(b => new { b.Id, b.BrandName, b.SortOrder });


                ddlBrand.DataSource = brands.ToList();
                ddlBrand.DataValueField = "Id";
                ddlBrand.DataTextField = "BrandName";
                ddlBrand.DataBind();
                // A blank entry at index 0 means no brand is chosen at first. If the blank is
                // selected, the brand handler's Int16 conversion of " " fails and the product list
                // is emptied.
                ddlBrand.Items.Insert(0, " ");
            }
            
            // Captured before the script is rebuilt. It is used at the end to write the format
            // label for a product chosen on an earlier request.
            int currentSelectedProduct = ddlProduct.SelectedIndex;
            //Script for PlaceHolder text in Serial Number TextBox
            String sText = " <script src=\"https://ajax.googleapis.com/ajax/libs/jquery/1.11.3/jquery.min.js\"></script>" + Environment.NewLine;
            sText += "    <script type=\"text/javascript\">" + Environment.NewLine;
            sText += "        function SetPlaceHolderText() {" + Environment.NewLine;
            // The generated function reads the selected product's value, which is its Id as bound
            // by the brand handler. It compares that value as a string with each product Id
            // written into the if/else-if chain below.
            sText += "            var SelectedValue = $('#MainContent_ddlProduct option:selected').val();" + Environment.NewLine;

            //Get SerialNo PlaceHolder Text
            numberOfOptions = 1;
            // Puts a single space in slot 1 before the loop. An enabled product with Id 1 replaces
            // it when the loop writes that slot.
            regExpression[numberOfOptions] = " ";

            try
            {
                using (registrationEntities entities = new registrationEntities())
                {
                    // Walks every enabled product of every brand, not only the selected brand's,
                    // so the script and the pattern array cover whatever product list the brand
                    // handler binds later.
                    foreach (Models.Products item in entities.Products.Where(p => p.Enabled == true).OrderBy(item => item.SortOrder))
                    {
                        numberOfOptions++;
                        // Example: with the default 500 slots, a product with Id 742 grows the
                        // array to 743 entries so index 742 exists. Ids below 500 need no resize.
                        if (item.Id >= regExpression.Length)
                        {
                            Array.Resize(ref regExpression, item.Id + 1);
                        }
                        regExpression[item.Id] = item.TrueRegEx; //Save regular expression to check against later
                        // maskJs goes into a quoted JavaScript string for the placeholder, so it
                        // needs only JavaScript escaping. maskHtmlJs is assigned to innerHTML, so
                        // it is HTML-encoded first and then escaped for the string literal, in
                        // that order.
                        string maskJs = HttpUtility.JavaScriptStringEncode(item.MaskRegEx);
                        string maskHtmlJs = HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(item.MaskRegEx));
                        // Only the first product (count 2) opens with a plain if, because the
                        // chain would not parse as JavaScript if it began with else if.
                        if (numberOfOptions == 2)
                        {
                            sText += "            if (SelectedValue == \"" + item.Id + "\") {" + Environment.NewLine;
                            sText += "                $('#MainContent_SerialNo').prop('placeholder', '" + maskJs + "');" + Environment.NewLine;
                            // An empty mask clears the label in the browser instead of showing a
                            // bare "Format: " prefix.
                            if (item.MaskRegEx != "")
                            {
                                sText += "                document.getElementById('MainContent_SerialFormatLabel').innerHTML = 'Format: " + maskHtmlJs + "';" + Environment.NewLine;
                            }
                            else
                            {
                                sText += "                document.getElementById('MainContent_SerialFormatLabel').innerHTML = '';" + Environment.NewLine;
                            }

                            sText += "            }" + Environment.NewLine;
                        }
                        else //Build If ElseIf Statement for Js
                        {
                            // Each later product adds an else if branch with the same body. A
                            // selected value that matches no branch, such as the blank first
                            // entry, leaves the placeholder and label unchanged.
                            sText += "            else if (SelectedValue == \"" + item.Id + "\") {" + Environment.NewLine;
                            sText += "                $('#MainContent_SerialNo').prop('placeholder', '" + maskJs + "');" + Environment.NewLine;
                            if (item.MaskRegEx != "")
                            {
                                sText += "                document.getElementById('MainContent_SerialFormatLabel').innerHTML = 'Format: " + maskHtmlJs + "';" + Environment.NewLine;
                            }
                            else
                            {
                                sText += "                document.getElementById('MainContent_SerialFormatLabel').innerHTML = '';" + Environment.NewLine;
                            }
                            sText += "            }" + Environment.NewLine;
                        }
                    }
                    sText += "        }" + Environment.NewLine;
                    sText += "    </script>" + Environment.NewLine;

                    // The script goes into the master page's ScriptContent placeholder. If
                    // FindControl returns null, the cast yields null and the Controls access
                    // throws, which the catch below logs.
                    ContentPlaceHolder cp = (ContentPlaceHolder)Master.FindControl("ScriptContent");
                    var literal = new LiteralControl();
                    literal.Text = sText;
                    cp.Controls.Add(literal);

                    // Index 0 is the blank entry, so the label is written only when a real product
                    // was chosen before this postback.
                    if (currentSelectedProduct > 0)
                    {
                        ddlProduct.SelectedIndex = currentSelectedProduct;
                        // Looks up by the selected product's Id; this shows TrueRegEx, not MaskRegEx.
                        SerialFormatLabel.Text = "Format: " + HttpUtility.HtmlEncode(regExpression[Convert.ToInt32(ddlProduct.SelectedValue)]);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while building the script or label is logged through a fresh context
                // and otherwise swallowed, so the page still renders. regExpression may then be
                // only partly filled when checkErrors reads it.
                using (registrationEntities entities = new registrationEntities())
                {
                    Logging log = new Logging();
                    log.Caller = "Registration.Default.aspx Page_Load: Script Injection";
                    log.Date = DateTime.Now;
                    log.Message = ex.Message;
                    entities.Logging.Add(log);
                    entities.SaveChanges();
                }
            }

            
        }

        /// <summary>
        /// Runs at the end of the page lifecycle, after every handler that uses dbEntity.
        /// </summary>
        protected void Page_Unload(object sender, EventArgs e)
        {
            dbEntity.Dispose();
        }

        protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlBrand.SelectedValue != null)
            {
                try
                {
                    // Example: the blank first entry has the value " ", so Convert.ToInt16 throws
                    // FormatException and the catch disables and empties the product list. An Id
                    // above 32767 throws OverflowException with the same result.
                    int brandID = Convert.ToInt16(ddlBrand.SelectedValue);
                    // Only enabled products of this brand are selected. The query is deferred and
                    // runs at ToList below, inside the try.
                    var dbProductList = dbEntity.Products.Where(s => s.BrandId.Equals(brandID) && s.Enabled == true).Select(s => new { s.Id, s.ProductName, s.SortOrder });
                    {
                        

                        ddlProduct.DataSource = dbProductList.ToList();
                        ddlProduct.Enabled = true;
                        ddlProduct.DataValueField = "Id";
                        ddlProduct.DataTextField = "ProductName";
                        ddlProduct.DataBind();
                        ddlProduct.Items.Insert(0, " ");
                        // The blank entry at index 0 is selected, so checkErrors' SelectedIndex ==
                        // 0 test refuses a submit until a real product is picked.
                        ddlProduct.SelectedIndex = 0;

                        
                    }
                }
                catch (Exception)
                {
                    ddlProduct.Enabled = false;
                    ddlProduct.Items.Clear();
                }
            }
        }

        protected void ddlProduct_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Validates the form, saves one Registration row, then emails and logs. Each failure path
        /// writes a message to ResultText and adds a Logging row.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            //Check Errors
            if (checkErrors())
            {
                // checkErrors has already added the message shown to the user.
                return;
            }

            //Time Conversion
            string timeZoneKey = "Eastern Standard Time";

            try
            {
                // This context is separate from dbEntity and is used for the registration and
                // every log row written inside this try.
                using (registrationEntities entities = new registrationEntities())
                {
                    Models.Registration productReg = new Models.Registration();
                    productReg.Name = regName.Text;
                    productReg.EmailAddress = regEmail.Text;
                    productReg.PhoneNo = regPhone.Text;
                    productReg.PostCode = regPostCode.Text;
                    productReg.Address = regAddress.Text;
                    productReg.State = regState.Text;
                    productReg.Country = regCountry.Text;
                    productReg.City = regCity.Text;
                    // The product list's value is the product Id. checkErrors has already refused
                    // index 0, so this is a numeric Id.
                    productReg.ProductId = Convert.ToInt32(ddlProduct.SelectedValue);
                    productReg.SerialNo = regSerial.Text;

                    DateTime checkingDateTime;
                    // checkErrors has already replaced an unparseable date with the same fixed
                    // value, so the text parses by this point. This repeats the guard before
                    // DateTime.Parse.
                    if (!DateTime.TryParse(DateOfPurchase.Text, out checkingDateTime))
                    {
                        DateOfPurchase.Text = "01/01/1900";
                    }

                    // The typed date is read as a time in the Eastern Standard Time zone and
                    // stored as UTC. A date-only entry is midnight Eastern, so the stored value is
                    // 4 or 5 hours after midnight UTC on the same day, depending on daylight
                    // saving.
                    productReg.DatePurchased = TimeZoneInfo.ConvertTimeToUtc(DateTime.Parse(DateOfPurchase.Text), TimeZoneInfo.FindSystemTimeZoneById(timeZoneKey));
                    // DateSubmitted uses server local time, unlike DatePurchased, which is UTC.
                    productReg.DateSubmitted = DateTime.Now;
                    productReg.CreatedBy = regEmail.Text;
                    // Looked up through the page-level dbEntity rather than entities. The
                    // product's ExpirationDays and name are needed for the expiry date and the
                    // emails.
                    var prod = dbEntity.Products.FirstOrDefault(a => a.Id == productReg.ProductId);

                    //Check if Product was found in the database.
                    if (prod == null)
                    {
                        ResultText.Controls.Add(new Literal { Text = "There was an error submitting your registration. Please contact customer support. <br \\> Error message: Product not found." });
                       
                        //Log
                        Logging err = new Logging();
                        err.Caller = "Registration/prod==null";
                        err.Date = DateTime.Now;
                        err.Message = "Error submitting, product not found " + productReg.ProductId.ToString();
                        entities.Logging.Add(err);
                        entities.SaveChanges();    
                        // Returns before Registration.Add, so for a missing product nothing but
                        // the log row is saved.
                        return;
                    }

                    // Example: ExpirationDays 365 sets the expiry 365 days after the UTC purchase
                    // value. Zero or a negative count leaves ExpirationDate as the new
                    // Registration holds it.
                    if (prod.ExpirationDays > 0)
                    {
                        productReg.ExpirationDate = productReg.DatePurchased.AddDays(prod.ExpirationDays);
                    }
                    

                    entities.Registration.Add(productReg);
                    // The registration is saved before any email is tried, so a mail failure does
                    // not lose it. With a database-generated key, SaveChanges also fills
                    // productReg.Id, which the log and the redirect use.
                    entities.SaveChanges();

                    //Email to Submitter and Admin
                    try
                    {
                        // The parameterless SmtpClient takes its host and credentials from the
                        // application's mail configuration. Both sends share one try, so if the
                        // staff mail fails, the customer mail is not attempted.
                        using (SmtpClient clnt = new SmtpClient())
                        using (MailMessage mail = new MailMessage("noreply@vendor.example", "staff1@vendor.example, staff2@vendor.example", "Product Registration", ""))
                        {
                            // Typed fields are HTML-encoded because IsBodyHtml is set. The dates
                            // are formatted by DateTime.ToString and added as they are.
                            mail.Body = "Name: " + HttpUtility.HtmlEncode(productReg.Name) + "<br />Address: " + HttpUtility.HtmlEncode(productReg.Address) + "<br />Phone No.: " + HttpUtility.HtmlEncode(productReg.PhoneNo) + 
                                "<br />Post Code: " + HttpUtility.HtmlEncode(productReg.PostCode) + "<br />Email Address: " + HttpUtility.HtmlEncode(productReg.EmailAddress) + "<br />Product: " + HttpUtility.HtmlEncode(prod.ProductName) + 
                                "<br />Serial: " + HttpUtility.HtmlEncode(productReg.SerialNo) + "<br />Purchase Date: " + productReg.DatePurchased + "<br />Expiration: " + productReg.ExpirationDate;
                            mail.IsBodyHtml = true;
                            clnt.Send(mail);
                        }                        

                        // Goes to the address the user typed. A malformed address makes the
                        // MailMessage constructor throw, which lands in the same catch.
                        using (SmtpClient clnt = new SmtpClient())
                        using (MailMessage mail = new MailMessage("noreply@vendor.example", productReg.EmailAddress, "Brightfield Gear Product Registration", ""))
                        {
                            mail.Body = "Thank you for registering your " + HttpUtility.HtmlEncode(prod.ProductName) + " marker.  If you have any questions please call us at 800-555-0100.<br /><br />Thank you<br />Brightfield Gear";
                            mail.IsBodyHtml = true;
                            clnt.Send(mail);
                        }
                    }
                    catch (Exception ex)
                    {
                        //Log
                        Logging err = new Logging();
                        // Email problems are logged and swallowed, so the flow still reaches the
                        // success log and the redirect.
                        err.Caller = "Registration/Email";
                        err.Date = DateTime.Now;
                        // Records InnerException, or the exception itself when it has none.
                        err.Message = "Email Failed " + productReg.EmailAddress + " "+ (ex.InnerException ?? ex);
                        entities.Logging.Add(err);
                        entities.SaveChanges();
                    }

                    entities.SaveChanges();
                    //AFTER SAVING THE DATA SUCCESSFULLY GETTING UNIQUE RECORD ID WHERE YOU CAN CHECK FOR THIS
                    Logging log = new Logging();
                    log.Caller = "Registration/Submitting";
                    log.Date = DateTime.Now;
                    log.Message = "Submission Successful ID: " + productReg.Id + "Name: " + productReg.Name;
                    entities.Logging.Add(log);
                    entities.SaveChanges();

                    //Redirect to Registration Details; without ending the thread, so the catch below
                    //does not take the redirect for a failure.
                    Response.Redirect("RegistrationDetails.aspx?id=" + productReg.Id.ToString(), false);
                    // Makes ASP.NET bypass the remaining pipeline events and go straight to
                    // EndRequest, so the redirect response goes out without further module
                    // processing.
                    Context.ApplicationInstance.CompleteRequest();

                }

            }
            catch (Exception ex)
            {
                //Show Error Message Event, Log
                ResultText.Controls.Add(new Literal { Text = "There was an error submitting your registration. Please contact customer support. <br \\> Error message: " + ex.Message });

                //Log
                using (registrationEntities entities = new registrationEntities())
                {
                    // Logged through a new context, because the using block inside the try has
                    // already disposed its context when this catch runs.
                    Logging log = new Logging();
                    log.Caller = "Registration/Submitting";
                    log.Date = DateTime.Now;
                    log.Message = "Submission Failed " + ex.Message;
                    entities.Logging.Add(log);
                    entities.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns true after adding one message for the first failed check, and false when all
        /// checks pass. Only the first failure is reported, so the order of the checks decides
        /// which message the user sees.
        /// </summary>
        private bool checkErrors()
        {
            // Each text field needs at least two characters: an empty or one-character entry
            // fails, and "Al" passes.
            if (regName.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify First Name" });
                return true;
            }
            if (regAddress.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify Street Address" });
                return true;
            }
            if (regCity.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify City" });
                return true;
            }
            if (regState.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify State" });
                return true;
            }
            if (regCountry.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify Country Code" });
                return true;
            }
            if (regPostCode.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify Post Code" });
                return true;
            }
            if (regEmail.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify Email Address" });
                return true;
            }
            if (regPhone.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify Phone No." });
                return true;
            }
            // Index 0 is the blank entry that the brand handler inserts.
            if(ddlProduct.SelectedIndex == 0)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify a Product" });
                return true;
            }
            if (regSerial.Text.Length < 2)
            {
                ResultText.Controls.Add(new Literal { Text = "You must specify Serial No" });
                return true;
            }


            
            DateTime checkingDateTime;
            string regExp = string.Empty;

            if (ddlProduct.SelectedIndex == 0)
            {
                ResultText.Controls.Add(new Literal { Text = "You must select a product to register."});
            }
            else
            {
                // The selected value is a product Id, the same index Page_Load used when it filled
                // regExpression on this request.
                int x = Convert.ToInt32(ddlProduct.SelectedValue);
                   
                    // A product with no stored pattern skips the serial format check entirely.
                    if (!string.IsNullOrEmpty(regExpression[x]))
                    {
                        string strMask = regExpression[x];
                        // The stored pattern is read as a mask: each 'X' becomes one letter class,
                        // each '#' one digit class, and any other character adds nothing. Example:
                        // "XX##" gives [a-zA-Z][a-zA-Z][0-9][0-9], which "AB12" matches.
                        for (int i = 0; i < strMask.Length; i++)
                        {
                            char ch = strMask[i];
                            if (ch == 'X')
                            {
                                regExp = regExp + "[a-zA-Z]";
                            }
                            if (ch == '#')
                            {
                                regExp = regExp + "[0-9]";
                            }
                        }

                        // Anchored, so the whole serial must match; extra characters before or
                        // after are refused.
                        var regex = new Regex("^" + regExp + "$");

                        if (!regex.IsMatch(regSerial.Text))
                        {
                            ResultText.Controls.Add(new Literal { Text = "Serial Number does not match the product format." });
                            return true;
                        }
                    }
            }
            

            // When the parse fails, checkingDateTime is DateTime.MinValue, so the future-date test
            // below passes. The text is also set to a fixed date that btnSubmit_Click parses
            // later.
            if (!DateTime.TryParse(DateOfPurchase.Text, out checkingDateTime))
            {
                DateOfPurchase.Text = "01/01/1900";
            }

            
            // A date-only entry parses as midnight, so today's date passes and only a later day is
            // refused.
            if(DateTime.Now < checkingDateTime)
            {
                ResultText.Controls.Add(new Literal { Text = "Purchase Date must be before today." });
                return true;
            }

            return false;
        }
    }
}
