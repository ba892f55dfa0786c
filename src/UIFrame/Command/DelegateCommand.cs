/*
 * ICommand whose behaviour comes from two settable delegates: a null CanExecuteFunc means always
 * executable, a null ExecuteAction makes Execute do nothing, and callers raise CanExecuteChanged
 * themselves whenever the predicate's answer may change.
 */
using System;
using System.Windows.Input;

namespace Common.UIFrame.Command;

public class DelegateCommand : ICommand
{
	public Action<object> ExecuteAction { get; set; }

	public Func<object, bool> CanExecuteFunc { get; set; }

	public event EventHandler CanExecuteChanged;

	public bool CanExecute(object parameter)
	{
		if (CanExecuteFunc != null)
		{
			return CanExecuteFunc(parameter);
		}
		return true;
	}

	public void Execute(object parameter)
	{
		ExecuteAction?.Invoke(parameter);
	}

	public void RaiseCanExecuteChanged()
	{
		EventHandler eventHandler = this.CanExecuteChanged;
		if (eventHandler != null)
		{
			eventHandler(this, EventArgs.Empty);
		}
	}
}
