/*
 * A WPF command whose execution can also be awaited as a task.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace EvroVo.Common.Interfaces
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter);
    }
}
