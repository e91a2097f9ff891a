/*
 * A worker's states: running, complete or failed, numbered 0 to 2.
 */
namespace EvroVo.Domain.Models {
    public enum WorkerState {
        Running = 0,
        Complete = 1,
        Failed = 2
    }
}
