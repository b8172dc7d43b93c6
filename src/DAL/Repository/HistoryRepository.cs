/*
 * Declares the history repository contract and implements it over an Identity-enabled EF Core
 * context, whose Histories set holds the records. Reads return the set or its count, and Create
 * saves at once.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.DAL.Repository.Core;

namespace Sellerix.Authorization.Web.DAL.Repository.Core
{
    public interface IHistoryRepository
    {
        Task<int> CountAsync(CancellationToken cancellationToken);
        IQueryable<History> Query();
        void Create(string userId, string urlAction, string changes, DateTime date);
    }
}

namespace Sellerix.Authorization.Web.DAL.Repository.NpgsqlEF.Core.DBHelpers
{
    public class NpgsqlEFContext(DbContextOptions<NpgsqlEFContext> options) : IdentityDbContext<ApplicationUser>(options)
    {
        public DbSet<History> Histories { get; set; }
    }

    public class HistoryRepository(NpgsqlEFContext context) : IHistoryRepository
    {
        public Task<int> CountAsync(CancellationToken cancellationToken) => context.Histories.CountAsync(cancellationToken);

        /// <summary>
        /// The set is returned unexecuted, so a caller's sorting, Skip and Take are translated into
        /// the database query.
        /// </summary>
        public IQueryable<History> Query() => context.Histories;

        public void Create(string userId, string urlAction, string changes, DateTime date)
        {
            context.Add(new History { ApplicationUserId = userId, UrlAction = urlAction, Changes = changes, Date = date });
            // SaveChanges also writes any other pending changes tracked by this same scoped
            // context, not only the new History row.
            context.SaveChanges();
        }
    }
}
