/*
 * Repository for Picture records in material data. It adds bulk and single insert-or-update,
 * picture ids by MD5 hash, and a dictionary of bind models keyed by long with optional user, plan
 * and group filters.
 */
using System;
using System.Collections.Generic;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data.Repositories
{
    [DBRepository(RepositoryType = Models.DBRepositoryType.MaterialData)]
    public interface IPictureRepository : IRepository<Picture>
    {
        int BulkInsertOrUpdate(IEnumerable<Picture> entities);
        Dictionary<long, AdPictureGroupBindDataSourceModel> FindItems(Int64? adUserID = null, Int64? adPlanId = null, Int64? adGroupId = null);
        IEnumerable<Int64> GetPicIDsByMd5(string md5Hash);

        void InsertOrUpdate(Picture entity);
    }
}
