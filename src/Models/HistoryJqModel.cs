/*
 * Flattens a History row into a grid row; UserName is null when the ApplicationUser navigation is
 * not loaded.
 */
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.Rcl.Models
{
    public record HistoryJqModel(int Id, DateTime Date, string UserName, string UrlAction, string Changes)
    {
        public HistoryJqModel(History history)
            : this(history.Id, history.Date, history.ApplicationUser?.UserName, history.UrlAction, history.Changes)
        {
        }
    }
}
