/*
 * Abstract ICommand base whose Execute forwards to the subclass's OnExecute; CanExecute allows
 * everything unless overridden, and subclasses call RaiseCanExecuteChanged so bound controls query
 * CanExecute again.
 */
using System;
using System.Windows.Input;

namespace Common.UIFrame.Command;

public abstract class CommandBase : ICommand
{
	public event EventHandler CanExecuteChanged;

	protected abstract void OnExecute(object parameter);

	public virtual bool CanExecute(object parameter)
	{
		return true;
	}

	public void Execute(object parameter)
	{
		OnExecute(parameter);
	}

	protected void RaiseCanExecuteChanged()
	{
		EventHandler canExecuteChanged = this.CanExecuteChanged;
		if (canExecuteChanged != null)
		{
			canExecuteChanged(this, EventArgs.Empty);
		}
	}
}
