/*
 * Builds a plain-text report of the changes an EF Core DbContext is tracking but has not yet
 * saved. It lists modified entities first, showing only properties whose value changed as "old =>
 * new". Deleted entities follow with all their original values, then added entities with all their
 * current values. A blank line ends each entity's block.
 */
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore;

namespace Sellerix.Authorization.Web.Rcl.Helpers
{
    public static class DbHelper
    {
        public static string GetTracked(this DbContext dbContext)
        {
            var sb = new StringBuilder();
            // Both value sets are copied into dictionaries keyed by the same property metadata, so
            // each current value can be looked up against its original by key.
            foreach (var item in dbContext.ChangeTracker.Entries().Where(t => t.State == EntityState.Modified)
                .Select(t => new
                {
                    Original = t.OriginalValues.Properties.ToDictionary(pn => pn, pn => t.OriginalValues[pn]),
                    Current = t.CurrentValues.Properties.ToDictionary(pn => pn, pn => t.CurrentValues[pn])
                }).ToList())
            {
                foreach (var pair in item.Current)
                {
                    // Only values that differ are written; null prints as empty text.
                    if (!item.Original.TryGetValue(pair.Key, out var originalValue) || Equals(pair.Value, originalValue))
                        continue;
                    // For example, a Name changed from Ann to Bo gives "Name: Ann => Bo" and then
                    // CRLF.
                    sb.AppendFormat("{0}: {1} => {2}\r\n", pair.Key.Name, originalValue, pair.Value);
                }
                // The blank line is written for every modified entity, even one with no differing
                // values, leaving an empty block.
                sb.AppendLine();
            }

            foreach (var item in dbContext.ChangeTracker.Entries().Where(t => t.State == EntityState.Deleted)
                .Select(t => t.OriginalValues.Properties.ToDictionary(pn => pn, pn => t.OriginalValues[pn])).ToList())
            {
                foreach (var pair in item)
                {
                    // Deleted entities print every original property, not only the key, because no
                    // current values remain.
                    sb.AppendFormat("{0}: {1} \r\n", pair.Key.Name, pair.Value);
                }
                sb.AppendLine();
            }
            
            foreach (var item in dbContext.ChangeTracker.Entries().Where(t => t.State == EntityState.Added)
                .Select(t => t.CurrentValues.Properties.ToDictionary(pn => pn, pn => t.CurrentValues[pn])).ToList())
            {
                foreach (var pair in item)
                {
                    sb.AppendFormat("{0}: {1} \r\n", pair.Key.Name, pair.Value);
                }
                sb.AppendLine();
            }

            return sb.ToString();
        }
    }
}
