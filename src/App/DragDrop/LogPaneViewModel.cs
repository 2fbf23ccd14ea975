/*
 * Keeps a log pane's text with the newest entry first, along with an expanded flag and a minimum
 * severity. AppendLog filters each entry and prepends it in a formatted form. Lazily created relay
 * commands toggle the pane or empty the text. Each setter goes through SetProperty so bound views
 * are notified.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace App.DragDrop;

internal sealed class LogPaneViewModel : ObservableObject
{
	private bool isExpanded;

	private ICommand toggleLogPaneCommand;

	private LogSeverity minimumLogLevel = LogSeverity.Information;

	private string logText;

	private ICommand clearCommand;

	public bool IsExpanded
	{
		get
		{
			return isExpanded;
		}
		protected set
		{
			SetProperty(ref isExpanded, value, StringDecoder.Decode(-1537761477));
		}
	}

	public ICommand ToggleLogPaneCommand
	{
		get
		{
			return toggleLogPaneCommand ?? (toggleLogPaneCommand = new RelayCommand(ToggleLogPane));
		}
	}

	public string LogText
	{
		get
		{
			return logText;
		}
		protected set
		{
			SetProperty(ref logText, value, StringDecoder.Decode(-1537761200));
		}
	}

	public LogSeverity MinimumLogLevel
	{
		get
		{
			return minimumLogLevel;
		}
		protected set
		{
			SetProperty(ref minimumLogLevel, value, StringDecoder.Decode(-1537761210));
		}
	}

	public ICommand ClearCommand
	{
		get
		{
			return clearCommand ?? (clearCommand = new RelayCommand(Clear));
		}
	}

	public void AppendLog(string message, LogSeverity level, DateTimeOffset? timestamp)
	{
		// Entries ranked below MinimumLogLevel (Information unless changed) are dropped before any
		// other check.
		if (level < MinimumLogLevel)
		{
			return;
		}
		if (string.IsNullOrEmpty(message))
		{
			return;
		}
		// When no timestamp is given, the local current time is used.
		if (!timestamp.HasValue)
		{
			timestamp = DateTimeOffset.Now;
		}
		// The new entry goes in front, so the newest is on top. If LogText is still null, the
		// concatenation treats it as empty, leaving the first entry followed by a newline.
		LogText = FormatEntry(message, level, timestamp.Value) + Environment.NewLine + LogText;
	}

	private string FormatEntry(string message, LogSeverity level, DateTimeOffset timestamp)
	{
		// Builds a fixed prefix, then the timestamp in a fixed format, then a separator and the
		// message.
		return StringDecoder.Decode(-1537879092) + timestamp.ToString(StringDecoder.Decode(-1537761156)) + StringDecoder.Decode(-1537761170) + message;
	}

	private void ToggleLogPane()
	{
		IsExpanded = !IsExpanded;
	}

	private void Clear()
	{
		LogText = string.Empty;
	}
}
