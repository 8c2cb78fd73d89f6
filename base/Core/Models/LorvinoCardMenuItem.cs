using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// One entry of a presentation card's menu: its text and the command it runs.
    /// </summary>
    public class LorvinoCardMenuItem : ICommand
    {
        private readonly Func<Task> action;

        public LorvinoCardMenuItem(string header, Func<Task> action)
        {
            Header = header;
            this.action = action;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public string Header { get; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            await this.action();
        }
    }
}
