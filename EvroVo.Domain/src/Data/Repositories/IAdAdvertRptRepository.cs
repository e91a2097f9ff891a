/*
 * Repository for AdAdvertRpt report rows in material data, adding only Clear and a bulk inserter.
 */
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data.Repositories
{
    [DBRepository(RepositoryType = Models.DBRepositoryType.MaterialData)]
    public interface IAdAdvertRptRepository : IRepository<AdAdvertRpt>
    {
        void Clear();
        IBulkInsert<AdAdvertRpt> GetBulkInsert();
    }
}
