/*
 * Builds AsyncCommand<TResult> instances from four delegate shapes, always handing the constructor
 * a function of a CancellationToken. Delegates without a token get a wrapper that ignores the
 * token, and delegates without a result are wrapped to await their task and then yield null typed
 * as object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common.UIFrame.Command;

public class AsyncCommand
{
	public AsyncCommand<object> Create(Func<Task> command)
	{
		return new AsyncCommand<object>(async delegate(CancellationToken _)
		{
			await command();
			return null;
		});
	}

	public AsyncCommand<TResult> Create<TResult>(Func<Task<TResult>> command)
	{
		return new AsyncCommand<TResult>((CancellationToken _) => command());
	}

	public AsyncCommand<object> Create(Func<CancellationToken, Task> command)
	{
		return new AsyncCommand<object>(async delegate(CancellationToken token)
		{
			await command(token);
			return null;
		});
	}

	public AsyncCommand<TResult> Create<TResult>(Func<CancellationToken, Task<TResult>> command)
	{
		return new AsyncCommand<TResult>(command);
	}
}
