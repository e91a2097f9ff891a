/*
 * Prism pub/sub event carrying an IBackGroundWorker payload to its subscribers.
 */
namespace EvroVo.Domain.Events
{
    using EvroVo.Domain.Models;
    using Prism.Events;

    public class BackGroundWorkerPostEvent : PubSubEvent<IBackGroundWorker>
    {
    }
}
