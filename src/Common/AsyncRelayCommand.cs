/*
 * Wraps an async delegate as an ICommand that refuses re-entry. ExecuteAsync sets a busy flag and
 * raises CanExecuteChanged so bound controls can disable. It then awaits the delegate, and in
 * finally clears the flag and raises the event again, even when the delegate throws.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PriraZo.Common
{
    /// <summary>
    /// A command over an async method; it cannot run again while a run is in progress.
    /// </summary>
    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private bool _isExecuting;

        public AsyncRelayCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return !_isExecuting;
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync();
        }

        public async Task ExecuteAsync()
        {
            // A call made while a run is in progress returns at once without running the delegate.
            if (_isExecuting)
            {
                return;
            }
            _isExecuting = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await _execute();
            }
            finally
            {
                _isExecuting = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
