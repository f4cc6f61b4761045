/*
 * Runs the public product-registration form. On first load it binds the brand list. On every
 * request it rebuilds a per-product table of serial formats and injects a client script that
 * updates the serial-number placeholder and format label for the chosen product. Choosing a brand
 * reloads the product list by postback. On submit, checkErrors validates the fields against that
 * table; the registration is then saved, notification emails are sent, the receipt image is stored
 * against the new registration and the browser goes to the completion page, with failures at each
 * stage written to the Logging table.
 */
using BLL;
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using TechSite.Models;
using System.Net.Mail;

namespace TechSite.Registration
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Serial format per product, indexed by product Id rather than list position, so the array
        /// grows when an Id reaches its length. Page_Load refills it on every request, and it must
        /// run before checkErrors reads it during the submit click.
        /// </summary>
        string[] regExpression = new string[500];
        /// <summary>
        /// Page-lifetime context used for lookups; Page_Unload disposes it, while every save opens
        /// its own short-lived context.
        /// </summary>
        private registrationEntities dbEntity = new registrationEntities();
        /// <summary>
        /// Counts products written into the script; it reaches 2 on the first product, which
        /// decides whether an if or an else if branch is emitted.
        /// </summary>
        int numberOfOptions;
        protected void Page_Load(object sender, EventArgs e)
        {

            // Brands are bound only on the first request; on postbacks the list is not rebuilt, so
            // its items come from the page's saved state.
            if (!IsPostBack)
            {
                
                // Only enabled brands, in SortOrder, projected to just the fields the binding
                // uses.
                var brands = dbEntity.Brands.Where(b => b.Enabled == true).OrderBy(b => b.SortOrder).Select(b => new { b.Id, b.BrandName, b.SortOrder });
                ddlBrand.DataSource = brands.ToList();
                ddlBrand.DataValueField = "Id";
                ddlBrand.DataTextField = "BrandName";
                ddlBrand.DataBind();
                // The blank first item makes index 0 the "nothing chosen" entry.
                ddlBrand.Items.Insert(0, " ");
            }

            // Captured before the script is built so the product choice can be re-applied further
            // down.
            int selectionOrder = ddlProduct.SelectedIndex;
            //Populate regex array
            string scriptBlock = " <script src=\"https://ajax.googleapis.com/ajax/libs/jquery/1.11.3/jquery.min.js\"></script>" + Environment.NewLine;
            scriptBlock += "    <script type=\"text/javascript\">" + Environment.NewLine;
            scriptBlock += "        function SetPlaceHolderText() {" + Environment.NewLine;
            scriptBlock += "            var SelectedValue = $('#MainContent_ddlProduct option:selected').val();" + Environment.NewLine;

            // Slot 1 is seeded with a single space before the loop; a product whose Id is 1
            // overwrites it.
            numberOfOptions = 1;
            regExpression[numberOfOptions] = " ";
            try
            {
                using (registrationEntities dataModel = new registrationEntities())
                {
                    // Runs on every request, postback or not, because regExpression only lives as
                    // long as this page instance.
                    var productRegs = dataModel.Products.Where(p => p.Enabled == true).OrderBy(item => item.SortOrder);

                    foreach (var item in productRegs)
                    {


                        // Example: with three enabled products the counter goes 2, 3, 4, so the
                        // first product writes an if branch and the other two write else if
                        // branches.
                        numberOfOptions = numberOfOptions + 1;
                        // Example: a product Id of 600 grows the array to 601 slots so that
                        // regExpression[600] is a valid index.
                        if (item.Id >= regExpression.Length)
                            Array.Resize(ref regExpression, item.Id + 1);
                        // TrueRegEx is the mask checkErrors turns into a pattern; MaskRegEx is
                        // only shown to the user in the script.
                        regExpression[item.Id] = item.TrueRegEx;

                        if (numberOfOptions == 2)
                        {
                            scriptBlock += "            if (SelectedValue == \"" + item.Id + "\") {" + Environment.NewLine;
                            scriptBlock += "                $('#MainContent_SerialNo').prop('placeholder', '" + item.MaskRegEx + "');" + Environment.NewLine;
                            // An empty mask clears the label instead of showing a bare "Format: ".
                            if(item.MaskRegEx != "")
                                scriptBlock += "                document.getElementById('MainContent_SerialFormatLabel').innerHTML = 'Format: " + item.MaskRegEx + "';" + Environment.NewLine;
                            else
                                scriptBlock += "                document.getElementById('MainContent_SerialFormatLabel').innerHTML = '';" + Environment.NewLine;

                            scriptBlock += "            }" + Environment.NewLine;
                        }

                        else
                        {
                            scriptBlock += "            else if (SelectedValue == \"" + item.Id + "\") {" + Environment.NewLine;
                            scriptBlock += "                $('#MainContent_SerialNo').prop('placeholder', '" + item.MaskRegEx + "');" + Environment.NewLine;
                            if (item.MaskRegEx != "")
                                scriptBlock += "                document.getElementById('MainContent_SerialFormatLabel').innerHTML = 'Format: " + item.MaskRegEx + "';" + Environment.NewLine;
                            else
                                scriptBlock += "                document.getElementById('MainContent_SerialFormatLabel').innerHTML = '';" + Environment.NewLine;

                            scriptBlock += "            }" + Environment.NewLine;
                        }
                    }

                    scriptBlock += "        }" + Environment.NewLine;
                    scriptBlock += "    </script>" + Environment.NewLine;
                    // The finished script is added to the master page's ScriptContent placeholder;
                    // any exception up to here is caught and logged below, and the page still
                    // renders.
                    ContentPlaceHolder ScriptReference = (ContentPlaceHolder)Master.FindControl("ScriptContent");
                    LiteralControl productRegScript = new LiteralControl();
                    productRegScript.Text = scriptBlock;
                    ScriptReference.Controls.Add(productRegScript);
                    
                    // Index 0 is the blank item, so only a real product choice restores the label,
                    // which shows the stored TrueRegEx value for that product Id.
                    if (selectionOrder > 0)
                    {
                        ddlProduct.SelectedIndex = selectionOrder;
                        SerialFormatLabel.Text = "Format: " + regExpression[Convert.ToInt32(ddlProduct.SelectedValue)];
                    }

                    
                }
            }
            catch (Exception ex)
            {
                // The log entry uses a fresh context, separate from the one the failure came from.
                using (registrationEntities dataModel = new registrationEntities())
                {
                    Logging errorLogging = new Logging();
                    errorLogging.Caller = "Registration.Default.aspx Page_Load: Script Injection";
                    errorLogging.Date = DateTime.Now;
                    errorLogging.Message = ex.Message;
                    dataModel.Logging.Add(errorLogging);
                    dataModel.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Saves a registration only after checkErrors passes. The order save, email, file, log
        /// matters because the file row and the success log need the Id assigned by the first
        /// SaveChanges.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
           
            
            // When checkErrors returns true it has already added its message to ResultText.
            if (checkErrors())
                return;

            string EasternZone = "Eastern Standard Time";

            try
            {
                using (registrationEntities dataModel = new registrationEntities())
                {
                    Models.Registration productReg = new Models.Registration();
                    productReg.Name = FullName.Text;
                    productReg.EmailAddress = EmailAddress.Text;
                    productReg.PhoneNo = PhoneNo.Text;
                    productReg.PostCode = PostCode.Text;
                    productReg.Address = StreetAddress.Text;
                    productReg.State = County.Text;
                    productReg.Country = CountryCode.Text;
                    productReg.City = City.Text;
                    productReg.ProductId = Convert.ToInt32(ddlProduct.SelectedValue);
                    productReg.SerialNo = SerialNo.Text;
                    // The purchase date is read as Eastern time and stored as UTC; Parse does not
                    // fail here because checkErrors already ran TryParse on the same text.
                    productReg.DatePurchased = TimeZoneInfo.ConvertTimeToUtc(DateTime.Parse(DateOfPurchase.Text), TimeZoneInfo.FindSystemTimeZoneById(EasternZone));
                    productReg.DateSubmitted = DateTime.Now;
                    productReg.CreatedBy = EmailAddress.Text;
                    // Looked up through the page-level context; dataModel only receives the
                    // inserts.
                    var getProduct = dbEntity.Products.FirstOrDefault(a => a.Id == productReg.ProductId);
                    // A product Id that no longer exists stops the submit before anything except
                    // the log entry is saved.
                    if(getProduct == null)
                    {
                        ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "There was an error submitting your registration. Please contact customer support. <br \\> Error message: Product not found." });
                        Logging loggingEntry = new Logging();
                        loggingEntry.Caller = "Registration/prod==null";
                        loggingEntry.Date = DateTime.Now;
                        loggingEntry.Message = "Error submitting, product not found " + productReg.ProductId.ToString() ;
                        dataModel.Logging.Add(loggingEntry);
                        dataModel.SaveChanges();

                        return;
                    }


                    // ExpirationDays of 0 or less leaves ExpirationDate unset; with 365 the expiry
                    // is 365 days after the UTC purchase time.
                    if(getProduct.ExpirationDays > 0)
                        productReg.ExpirationDate = productReg.DatePurchased.AddDays(getProduct.ExpirationDays);
                    

                    // This save assigns productReg.Id, which the receipt row and the success log
                    // below rely on.
                    dataModel.Registration.Add(productReg);
                    dataModel.SaveChanges();

                    
                    // Email failures are logged and swallowed, so the saved registration still
                    // gets its receipt file and the redirect.
                    try
                    {
                        using (SmtpClient internalClient = new SmtpClient())
                        using (MailMessage mailObj = new MailMessage("noreply@brand.example", "warranty@brand.example", "Product Registration", ""))
                        {

                            // User-entered values are HTML-encoded because the body is sent as
                            // HTML; the two dates are appended as plain DateTime text.
                            mailObj.Body += "Name: " + HttpUtility.HtmlEncode(productReg.Name) + "<br />Address: " + HttpUtility.HtmlEncode(productReg.Address) + "<br />Phone No.: " +
                                HttpUtility.HtmlEncode(productReg.PhoneNo) + "<br />Post Code: " + HttpUtility.HtmlEncode(productReg.PostCode) + "<br />Email Address: " + HttpUtility.HtmlEncode(productReg.EmailAddress) +
                                "<br />Product: " + HttpUtility.HtmlEncode(getProduct.ProductName) + "<br />Serial: " + HttpUtility.HtmlEncode(productReg.SerialNo) + "<br />Purchase Date: " + productReg.DatePurchased +
                                "<br />Expiration: " + productReg.ExpirationDate;
                            // A blind copy goes to a second internal mailbox.
                            mailObj.Bcc.Add("registrations@brand.example");
                            mailObj.IsBodyHtml = true;
                            internalClient.Send(mailObj);
                        }

                        // A separate thank-you message goes to the address the user entered.
                        using (SmtpClient customerClient = new SmtpClient())
                        using (MailMessage mailObj2 = new MailMessage("noreply@brand.example", productReg.EmailAddress, "Example Brand Product Registration", ""))
                        {

                            mailObj2.Body += "Thank you for registering your " + HttpUtility.HtmlEncode(getProduct.ProductName) + " marker.  If you have any questions please call us at 800-555-0100." +
                                "<br /><br />Thank you<br />Example Brand";
                            mailObj2.IsBodyHtml = true;

                            customerClient.Send(mailObj2);
                        }

                    }
                    catch (Exception sendMailEx)
                    {
                        Logging loggingEntry = new Logging();
                        loggingEntry.Caller = "Registration/Email";
                        loggingEntry.Date = DateTime.Now;
                        // The inner exception is preferred when present, and its full ToString
                        // text, with type and stack, goes into the message.
                        loggingEntry.Message = "Email Failed " + productReg.EmailAddress + " " + (sendMailEx.InnerException ?? sendMailEx);
                        dataModel.Logging.Add(loggingEntry);
                        dataModel.SaveChanges();
                    }
                    

                    // The receipt is stored in the database as bytes, linked to the registration
                    // just saved.
                    RegistrationFiles uploadFile = new RegistrationFiles();
                    uploadFile.RegistrationID = productReg.Id;
                    uploadFile.ContentType = fileUploadReceipt.PostedFile.ContentType;
                    uploadFile.DateCreated = DateTime.Now;
                    uploadFile.OriginalName = fileUploadReceipt.PostedFile.FileName;
                    uploadFile.UserID = "EndUser";
                    System.IO.Stream stream = fileUploadReceipt.PostedFile.InputStream;
                    // Reads the whole upload into memory; the int cast limits this to streams
                    // shorter than 2 GB.
                    byte[] fileData = new System.IO.BinaryReader(stream).ReadBytes((int)stream.Length);
                    uploadFile.FileData = fileData;
                    uploadFile.Size = fileData.Length;
                    dataModel.RegistrationFiles.Add(uploadFile);
                    
                    dataModel.SaveChanges();

                    Logging successfulLogging = new Logging();
                    successfulLogging.Caller = "Registration/Submitting";
                    successfulLogging.Date = DateTime.Now;
                    successfulLogging.Message = "Submission Successful ID: " + productReg.Id + "Name: " + productReg.Name;
                    dataModel.Logging.Add(successfulLogging);
                    dataModel.SaveChanges();
                    // Passing false avoids ending the response with a thread abort, which the
                    // catch below would otherwise treat as a failure; CompleteRequest then skips
                    // the rest of the pipeline.
                    Response.Redirect("RegistrationComplete.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                
                }    
            }

            
            catch (Exception ex)
            {
                /* Generic catch */
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "There was an error submitting your registration. Please contact customer support. <br \\> Error message: " + ex.Message });
                // A new context is opened because the using block in the try has already disposed
                // its context by the time this catch runs.
                using (registrationEntities dataModel = new registrationEntities())
                {
                    
                    Logging loggingEntry = new Logging();
                    loggingEntry.Caller = "Registration/Submitting";
                    loggingEntry.Date = DateTime.Now;
                    loggingEntry.Message = "Submission Failed " + ex.Message;
                    dataModel.Logging.Add(loggingEntry);
                    dataModel.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns true on the first failed check after adding one message to ResultText, so only
        /// one error shows at a time. Text fields must hold at least two characters.
        /// </summary>
        private bool checkErrors()
        {
            if (FullName.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify First Name" });
                return true;
            }
            if (StreetAddress.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify Street Address" });
                return true;
            }
            if (City.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify City" });
                return true;
            }
            if (PostCode.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify Postal Code" });
                return true;
            }
            if (CountryCode.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify Country Code" });
                return true;
            }
            if (PostCode.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify Post Code" });
                return true;
            }
            if (EmailAddress.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify Email Address" });
                return true;
            }
            if (PhoneNo.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify Phone No." });
                return true;
            }
            if (ddlProduct.SelectedIndex == 0)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify a Product" });
                return true;
            }
            if (SerialNo.Text.Length < 2)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify Serial No" });
                return true;
            }
            DateTime parsedTime;
            string regexMask = string.Empty;
            
            // A product whose TrueRegEx is null or empty skips the serial pattern check
            // altogether.
            if (ddlProduct.SelectedIndex == 0)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must select a product to register." });
            }
            else
            {
                int productId = Convert.ToInt32(ddlProduct.SelectedValue);
                if (regExpression[productId] != null && regExpression[productId] != "")
                {
                    string regMask = regExpression[productId];
                    // Builds the pattern from the mask: X becomes a letter, # a digit, and every
                    // other character is dropped. For example, "XX-###" yields
                    // ^[a-zA-Z][a-zA-Z][0-9][0-9][0-9]$, so the serial must be entered without the
                    // hyphen.
                    for (int i = 0; i < regMask.Length;i++ )
                    {
                        if (regMask[i] == 'X')
                            regexMask += "[a-zA-Z]";

                        if (regMask[i] == '#')
                            regexMask += "[0-9]";
                    }

                    // Anchored at both ends so the whole serial must match, not just contain, the
                    // pattern.
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^" + regexMask + "$");
                    if (!regex.IsMatch(SerialNo.Text))
                    {
                        ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "Serial Number does not match the product format." });
                        return true;
                    }
                }
            
            }

            
            if (!DateTime.TryParse(DateOfPurchase.Text, out parsedTime))
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must specify Date of Purchase" });
                return true;
            }

            // Compared with server local time; a date-only entry parses to midnight, so today's
            // date passes and any later date fails.
            if (DateTime.Now < parsedTime)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "Purchase Date must be before today." });
                return true;
            }

            // The receipt is required because btnSubmit_Click reads fileUploadReceipt.PostedFile
            // with no further check.
            if (!fileUploadReceipt.HasFile)
            {
                ResultText.Controls.Add(new System.Web.UI.WebControls.Literal { Text = "You must upload an image of the receipt." });
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Disposes the page-level context once the page has finished.
        /// </summary>
        protected void Page_Unload(object sender, EventArgs e)
        {
            dbEntity.Dispose();
        }

        protected void ProductIDSelection_SelectedIndexChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Reloads the product list for the chosen brand on postback.
        /// </summary>
        protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlBrand.SelectedValue != null)
            {
                try
                {
                    // The blank first entry cannot be parsed as a number, so choosing it throws,
                    // and the catch empties and disables the product list.
                    int brandID = Convert.ToInt16(ddlBrand.SelectedValue);

                    // Only the enabled products of the brand, ordered by SortOrder.
                    var query = dbEntity.Products.Where(s => s.BrandId.Equals(brandID) && s.Enabled == true).Select(s => new { s.Id, s.ProductName, s.SortOrder }).OrderBy(item => item.SortOrder).ToList();

                    ddlProduct.DataSource = query;
                    ddlProduct.Enabled = true;
                    ddlProduct.DataValueField = "Id";
                    ddlProduct.DataTextField = "ProductName";
                    ddlProduct.DataBind();
                    // Index 0 is reset to the blank entry, so checkErrors rejects a submit until a
                    // product is picked.
                    ddlProduct.Items.Insert(0, " ");
                    ddlProduct.SelectedIndex = 0;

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
    }
}
