/*
 * Gathers change reports from a DbContext before saving and stores them as one history record
 * afterwards. ContextBeforeSave queues the text from GetTracked. ContextAfterSave drains the queue
 * into a single string and passes it to the history repository with the user id, action URL and
 * current UTC time. Several before-save calls between two after-save calls are merged into one
 * record.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Sellerix.Authorization.Web.DAL.Repository.Core;

namespace Sellerix.Authorization.Web.Rcl.Helpers
{
    /// <summary>
    /// logging the changes in the database
    /// логирование изменений в базе данных
    /// </summary>
    public class LogChanged
    {
        private readonly IHistoryRepository _historyRepository;

        public LogChanged(IHistoryRepository historyRepository)
        {
            _historyRepository = historyRepository;
        }
        
        readonly ConcurrentQueue<string> _changesStrings = new();
        
        private void AddToChangesStrings(string str)
        {
            _changesStrings.Enqueue(str);
        }

        private string GetFromChangesStrings()
        {
            StringBuilder sb = new StringBuilder();
            // Draining empties the queue, so the next record starts fresh. When nothing was queued
            // the result is an empty string.
            while (_changesStrings.TryDequeue(out var value))
            {
                sb.Append(value);
            }

            return sb.ToString();
        }
        

        public void ContextBeforeSave(DbContext dbContext)
        {
            AddToChangesStrings(dbContext.GetTracked());
        }

        public void ContextAfterSave(string urlAction, string userId)
        {
            // Create is called even when the collected text is empty.
            _historyRepository.Create(userId, urlAction, GetFromChangesStrings(), DateTime.UtcNow);
        }
    }
}
