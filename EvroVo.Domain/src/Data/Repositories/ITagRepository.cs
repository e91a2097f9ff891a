/*
 * Repository for Tag records in material data, adding one bulk insert-or-update that returns an
 * int.
 */
using System.Collections.Generic;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data.Repositories
{
    [DBRepository(RepositoryType = Models.DBRepositoryType.MaterialData)]
    public interface ITagRepository : IRepository<Tag>
    {
        int BulkInsertOrUpdate(IEnumerable<Tag> entities);
    }
}
