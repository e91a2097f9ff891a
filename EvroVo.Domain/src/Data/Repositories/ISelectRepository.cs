/*
 * Lets repositories fetch material models by a set of Int64 ids, restricted to types implementing
 * IMaterialModel.
 */
using System;
using System.Collections.Generic;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data.Repositories
{
    public interface ISelectRepository<TEntity> where TEntity :Models. IMaterialModel
    {
        IEnumerable<TEntity> FindItemsByIds(IEnumerable<Int64> ids);
    }
}
