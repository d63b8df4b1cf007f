/*
 * Read-only view-model surface for one log: its model, source path and names, total and filtered
 * entry counts, and flags for updating and auto-scroll.
 */
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels
{
    public interface ILogViewModel
    {
        ILogModel   Model { get; }
        string      SourcePath { get; }
        string      DisplayNameShort { get; }
        string      DisplayNameFull { get; }
        int         AllEntriesCount { get; }
        int         FilteredEntriesCount { get; }
        bool        IsSourceUpdateable { get; }
        bool        IsAutoScrollEnabled { get; }
    }
}
