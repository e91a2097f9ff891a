/*
 * Remembers the user, plan and group whose materials were last loaded, so a caller can skip
 * reloading the same combination. Being a struct, a copy records separately from the original.
 */
namespace EvroVo.Domain.Models {
    public struct MaterialLoadIdentify {
        /// <summary>
        /// Lifted == treats two nulls as equal: a fresh identify checked against (null, null, null)
        /// reports no reload.
        /// </summary>
        public bool IsNeedReLoadMatrial(long? userId,long? planId,long? groupId) {
            return (!(_UserId == userId && _PlanId == planId && _GroupId == groupId));
        }

        bool _isBelongToGroup;
        public MaterialLoadIdentify(bool isBelongToGroup = true) {
            _isBelongToGroup = isBelongToGroup;
            _UserId = _PlanId = _GroupId = null;
        }

        long? _UserId;
        long? _PlanId;
        long? _GroupId;

        public void RecordMaterialLoadIdentify(long? userId,long? planId,long? groupId) {
            _UserId = userId;
            _PlanId = planId;
            _GroupId = groupId;
        }
    }
}
