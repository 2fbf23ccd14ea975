/*
 * Registers the program's services and view models in a Microsoft.Extensions.DependencyInjection
 * collection, builds a provider from it and wraps that in a DryIoc container stored on the
 * instance. The properties and ResolveSettingsService resolve from that container on every access,
 * so singletons come back as the same instance each time and the transient registrations come back
 * as new ones.
 */
using System;
using System.IO;
using DryIoc;
using Microsoft.Extensions.DependencyInjection;

namespace App.DragDrop
{
    internal sealed class ServiceLocator
    {
        private IContainer container;

        /// <summary>
        /// Builds the container with the program's services and view models, and sets it.
        /// </summary>
        public ServiceLocator()
        {
            ServiceCollection services = new ServiceCollection();
            // The settings store is registered as a ready-made instance whose file is
            // settings.json in a subfolder of the user's application-data folder.
            services.AddSingleton(new SettingsStore(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FileRenamer", "settings.json")));
            services.AddSingleton<FileDialogService>();
            services.AddSingleton<ClipboardService>();
            services.AddSingleton<ShellMenuService>();
            services.AddSingleton<IMessageService, MessageService>();
            services.AddSingleton<IExternalLinkService, ExternalLinkService>();
            services.AddSingleton<IFileSetSerializer, FileSetSerializer>();
            services.AddSingleton<IRuleSetSerializer, RuleSetSerializer>();
            services.AddSingleton<IRuleFactory, RuleFactory>();
            services.AddSingleton<RenameOptions>();
            services.AddSingleton<NameResolver>();
            services.AddSingleton<FileRenamer>();
            services.AddTransient<FileItem>();
            services.AddTransient<FileSearchViewModel>();
            // These factories let singletons create fresh FileItem and FileSearchViewModel
            // instances on demand, since each call resolves the transient registration again.
            services.AddSingleton<Func<FileItem>>(provider => provider.GetRequiredService<FileItem>);
            services.AddSingleton<Func<FileSearchViewModel>>(provider => provider.GetRequiredService<FileSearchViewModel>);
            services.AddSingleton<FileSetViewModel>();
            services.AddSingleton<RuleSetViewModel>();
            services.AddSingleton<LogPaneViewModel>();
            services.AddSingleton<ISettingsService, SettingsService>();
            services.AddSingleton<AppConfig>();
            services.AddSingleton<LicenseViewModel>();
            services.AddSingleton<ThemeProvider>();
            SetContainer(new Container(services.BuildServiceProvider()));
        }

        public IContainer GetContainer() {
            return container;
        }

        protected void SetContainer(IContainer value) {
            container = value;
        }

        /// <summary>
        /// MainViewModel resolves AppConfig, which is registered as a singleton, so repeated reads
        /// return one object.
        /// </summary>
        public AppConfig MainViewModel => GetContainer().Resolve<AppConfig>();

        public LicenseViewModel LicenseViewModel => GetContainer().Resolve<LicenseViewModel>();

        public ThemeProvider ThemeProvider => GetContainer().Resolve<ThemeProvider>();

        public ISettingsService ResolveSettingsService() {
            return GetContainer().Resolve<ISettingsService>();
        }

        public static void Reset() {
        }
    }
}
