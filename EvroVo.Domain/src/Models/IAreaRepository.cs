/*
 * Common-store Area repository; GetRegions either returns Node items, with both update flags
 * defaulting to true, or Area rows for given integer IDs.
 */
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data.Repositories;
using System.Collections.Generic;

namespace EvroVo.Domain.Models
{
    [DBRepository(RepositoryType = DBRepositoryType.Common)]
    public interface IAreaRepository : IRepository<Area>
    {
        IEnumerable<Node> GetRegions(bool updateChildren = true, bool updateParent = true);


        List<Area> GetRegions(List<int> ids);
    }
}
