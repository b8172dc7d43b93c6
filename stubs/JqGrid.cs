// Stand-in for the maker's Sellerix.JqGrid.Rcl package: only the members this library calls.
using System.ComponentModel;
using System.Linq.Dynamic.Core;
using Microsoft.AspNetCore.Mvc;
using Sellerix.Paginator;

namespace Sellerix.JqGrid.Rcl.Models.Grid
{
    public class GridSettings
    {
        [FromQuery(Name = "rows")] public int RowsPerPage { get; set; }
        public int Page { get; set; }
        public string Sidx { get; set; }
        public string Sord { get; set; }
    }
}

namespace Sellerix.JqGrid.Rcl.Extensions
{
    public static class JqGridExtensions
    {
        public static IQueryable<T> GridQuery<T>(this IQueryable<T> query, Models.Grid.GridSettings grid, string defaultColumn, ListSortDirection defaultDirection) =>
            query.OrderBy(string.IsNullOrEmpty(grid.Sidx)
                ? $"{defaultColumn} {(defaultDirection == ListSortDirection.Descending ? "desc" : "asc")}"
                : $"{grid.Sidx} {grid.Sord}");

        public static JsonResult JqGridJsonResult<T>(this Controller controller, PagedList<T> page) =>
            controller.Json(page);
    }
}
