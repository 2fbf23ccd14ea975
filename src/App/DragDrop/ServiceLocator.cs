using DryIoc;

namespace App.DragDrop
{
    /// <summary>
    /// Every service below reads the container field, which only SetContainer assigns, so it must
    /// run first. Each read resolves again.
    /// </summary>
    internal sealed class ServiceLocator
    {
        private IContainer container;
        public IContainer GetContainer() {
            return container;
        }

        protected void SetContainer(IContainer value) {
            container = value;
        }

        public AppConfig PrimaryService => GetContainer().Resolve<AppConfig>();

        public LicenseViewModel SecondaryService => GetContainer().Resolve<LicenseViewModel>();

        public ThemeProvider TertiaryService => GetContainer().Resolve<ThemeProvider>();

        public ISettingsService ResolveBonService() {
            return GetContainer().Resolve<ISettingsService>();
        }

        public static void Reset() {
        }
    }
}
