/*
 * Entity types: ApplicationUser adds nothing to IdentityUser, and History records which user ran
 * which URL action, with its change text and time.
 */
using Microsoft.AspNetCore.Identity;

namespace Sellerix.Authorization.Web.DAL.Models.Core
{
    public class ApplicationUser : IdentityUser
    {
    }

    public class History
    {
        public int Id { get; set; }
        public string ApplicationUserId { get; set; }
        public ApplicationUser ApplicationUser { get; set; }
        public string UrlAction { get; set; }
        public string Changes { get; set; }
        public DateTime Date { get; set; }
    }
}
