/*
 * Backs a license panel with two independent source flags, a license text and a license file path,
 * plus cached commands to browse for a file and to open two fixed links. Each property raises
 * change notification through SetProperty, under a name returned by StringDecoder. The browse
 * command writes the chosen path into LicenseFilePath. Links open through the injected link
 * service, and any failure there is discarded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace App.DragDrop
{
    internal sealed class LicenseViewModel : ObservableObject
    {
        protected readonly FileDialogService fileDialogs;

        protected readonly IExternalLinkService linkLauncher;

        private bool isSourceText;

        private string licenseFileText = null;

        private bool isSourceFile;

        private string licenseFilePath = null;

        private ICommand browseForLicenseFileCommand;

        private ICommand launchCompanyUrlCommand;

        private ICommand launchPurchaseUrlCommand;

        public LicenseViewModel(FileDialogService fileUtilities, IExternalLinkService systemUtilities)
        {
            fileDialogs = fileUtilities;
            linkLauncher = systemUtilities;
            // Set through the property so the initial true value is also announced; IsSourceFile
            // stays false, and neither setter changes the other flag.
            IsSourceText = true;
        }

        public bool IsSourceText
        {
            get
            {
                return isSourceText;
            }
            set
            {
                SetProperty(ref isSourceText, value, StringDecoder.Decode(-1537757124));
            }
        }

        public string LicenseFileText
        {
            get
            {
                return licenseFileText;
            }
            set
            {
                SetProperty(ref licenseFileText, value, StringDecoder.Decode(-1537757143));
            }
        }

        public bool IsSourceFile
        {
            get
            {
                return isSourceFile;
            }
            set
            {
                SetProperty(ref isSourceFile, value, StringDecoder.Decode(-1537757113));
            }
        }

        public string LicenseFilePath 
        {
            get
            {
                return licenseFilePath;
            }
            set
            {
                SetProperty(ref licenseFilePath, value, StringDecoder.Decode(-1537757072));
            }
        }

        /// <summary>
        /// Created on first read and then cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand BrowseForLicenseFileCommand
            => browseForLicenseFileCommand ?? (browseForLicenseFileCommand = new RelayCommand(BrowseForLicenseFile));

        protected void BrowseForLicenseFile()
        {
            var filters = new List<FileFilter>()
            {
                new FileFilter(StringDecoder.Decode(-1537757074), new[] { StringDecoder.Decode(-1537756261) }),
                new FileFilter(StringDecoder.Decode(-1537764742), new[] { StringDecoder.Decode(-1537766147) })
            };
            var result = fileDialogs.OpenFiles(null, null, null, filters, 0, false);
            // A null or empty result leaves LicenseFilePath unchanged; otherwise only the first
            // returned path is kept, even if several come back.
            if (result != null && result.Count > 0)
            {
                LicenseFilePath = result[0];
            }
        }

        public ICommand LaunchCompanyUrlCommand
            => launchCompanyUrlCommand ?? (launchCompanyUrlCommand = new RelayCommand(ExecuteLaunchCompanyUrl));

        private void LaunchCompanyUrl()
        {
            try
            {
                // Any exception from the link service is swallowed, so the command never throws
                // into the UI and the user sees no error.
                linkLauncher.OpenLink(StringDecoder.Decode(-1537761377));
            }
            catch (Exception) { }
        }

        public ICommand LaunchPurchaseUrlCommand
            => launchPurchaseUrlCommand ?? (launchPurchaseUrlCommand = new RelayCommand(ExecuteLaunchPurchaseUrl));

        private void LaunchPurchaseUrl()
        {
            try
            {
                linkLauncher.OpenLink(StringDecoder.Decode(-1537756273));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// These wrappers give each RelayCommand its target; the link logic lives in
        /// LaunchCompanyUrl and LaunchPurchaseUrl.
        /// </summary>
        private void ExecuteLaunchCompanyUrl()
        {
            LaunchCompanyUrl();
        }

        private void ExecuteLaunchPurchaseUrl()
        {
            LaunchPurchaseUrl();
        }
    }
}
