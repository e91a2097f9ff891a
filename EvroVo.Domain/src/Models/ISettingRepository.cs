/*
 * Repository for the Setting record in the Common store. Find takes no key and returns one
 * Setting; each Update method takes a whole Setting and returns an int.
 */
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Attribute;

namespace EvroVo.Domain.Models
{
    [DBRepository(RepositoryType = DBRepositoryType.Common)]
    public interface ISettingRepository : IRepository<Setting>
    {
        void Insert(Setting entity);

        int UpdateReportPath(Setting entity);

        int UpdateIsRequireClosed(Setting entity);

        int UpdateIsCloseZenmeNiaTip(Setting entity);

        int UpdateIsClosePCSetting(Setting entity);

        int UpdateDBVersion(Setting entity);

        Setting Find();
    }
}
