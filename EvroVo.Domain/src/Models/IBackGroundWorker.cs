/*
 * Background job contract exposing the starting user's ID, its state and its type; switching to
 * background is a void call, while TurnToFront and Cancel return Tasks.
 */
using System.Threading.Tasks;

namespace EvroVo.Domain.Models
{
    public interface IBackGroundWorker
    {
        /// <summary>
        /// 启动时的登录用户ID
        /// </summary>
        long OperateUserId { get; }

        WorkerState State { get; }

        BackGroundWorkerType WorkerType { get; }
        /// <summary>
        /// 转入后台执行
        /// </summary>
        void TurnToBackGround();

        /// <summary>
        /// 转入前台执行
        /// </summary>
        Task TurnToFront();

        Task Cancel();
    }
}
