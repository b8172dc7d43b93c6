// Stand-in for the maker's Sellerix.Paginator package: only the members this library calls.

namespace Sellerix.Paginator
{
    public record PagedList<T>(int Page, int Total, int Records, List<T> Rows);

    public static class PaginatorExtensions
    {
        public static PagedList<TResult> Paginate<T, TResult>(this IQueryable<T> query, int rowsPerPage, int page, Func<T, TResult> selector)
        {
            var records = query.Count();
            var rows = query.Skip((page - 1) * rowsPerPage).Take(rowsPerPage).AsEnumerable().Select(selector).ToList();
            return new PagedList<TResult>(page, (records + rowsPerPage - 1) / rowsPerPage, records, rows);
        }
    }
}
