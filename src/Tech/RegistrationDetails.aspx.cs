/*
 * Shows one registration to staff together with its notes and lets them add a note. Page_Load
 * first checks the query string's digest, the FormView is filled through GetRegistration, and a
 * saved note triggers a rebind of the notes grid.
 */
using BLL;
using Microsoft.AspNet.Identity;
using System;
using System.Linq;
using System.Web;
using System.Web.ModelBinding;
using System.Web.UI;
using System.Web.UI.WebControls;
using TechSite.Models;

namespace TechSite.Tech
{
    public partial class RegistrationDetails : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // For "?id=5&Digest=..." the checked text is the last path segment plus "?id=5",
            // verified against the Digest value. A query without a digest, or one that fails the
            // check, sends the user to /Tech; an empty query is not checked.
            int digestIndex = Request.Url.Query.LastIndexOf("&Digest=");
            if(Request.Url.Query != "" && (digestIndex < 0 || !CL_URLTempering.EnsureURLNotTampereding(Request.Url.Segments[Request.Url.Segments.Length - 1] +
            Request.Url.Query.Substring(0, digestIndex), Request.QueryString["Digest"])))
                Response.Redirect("/Tech");
        }
        public IQueryable<TechSite.Models.vw_RegistrationsList> GetRegistration([QueryString("id")] int? id)
        {
            var _db = new TechSite.Models.registrationEntities();
            IQueryable<TechSite.Models.vw_RegistrationsList> query = _db.vw_RegistrationsList;
            // A missing or non-positive id returns null instead of a query.
            if (id.HasValue && id > 0)

                query = query.Where(r => r.Id == id);

            else
                query = null;
            return query;
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            string ID = Request.QueryString["id"];
            int productRegistrationID = 0;

            // Stops without a message when id is absent or not a number.
            if (!string.IsNullOrEmpty(ID)
            && Int32.TryParse(ID, out productRegistrationID))
            {
                productRegistrationID = Convert.ToInt32(ID);
            }
            else
            {
                return;
            }

            var userName = User.Identity.GetUserName();

            // A note must be longer than five characters; shorter text is ignored without a
            // message.
            if(txtNote.Text != null && txtNote.Text.Length > 5)
            {
                using (var dbEntity = new registrationEntities())
                {
                    RegistrationNotes productRegistrationNotes = new RegistrationNotes();
                    productRegistrationNotes.CreatedDateTime = DateTime.Now;
                    productRegistrationNotes.RegistrationID = productRegistrationID;
                    productRegistrationNotes.UserId = userName;
                    productRegistrationNotes.Note = txtNote.Text;
                    dbEntity.RegistrationNotes.Add(productRegistrationNotes);
                    dbEntity.SaveChanges();
                }
                // Rebinds the notes grid so the new note appears, then clears the box.
                GridView1.DataBind();
                txtNote.Text = null;
            }

        }

        /// <summary>
        /// Example: an expiry of yesterday gives Expired, while today, a later date, an empty value
        /// or unparsable text all give Valid.
        /// </summary>
        protected string WarrantyStatus(object sDate)
        {
            DateTime date;
            if(DateTime.TryParse(Convert.ToString(sDate), out date) && date.Date < DateTime.Today)
                return "<span style=\"Color:Red\">Expired</span>";
            else
                return "<span style=\"Color:Green\">Valid</span>";
        }

    }
}
