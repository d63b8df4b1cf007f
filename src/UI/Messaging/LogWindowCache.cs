/*
 * Keeps one window per log source, looked up by the sources' equality, and removes an entry when
 * its window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Messaging
{
	public class LogWindowCache
	{
		private readonly Dictionary<ILogSource, Window> _Cache;

		public LogWindowCache()
		{
			this._Cache = new Dictionary<ILogSource, Window>();
		}

		public bool TryGetLogWindow(ILogSource logSource, out Window logWindow)
		{
			return this._Cache.TryGetValue(logSource, out logWindow);
		}

		public void AddLogWindow(ILogSource logSource, Window logWindow)
		{
			if (logWindow == null)
				throw new ArgumentNullException(nameof(logWindow));

			// Adding a window for a source that already has one closes the old window first.
			if (this._Cache.TryGetValue(logSource, out Window oldWindow))
				oldWindow.Close();

			// Closing the old window runs its Closed handler, which removes the key. The new
			// window is stored only after that, so its entry survives.
			this._Cache[logSource] = logWindow;
			logWindow.Closed += (_, __) => { this._Cache.Remove(logSource); };
		}
	}
}
