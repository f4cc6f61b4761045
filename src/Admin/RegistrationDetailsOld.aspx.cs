/*
 * Shows one registration chosen by the "id" query value and lets the signed-in user attach notes
 * and files to it. Each click saves through its own entity context and stamps rows with the
 * registration id, user name and current time. The note and file grids are then rebound to show
 * the new rows. Save errors appear HTML-encoded in the result placeholder. Downloads stream stored
 * bytes as an attachment with a cleaned name.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using TechSite.Models;
using System.Web.ModelBinding;
using Microsoft.AspNet.Identity;
using System.Data.Entity;
using System.IO;

namespace TechSite.Admin
{
    public partial class RegistrationDetailsOld : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Model-binding select method; a missing, zero or negative id yields null rather than an
        /// empty query. The query runs only when the bound control enumerates it.
        /// </summary>
        public IQueryable<TechSite.Models.Registration> GetRegistration([QueryString("id")]int? id)
        {
            var _db = new TechSite.Models.registrationEntities();
            if (id.HasValue && id > 0)
            {
                return _db.Registration.Where(x => x.Id == id);
            }
            else
            {
                return null;
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            string id = Request.QueryString["id"];
            int regId = 0;
            // A missing or non-numeric id ends the handler without any message.
            if (!String.IsNullOrEmpty(id) && Int32.TryParse(id, out regId))
            {
                 regId = Convert.ToInt32(id);
            }
            else
            {
                return;
            }

            string user = Context.User.Identity.GetUserName();

                try
                {

                    // A note needs at least two characters; an empty or one-character note is
                    // ignored without a message.
                    if (txtNote.Text != null && txtNote.Text.Length > 1)
                    {
                     
                        using (var _db = new TechSite.Models.registrationEntities())
                        {
                            RegistrationNotes rn = new RegistrationNotes();
                            rn.CreatedDateTime = DateTime.Now;
                            rn.RegistrationID = regId;
                            rn.UserId = user;
                            rn.Note = txtNote.Text;
                            _db.RegistrationNotes.Add(rn);
                            _db.SaveChanges();
                        }

                        // Rebinding makes the notes grid query again so the new note shows;
                        // clearing the box keeps the text from being posted again.
                        GridView1.DataBind();
                        txtNote.Text = null;
                    }
                } catch (Exception ex)
                {
                    // The message is HTML-encoded because the literal writes its text as raw
                    // markup.
                    ResultText.Controls.Add(new Literal { Text = HttpUtility.HtmlEncode(ex.Message) });
                }

        }

        protected void btnSubmitFile_Click(object sender, EventArgs e)
        {
            string id = Request.QueryString["id"];
            int regId = 0;
            if (!String.IsNullOrEmpty(id) && Int32.TryParse(id, out regId))
            {
                regId = Convert.ToInt32(id);
            }
            else
            {
                return;
            }

            string user = Context.User.Identity.GetUserName();


            // Without a file nothing is saved, not even a typed note; only the message below
            // appears.
            if (fileUpload.HasFile)
            {
                using (var _db = new TechSite.Models.registrationEntities())
                {

                    try
                    {

                        //save note
                        if (txtNote.Text != null && txtNote.Text.Length > 1)
                        {
                            // The note is saved by its own SaveChanges before the file, so it
                            // stays stored if the file save then fails.
                            RegistrationNotes rn = new RegistrationNotes();
                            rn.CreatedDateTime = DateTime.Now;
                            rn.RegistrationID = regId;
                            rn.UserId = user;
                            rn.Note = txtNote.Text;
                            _db.RegistrationNotes.Add(rn);
                            _db.SaveChanges();

                            GridView1.DataBind();
                            txtNote.Text = null;
                        }

                        //save file
                        RegistrationFiles file = new RegistrationFiles();
                        file.RegistrationID = regId;
                        file.ContentType = fileUpload.PostedFile.ContentType;
                        file.DateCreated = DateTime.Now;
                        file.OriginalName = fileUpload.PostedFile.FileName;
                        file.UserID = user;

                        Stream fs = fileUpload.PostedFile.InputStream;
                        BinaryReader br = new BinaryReader(fs);
                        // Reads the whole upload into memory in one call, sized by the stream
                        // length.
                        Byte[] bytes = br.ReadBytes((Int32)fs.Length);
                        file.FileData = bytes;                        
                        // The size comes from the bytes actually read, so it matches what is
                        // stored.
                        file.Size = bytes.Length;

                        _db.RegistrationFiles.Add(file);
                        _db.SaveChanges();

                        GridViewFiles.DataBind();

                        ResultText.Controls.Add(new Literal { Text= "Successfully updated" });
                    }
                    catch (Exception ex)
                    {
                        ResultText.Controls.Add(new Literal { Text = HttpUtility.HtmlEncode(ex.Message) });
                       
                    }
                } 

            }
            else
            {
                ResultText.Controls.Add(new Literal { Text = "You must select a file to upload." });

            }



        }

        public void DownloadFile(object sender, EventArgs e)
        {
            // The button's CommandArgument carries the file id; if it does not parse as an int,
            // the handler throws.
            int id = int.Parse((sender as LinkButton).CommandArgument);
            using (var _db = new TechSite.Models.registrationEntities())
            {
                var file = _db.RegistrationFiles.First(r => r.Id == id);
                if (file != null)   
                {
                    // Clearing and buffering drop any page output already produced, so the
                    // response carries only the file.
                    Response.Clear();
                    Response.Buffer = true;
                    Response.Charset = "";
                    Response.Cache.SetCacheability(HttpCacheability.NoCache);

                    Response.ContentType = file.ContentType;
                    Response.AppendHeader("Content-Disposition", "attachment;filename=\"" + AttachmentFileName(file.OriginalName) + "\"");
                    Response.BinaryWrite(file.FileData);

                    Response.Flush();
                    // Ending the response stops the page lifecycle, so no page markup follows the
                    // file bytes.
                    Response.End();
                }
            }
        }

        /// <summary>
        /// Removes double quotes, backslashes and control characters so the name stays inside the
        /// quoted filename value. Null or empty gives an empty string; a"b\c.txt becomes abc.txt.
        /// </summary>
        private static string AttachmentFileName(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return String.Empty;
            }
            return new string(name.Where(c => c != '"' && c != '\\' && !Char.IsControl(c)).ToArray());
        }

        /// <summary>
        /// Converts any value to text, parses it as a date and compares only the date part,
        /// strictly before today. An expiry of yesterday reads Expired; one of today reads Valid.
        /// </summary>
        protected string WarrantyStatus(object sDate)
        {
            DateTime warranty;
            // No expiry date (null or text that does not parse) reads Valid.
            return DateTime.TryParse(Convert.ToString(sDate), out warranty) && warranty.Date < DateTime.Today ?
                "<span style=\"Color:Red\">Expired</span>" :
                "<span style=\"Color:Green\">Valid</span>" ;
        }
    }
}
