// Stand-in for the maker's library WPF.Base (not to be had here): the INotifyPropertyChanged bases Model and
// ViewModel (no public properties, so XmlSerializer maps nothing of them), and the ICommand implementations
// AsyncCommand, AsyncCommand<T> and RelayCommand<T>. It uses no WPF assembly, so it loads under Mono.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WPF.Base
{
    public abstract class Model : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(ref T field, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref field, value, propertyName))
                return false;
            onChanged?.Invoke();
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public abstract class ViewModel : Model
    {
        public virtual void OnChangedInit()
        {
        }

        public virtual void OnChangeCleanup()
        {
        }
    }

    public class AsyncCommand : ICommand
    {
        private readonly Func<CancellationToken, Task> execute;
        private readonly Func<bool> canExecute;

        public AsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;

        public async void Execute(object parameter) => await ExecuteAsync(CancellationToken.None);

        public Task ExecuteAsync(CancellationToken cancellationToken) => execute(cancellationToken);
    }

    public class AsyncCommand<T> : ICommand
    {
        private readonly Func<T, CancellationToken, Task> execute;
        private readonly Func<bool> canExecute;

        public AsyncCommand(Func<T, CancellationToken, Task> execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;

        public async void Execute(object parameter) => await ExecuteAsync((T)parameter, CancellationToken.None);

        public Task ExecuteAsync(T parameter, CancellationToken cancellationToken) => execute(parameter, cancellationToken);
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute((T)parameter);
    }
}

namespace WPF.Base.Extras
{
    // The window's file dialog: there is no window here, so the dialog is never accepted.
    public class OpenFileDialogAdapter
    {
        public string FileName { get; }

        public static OpenFileDialogAdapter Create(string initialDirectory = null, string filter = null, string title = null) =>
            new OpenFileDialogAdapter();

        public bool? ShowDialog() => false;
    }
}
