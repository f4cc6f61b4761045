/*
 * Shows one registration, chosen by the query-string id, and lets the user attach notes and
 * uploaded files to it, each stored with the current user's name. GetRegistration supplies the
 * model-bound view. The two buttons insert note and file rows and rebind their grids. DownloadFile
 * streams a stored file back, and WarrantyStatus renders an expiry badge for the markup.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.ModelBinding;
using Microsoft.AspNet.Identity.EntityFramework;
using TechSite.Models;
using Microsoft.AspNet.Identity;


namespace TechSite.Admin
{
    public partial class RegistrationDetails : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Returns null rather than an empty query when the id is absent or not positive, so
        /// nothing is bound.
        /// </summary>
        public IQueryable<Models.Registration> GetRegistration([QueryString("id")] int? id)
        {
            var _db = new TechSite.Models.registrationEntities();
            IQueryable<Models.Registration> query = _db.Registration;
            if (id.HasValue && id > 0)
            {
                query = query.Where(x => x.Id == id);
                return query;
            }
            return null;
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {

            // The id is read again from the query string on postback. Without a valid id the click
            // does nothing.
            string id = Request.QueryString["id"];
            int arg = 0;

            if (!string.IsNullOrEmpty(id) && int.TryParse(id, out arg))
            {
                arg = Convert.ToInt32(id);
            }
            else
            {
                return;
            }
            // Stored as the note's author; it is whatever name the signed-in identity carries.
            string cur_user = User.Identity.GetUserName();
            // A note needs at least two characters. A note that was not saved shows why.
            if (txtNote.Text != (null) && txtNote.Text.Length > 1)
            {
                try
                {
                    using (var me = new TechSite.Models.registrationEntities())
                    {
                        var item = new TechSite.Models.RegistrationNotes();

                        item.CreatedDateTime = System.DateTime.Now;
                        item.RegistrationID = arg;
                        item.UserId = cur_user;
                        item.Note = txtNote.Text;

                        me.RegistrationNotes.Add(item);
                        me.SaveChanges();
                    }
                    // Rebinding after the save shows the new note, and clearing the box keeps the
                    // same text from being posted again with the next click.
                    GridView1.DataBind();
                    txtNote.Text = null;
                }
                catch (Exception ex)
                {
                    ResultText.Controls.Add(new Literal { Text = HttpUtility.HtmlEncode(ex.Message) });
                }
            }



        }

        /// <summary>
        /// Saves an optional note and then one uploaded file for the registration.
        /// </summary>
        protected void btnSubmitFile_Click(object sender, EventArgs e)
        {

            string id = Request.QueryString["id"];
            int arg = 0;

            if (!string.IsNullOrEmpty(id) && int.TryParse(id, out arg))
            {
                arg = Convert.ToInt32(id);
            }
            else
            {
                return;
            }
            string cur_user = User.Identity.GetUserName();

            // A missing file stops the handler before any note is saved, even if note text was
            // typed.
            if (!fileUpload.HasFile)
            {
                ResultText.Controls.Add(new Literal { Text = "You must select a file to upload." });
                return;
            }

            using (registrationEntities entities = new registrationEntities())
            {
                try
                {
                    // The note is saved with its own SaveChanges before the file, so a failure
                    // while reading or saving the file keeps the note.
                    if (txtNote.Text != (null) && txtNote.Text.Length > 1)
                    {
                        var note = new TechSite.Models.RegistrationNotes();

                        note.CreatedDateTime = System.DateTime.Now;
                        note.RegistrationID = arg;
                        note.UserId = cur_user;
                        note.Note = txtNote.Text;

                        entities.RegistrationNotes.Add(note);
                        entities.SaveChanges();
                        GridView1.DataBind();
                        txtNote.Text = null;
                    }

                    var item = new TechSite.Models.RegistrationFiles();
                    item.RegistrationID = arg;
                    item.ContentType = fileUpload.PostedFile.ContentType;
                    item.DateCreated = System.DateTime.Now;
                    item.OriginalName = fileUpload.PostedFile.FileName;
                    item.UserID = cur_user;

                    System.IO.Stream fs = fileUpload.PostedFile.InputStream;
                    System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
                    // Reads the whole upload into memory in one call; Size records the number of
                    // bytes actually read.
                    byte[] bytes = br.ReadBytes((Int32)fs.Length);
                    item.FileData = bytes;
                    item.Size = bytes.Length;

                    entities.RegistrationFiles.Add(item);
                    entities.SaveChanges();

                    GridViewFiles.DataBind();

                    ResultText.Controls.Add(new Literal { Text = "Successfully updated" });

                    return;
                }
                catch (Exception ex)
                {
                    ResultText.Controls.Add(new Literal { Text = ex.Message });

                    return;
                }
            }



        }

        /// <summary>
        /// Sends the stored bytes of the file whose Id is in the clicked LinkButton's
        /// CommandArgument as a download.
        /// </summary>
        public void DownloadFile(object sender, EventArgs e)
        {
            int id = int.Parse((sender as LinkButton).CommandArgument);
            using (registrationEntities entities = new registrationEntities())
            {
                var file = entities.RegistrationFiles.First(r => r.Id == id);
                if (file != null)
                {
                    Response.Clear();
                    Response.Buffer = true;
                    Response.Charset = "";
                    Response.Cache.SetCacheability(HttpCacheability.NoCache);
                    Response.ContentType = file.ContentType;
                    // ContentDisposition formats the header value from the original file name. The
                    // attachment type makes the browser save the file rather than display it.
                    var disposition = new System.Net.Mime.ContentDisposition { DispositionType = "attachment", FileName = file.OriginalName };
                    Response.AppendHeader("Content-Disposition", disposition.ToString());
                    Response.BinaryWrite(file.FileData);
                    Response.Flush();
                    // Response.End stops the page after the bytes are flushed, so no page HTML is
                    // appended to the file.
                    Response.End();
                }


            }
        }
        /// <summary>
        /// Example: an expiry date of yesterday gives Expired. An expiry of today equals
        /// DateTime.Today and stays Valid, because only the date parts are compared.
        /// </summary>
        protected String WarrantyStatus(object sDate)
        {
            DateTime expDate;
            // No expiry date (null or text that does not parse) shows as Valid.
            if (DateTime.TryParse(Convert.ToString(sDate), out expDate) && expDate.Date < DateTime.Today)
            {
                return "<span style=\"Color:Red\">Expired</span>";
            }

            return "<span style=\"Color:Green\">Valid</span>";
        }
    }
}
