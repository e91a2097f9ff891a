/*
 * Repository for BookReport rows tagged Common rather than MaterialData. It adds per-user listing,
 * an async count, an async update returning Task<Int32>, and a BulkDelete keyed by user id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data.Repositories
{
    [DBRepository(RepositoryType = Models.DBRepositoryType.Common)]
    public interface IBookReportRepository : IRepository<BookReport>
    {
        IEnumerable<BookReport> FindItems(Int64 adUserID);

        System.Threading.Tasks.Task<IEnumerable<BookReport>> FindItemsAsync(Int64 adUserID);

        Task<int> CountAsync(long adUserID);

        int BulkDelete(long adUserID);
        Task<Int32> UpdateAsync(BookReport entity);
    }
}
