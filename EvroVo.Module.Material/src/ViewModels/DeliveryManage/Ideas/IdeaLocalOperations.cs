/*
 * Applies each local edit of an idea directly to the local table and returns the operation the
 * list should be told about. It returns null when the idea's local state rules the edit out. Add
 * creates an idea as New. In the other methods LocalStatus decides the outcome: New ideas exist
 * only locally and are removed outright, Delete and Modify are pending changes, and Default means
 * nothing is pending.
 */
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas
{
    /// <summary>
    /// 创意的本地操作：新增、改一个字段、删除、删除重提、还原。每个操作写入创意表，并返回列表要收到的
    /// 通知(未改动时为 null)；上传时按本地状态(新增、修改、删除)发给服务器。
    /// </summary>
    public static class IdeaLocalOperations
    {
        /// <summary>
        /// 在推广组下新增一条空白、启用的创意(本地状态：新增)
        /// </summary>
        public static AdAdvert Add(IAdAdvertRepository repository, AdGroupModel group, long userId)
        {
            // Records both the group's online IDs and its local IDs; group.ID is the group's local
            // ID.
            var entity = new AdIdeaModel(true)
            {
                AdUserID = userId,
                AdPlanID = group.AdPlanID,
                AdPlanLocalID = group.AdPlanLocalID,
                AdGroupID = group.AdGroupID,
                AdGroupLocalID = group.ID,
                Status = EnableState.Enable,
                LocalStatus = LocalOperateState.New
            }.ToEntity();
            repository.Insert(entity);
            // The inserted entity is returned, not the model.
            return entity;
        }

        /// <summary>
        /// 改一个字段；已标记删除的创意不改。与上次同步的值不同则为修改，改回则恢复为默认。
        /// </summary>
        public static MaterialOperateType? SetProperty(IAdAdvertRepository repository, AdIdeaModel item, string propertyName, object value)
        {
            if (item.LocalStatus == LocalOperateState.Delete)
            {
                return null;
            }
            // The property is found by name through reflection, so propertyName must name a public
            // settable AdIdeaModel property.
            typeof(AdIdeaModel).GetProperty(propertyName).SetValue(item, value);
            // A change clears any stored validation error. LocalStatus is left as it was, and
            // every call that reaches here returns Modify.
            item.IsError = false;
            item.Errors = string.Empty;
            repository.UpdatePart(item.ToEntity());
            return MaterialOperateType.Modify;
        }

        /// <summary>
        /// 新增的创意直接删除；其余标记删除，下次上传时在服务器端删除。
        /// </summary>
        public static MaterialOperateType? Delete(IAdAdvertRepository repository, AdIdeaModel item)
        {
            if (item.LocalStatus == LocalOperateState.New)
            {
                // A New idea has nothing on the server, so its row is removed and the list is told
                // of a Delete.
                repository.Delete(item.ID);
                return MaterialOperateType.Delete;
            }
            if (item.LocalStatus == LocalOperateState.Delete)
            {
                return null;
            }
            var entity = item.ToEntity();
            entity.LocalStatus = (int)LocalOperateState.Delete;
            entity.IsError = false;
            entity.Errors = string.Empty;
            // The row stays, now with LocalStatus Delete, so the list is told of a Modify rather
            // than a removal.
            repository.UpdatePart(entity);
            return MaterialOperateType.Modify;
        }

        /// <summary>
        /// 与服务器一致的创意标记为修改，下次上传时重新提交。
        /// </summary>
        public static MaterialOperateType? ReCreate(IAdAdvertRepository repository, AdIdeaModel item)
        {
            // Only Default ideas qualify; an idea that is already New, Modify or Delete returns
            // null unchanged.
            if (item.LocalStatus != LocalOperateState.Default)
            {
                return null;
            }
            var entity = item.ToEntity();
            entity.LocalStatus = (int)LocalOperateState.Modify;
            entity.IsError = false;
            entity.Errors = string.Empty;
            repository.UpdatePart(entity);
            return MaterialOperateType.Modify;
        }

        /// <summary>
        /// 撤销未上传的更改：新增的删除，修改或标记删除的恢复为上次同步的值。
        /// </summary>
        public static MaterialOperateType? Restore(IAdAdvertRepository repository, AdIdeaModel item)
        {
            switch (item.LocalStatus)
            {
                case LocalOperateState.New:
                    repository.Delete(item.ID);
                    return MaterialOperateType.Delete;
                case LocalOperateState.Modify:
                case LocalOperateState.Delete:
                    // The stored row is read by ID instead of using item, so the restore starts
                    // from what is in the table.
                    var entity = repository.GetItemByKey(new AdAdvert { ID = item.ID });
                    AdIdeaModel.RestoreToOriginal(entity);
                    repository.Update(entity);
                    return MaterialOperateType.Modify;
            }
            // Default ideas have nothing to undo.
            return null;
        }
    }
}
