namespace App.DragDrop {
    /// <summary> Default settings for the drag and drop functionality. </summary>
    internal sealed class DefaultDragSettings : SettingsBase {
        public DefaultDragSettings() {
            // These two calls run in this order every time the class is constructed. Their effect
            // is defined by the base class.
            gkf(false);
            gkg(true);
        }
    }
}
