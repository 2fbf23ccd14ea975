namespace App.DragDrop;

using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Represents the application object that supports XAML markup.
/// </summary>
public sealed partial class MainApplication : Application
{
	/// <inheritdoc/>
	protected override void OnActivated(EventArgs e)
	{
		base.OnActivated(e);
		// Initialize the window if needed.
		if (isActivated == false && Resources[nameof(ServiceLocator)] is ServiceLocator serviceLocator)
		{
			serviceLocator.ResolveSettingsService()?.RestoreWindowState();
		}
		// Set even when the locator resource is absent, so the call runs at most once, on the
		// first activation, and is never retried.
		isActivated = true;
	}
	private bool isActivated;

	/// <summary>
	/// Indicates whether an exception may still be handled.
	/// </summary>
	private bool canHandleException = true;

	/// <inheritdoc/>
	protected override void OnStartup(StartupEventArgs e)
	{
		// Catch unhandled exceptions.
		Current.DispatcherUnhandledException += OnException;
		// The dispatcher handler covers UI-thread exceptions and can keep the process alive; the
		// AppDomain handler covers other threads, where the process ends anyway.
		AppDomain.CurrentDomain.UnhandledException += OnException;
		base.OnStartup(e);
	}

	/// <summary>
	/// Called when an exception occurs.
	/// </summary>
	private void OnException(object sender, DispatcherUnhandledExceptionEventArgs e)
	{
		// Marked handled so WPF does not tear the app down before the report is shown; Shutdown
		// below ends it afterward.
		e.Handled = true;
		// There can be only one active exception.
		if (canHandleException)
		{
			// Cleared before the window is built, so an exception raised while showing the report
			// is swallowed here instead of opening a second report.
			canHandleException = false;
			// When this part fails when setting up the form, it would be a cycle back to this method.
			if (e.Exception is Exception ex)
			{
				try
				{
					CopyRestartWindow form = new CopyRestartWindow();
					form.clipboardTextBox.Text = GenerateCaughtExceptionMessage(ex);
					// The restart button is hidden in this path only.
					form.restartButton.Visibility = Visibility.Collapsed;
					_ = form.ShowDialog();
				}
				catch(Exception)
				{
					try
					{
						// Fallback when the report window itself fails; a failure here is
						// swallowed too.
						_ = MessageBox.Show(ex.Message, "Fatal Error Occurred", MessageBoxButton.OK, MessageBoxImage.Error);
					}
					catch(Exception)
					{
					}
				}
			}
			if (Current is not null)
			{
				Current.Shutdown();
			}
		}
	}

	/// <summary>
	/// Called when an exception occurs.
	/// </summary>
	private void OnException(object sender, UnhandledExceptionEventArgs e)
	{
		// There can be only one active exception.
		if (canHandleException)
		{
			canHandleException = false;
			// When this part fails when setting up the form, it would be a cycle back to this method.
			if (e.ExceptionObject is Exception ex)
			{
				try
				{
					CopyRestartWindow form = new CopyRestartWindow();
					form.clipboardTextBox.Text = GenerateCaughtExceptionMessage(ex);
					form.ShowDialog();
				}
				catch(Exception)
				{
					try
					{
						_ = MessageBox.Show(ex.Message, "Unhandled AppDomain Error Occurred", MessageBoxButton.OK, MessageBoxImage.Error);
					}
					catch(Exception)
					{
					}
				}
			}
			// Exit code 1 marks the abnormal end.
			Environment.Exit(1);
		}
	}

	/// <summary>
	/// Generates a caught exception string for the given exception.
	/// </summary>
	private string GenerateCaughtExceptionMessage(Exception ex)
	{
		StringBuilder result = new StringBuilder("EldaLio\r\n");
		_ = result.Append(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductName);
		_ = result.AppendLine();
		_ = result.Append("Version: ");
		_ = result.Append(Assembly.GetExecutingAssembly().GetName().Version.ToString());
		_ = result.AppendLine();
		_ = result.Append("Framework: ");
		_ = result.Append(RuntimeInformation.FrameworkDescription);
		_ = result.AppendLine();
		_ = result.Append(".NET Core Version: ");
		_ = result.Append(Environment.Version);
		_ = result.AppendLine();
		_ = result.Append("OS Version: ");
		_ = result.Append(Environment.OSVersion.ToString());
		_ = result.AppendLine();
		_ = result.Append("OS x64: ");
		_ = result.Append(Environment.Is64BitOperatingSystem.ToString());
		_ = result.AppendLine();
		_ = result.Append("Process x64: ");
		_ = result.Append(Environment.Is64BitProcess.ToString());
		_ = result.AppendLine();
		// A null exception yields the system header alone.
		if (ex is null)
		{
			return result.ToString();
		}
		_ = result.AppendLine();
		_ = result.Append("Exception Type: ");
		_ = result.Append(ex.GetType().Name);
		_ = result.AppendLine();
		_ = result.AppendLine("Exception Message:");
		_ = result.Append(ex.Message);
		_ = result.AppendLine();
		_ = result.AppendLine();
		_ = result.AppendLine("Exception Stack Trace:");
		_ = result.Append(ex.StackTrace);
		_ = result.AppendLine();
		_ = result.AppendLine();
		// The list starts with ex itself, so Inner Exception0 repeats the outer exception; one
		// wrapper around an IOException gives entries 0 and 1.
		List<Exception> exceptions = GetInnerExceptions(ex);
		_ = result.AppendLine("Inner Exceptions:");
		for (int i = 0; i < exceptions.Count; i++)
		{
			_ = result.AppendLine();
			_ = result.Append("Inner Exception").Append(i).Append(" Type: ");
			_ = result.AppendLine(exceptions[i].GetType().Name);
			_ = result.Append("Inner Exception").Append(i).AppendLine(" Message:");
			_ = result.AppendLine(exceptions[i].Message);
		}
		return result.ToString();
	}

	/// <summary>
	/// Gets all inner exceptions from the received exception.
	/// </summary>
	private List<Exception> GetInnerExceptions(Exception ex)
	{
		if (ex is null)
		{
			throw new ArgumentNullException();
		}
		List<Exception> exceptions = new List<Exception>();
		Exception current = ex;
		// Only the InnerException chain is followed.
		do
		{
			exceptions.Add(current);
			current = current.InnerException;
		}
		while (current is not null);
		return exceptions;
	}
}
