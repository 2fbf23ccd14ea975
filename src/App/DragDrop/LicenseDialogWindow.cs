using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using MahApps.Metro.Controls;
using MaterialDesignThemes.Wpf;
using CommunityToolkit.Mvvm.Messaging;

namespace App.DragDrop;

public sealed partial class LicenseDialogWindow : MetroWindow, IComponentConnector
{
	private sealed partial class DialogContext
	{
		public ShowDialogMessage Message;
	}

	private bool contentLoaded;

	public LicenseDialogWindow()
	{
		InitializeComponent();
		RegisterMessages();
	}

	protected void RegisterMessages()
	{
		WeakReferenceMessenger.Default.Register<LicenseDialogWindow, LicenseInfoMessage>(this, async (recipient, message) =>
		{
			RuleSetSettingsView view = new RuleSetSettingsView();
			ThemeProvider viewModel = view.DataContext as ThemeProvider;
			if (viewModel != null && message.LicenseeName != null)
			{
				IntPtr bstr = Marshal.SecureStringToBSTR(message.LicenseeName);
				string licenseeName = Marshal.PtrToStringBSTR(bstr);
				Marshal.ZeroFreeBSTR(bstr);
				viewModel.LicenseeName = licenseeName;
			}
			await DialogHost.Show(view, ResourceKeys.PrimaryKey);
		});
		WeakReferenceMessenger.Default.Register<LicenseDialogWindow, CloseWindowMessage>(this, CloseOnRequest);
		WeakReferenceMessenger.Default.Register<LicenseDialogWindow, ShowDialogMessage>(this, async (recipient, message) =>
		{
			DialogContext context = new DialogContext();
			context.Message = message;
			if (context.Message?.Content == null || !string.Equals(context.Message?.Identifier as string, ResourceKeys.PrimaryKey, StringComparison.Ordinal))
			{
				return;
			}
			try
			{
				context.Message.Result = await DialogHost.Show(context.Message.Content, context.Message.Identifier, context.OnDialogOpened, context.OnDialogClosing);
			}
			catch (Exception)
			{
				context.Message.Result = null;
			}
		});
		WeakReferenceMessenger.Default.Register<LicenseDialogWindow, DialogClosedMessage>(this, OnDialogClosed);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "6.0.6.0")]
	public void InitializeComponent()
	{
		if (!contentLoaded)
		{
			contentLoaded = true;
			Uri resourceLocator = new Uri(StringDecoder.Decode(-1537754047), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "6.0.6.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		contentLoaded = true;
	}

	private void CloseOnRequest(LicenseDialogWindow recipient, CloseWindowMessage message)
	{
		Close();
	}
}
