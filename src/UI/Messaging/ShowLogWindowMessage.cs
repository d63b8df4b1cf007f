/*
 * Asks for a log window for a log source, optionally modal, and can carry a callback for
 * re-uploading entries. The handler sets Handled and answers with a task of bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Messaging
{
	public class ShowLogWindowMessage : IHandleableAsyncMessage<bool>
	{
		public ShowLogWindowMessage(ILogSource logSource, bool isModal = false)
		{
			this.LogSource = logSource ?? throw new ArgumentNullException(nameof(logSource));
			this.IsModal = isModal;
		}

		/// <summary>
		/// This overload requires a re-upload callback, while the other one leaves
		/// ReuploadRequested null.
		/// </summary>
		public ShowLogWindowMessage(ILogSource logSource, Func<IEnumerable<UploadLogEntry>, Task> reuploadRequested, bool isModal = false)
		{
			this.LogSource = logSource ?? throw new ArgumentNullException(nameof(logSource));
			this.IsModal = isModal;
			this.ReuploadRequested = reuploadRequested ?? throw new ArgumentNullException(nameof(reuploadRequested));
		}

		public ILogSource LogSource { get; }
		public bool IsModal { get; }
		public Func<IEnumerable<UploadLogEntry>, Task> ReuploadRequested { get; }
		/// <summary>
		/// ShowLogWindowBehavior sets this to true once it has shown or brought forward the window.
		/// </summary>
		public bool Handled { get; set; }
	}
}
