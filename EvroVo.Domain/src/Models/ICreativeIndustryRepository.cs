/*
 * Common-store repository for CreativeIndustry entities whose single added member, GetIndustrys,
 * returns an IEnumerable of them.
 */
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data.Repositories;
using System.Collections.Generic;

namespace EvroVo.Domain.Models
{
    [DBRepository(RepositoryType = DBRepositoryType.Common)]
    public interface ICreativeIndustryRepository : IRepository<CreativeIndustry>
    {
        IEnumerable<CreativeIndustry> GetIndustrys();
    }
}
