using System;
using Common.UIFrame.Command;

namespace Common.ApiCore;

/// <summary>
/// DelegateCommand whose parameter is cast to T before the action runs.
/// </summary>
public class RelayCommand<T> : DelegateCommand
{
	public static RelayCommand<T> Create(Action<T> execute)
	{
		RelayCommand<T> command = new RelayCommand<T>();
		command.ExecuteAction = delegate(object parameter)
		{
			execute((T)parameter);
		};
		return command;
	}
}
