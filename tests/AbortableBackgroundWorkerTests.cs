/*
 * Tests AbortableBackgroundWorker: aborting a handler that never returns must end in a cancelled
 * completion with no error, and RunWork must hand the handler's result or exception to
 * RunWorkerCompleted before it returns, without leaving the calling thread open to a later Abort.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Xunit;

public class AbortableBackgroundWorkerTests
{
	[Fact]
	public void AbortCancelsBlockedWork()
	{
		AbortableBackgroundWorker worker = new AbortableBackgroundWorker();
		ManualResetEvent started = new ManualResetEvent(false);
		ManualResetEvent completed = new ManualResetEvent(false);
		RunWorkerCompletedEventArgs result = null;
		worker.DoWork += (s, e) =>
		{
			worker.ReportProgress(50);
			started.Set();
			// The handler can only end through Abort.
			Thread.Sleep(Timeout.Infinite);
		};
		worker.RunWorkerCompleted += (s, e) =>
		{
			result = e;
			completed.Set();
		};
		worker.RunWorkerAsync();
		// The 5000 ms waits stop the test from hanging if the worker never starts or never
		// completes.
		Assert.True(started.WaitOne(5000));
		worker.Abort();
		Assert.True(completed.WaitOne(5000));
		Assert.True(result.Cancelled);
		Assert.Null(result.Error);
	}

	[Fact]
	public void RunWorkHandsResultOrErrorToCompletion()
	{
		AbortableBackgroundWorker worker = new AbortableBackgroundWorker();
		Exception error = new Exception();
		RunWorkerCompletedEventArgs result = null;
		// An argument of 21 yields 42; a null argument throws the captured exception, which must
		// come back as the same object in Error.
		worker.DoWork += (s, e) => e.Result = (int)(e.Argument ?? throw error) * 2;
		worker.RunWorkerCompleted += (s, e) => result = e;
		worker.RunWork(21);
		// Checked with no wait, so completion must run before RunWork returns.
		Assert.Equal(42, result.Result);
		worker.RunWork(null);
		Assert.Same(error, result.Error);
		// The failed RunWork ran on this thread: Abort must not target it afterwards.
		worker.RunWorkerAsync(1);
		try
		{
			worker.Abort();
		}
		catch (ThreadAbortException)
		{
			// ResetAbort stops the exception from being rethrown when the catch block ends, so the
			// test fails with a message instead.
			Thread.ResetAbort();
			Assert.Fail("Abort aborted the caller's thread.");
		}
		// Abort from another thread reaches work that RunWork runs on this thread.
		AbortableBackgroundWorker blocked = new AbortableBackgroundWorker();
		// Abort arrives from a new thread while this handler sleeps for 3000 ms on the test
		// thread.
		blocked.DoWork += (s, e) => { new Thread(blocked.Abort).Start(); Thread.Sleep(3000); };
		blocked.RunWorkerCompleted += (s, e) => result = e;
		blocked.RunWork(null);
		Assert.True(result.Cancelled);
	}
}
