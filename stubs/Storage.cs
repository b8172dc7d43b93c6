// Stand-in for the maker's Sellerix.Storage.Web.JqGrid.Rcl package: only the members this library calls.
using Sellerix.Storage.Web.JqGrid.Rcl.Helpers;

namespace Sellerix.Storage.Web.JqGrid.Rcl.Helpers
{
    public interface IStorageInstanceHelper
    {
    }

    public class StorageInstanceHelper : IStorageInstanceHelper
    {
    }
}

namespace Sellerix.Storage.Web.JqGrid.Rcl.Models
{
    public record JqWebGridModel<T>(IStorageInstanceHelper Helper, string GridId, string Url, int? Page, int RowsCount, int RowsPerPage);
}
