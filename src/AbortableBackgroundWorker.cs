/*
 * Extends BackgroundWorker so work can also run synchronously through RunWork and can be stopped
 * by aborting its thread; OnDoWork records the executing thread for Abort and turns an abort into
 * a cancelled result.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace System.ComponentModel
{
	public class AbortableBackgroundWorker : BackgroundWorker
	{
		private System.Threading.Thread workerThread;

		private object tag;

		public AbortableBackgroundWorker()
		{
			base.WorkerSupportsCancellation = true;
			base.WorkerReportsProgress = true;
		}

		/// <summary>
		/// Runs the DoWork handlers on the calling thread and hands any exception to the completed
		/// event instead of throwing it.
		/// </summary>
		public void RunWork(object objectState)
		{
			DoWorkEventArgs e = new DoWorkEventArgs(objectState);
			Exception ex = null;
			try
			{
				this.OnDoWork(e);
			}
			catch (Exception exception)
			{
				ex = exception;
			}
			base.OnRunWorkerCompleted(new RunWorkerCompletedEventArgs(e.Result, ex, e.Cancel));
		}

		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			this.workerThread = System.Threading.Thread.CurrentThread;
			try
			{
				base.OnDoWork(e);
			}
			catch (System.Threading.ThreadAbortException)
			{
				e.Cancel = true;
				// Without this the abort would be rethrown at the end of the catch block, so
				// completion would not be reported.
				System.Threading.Thread.ResetAbort();
			}
			finally
			{
				this.workerThread = null;
			}
		}

		public void Abort()
		{
			if (base.IsBusy)
			{
				base.CancelAsync();
			}
			try
			{
				System.Threading.Thread thread = this.workerThread;
				if (thread != null)
				{
					thread.Abort();
					this.workerThread = null;
				}
			}
			catch
			{
			}
		}
	}
}
