using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common.UIFrame.Command;

/// <summary>
/// Command that starts its token-taking delegate on Execute. The task of the last run stays in
/// Execution, so a caller can await its result.
/// </summary>
public class AsyncCommand<TResult> : CommandBase
{
	private readonly Func<CancellationToken, Task<TResult>> command;

	public AsyncCommand(Func<CancellationToken, Task<TResult>> command)
	{
		this.command = command;
	}

	/// <summary>
	/// Null until the first Execute.
	/// </summary>
	public Task<TResult> Execution { get; private set; }

	protected override void OnExecute(object parameter)
	{
		Execution = command(CancellationToken.None);
	}
}
