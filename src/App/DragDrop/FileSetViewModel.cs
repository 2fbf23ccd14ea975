/*
 * Keeps the list of files and folder entries that a view shows and works on. The top-level nodes
 * are held in Items and the current selection in SelectedItems. Nodes come in from file and folder
 * dialogs, drag-and-drop, the clipboard and imported file-set documents. They leave through
 * removal, clipboard copy, export and the shell context menu. The lookup and reset helpers walk
 * Items one level deep and treat each folder node's Items as its files, so outside code can push
 * new paths and statuses back for a given path. Column visibility and widths are plain observable
 * properties, written to the settings store each time a LayoutSaveMessage arrives.
 */
#nullable disable
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Drawing;
using System.Collections;

namespace App.DragDrop
{

    sealed partial class FileSetViewModel : ObservableObject
    {

        #region Fields

        /// <summary>
        /// Used to write selected paths as text and to read file-drop lists or text when pasting;
        /// it is stored without a null check, unlike most of the other services.
        /// </summary>
        protected readonly ClipboardService ClipboardService;
        protected readonly FileDialogService FileDialogService;
        protected readonly IFileSetSerializer FileSetSerializer;
        /// <summary>
        /// Only its IsCaseSensitive flag is read here, to choose ordinal or ordinal-ignore-case
        /// comparison when matching paths in FindItemsByPath.
        /// </summary>
        protected readonly RenameOptions PathOptions;
        /// <summary>
        /// Receives the column layout dictionary from SaveColumnLayout, which returns early when
        /// this is null.
        /// </summary>
        protected readonly SettingsStore SettingsStore;
        protected readonly IMessageService DialogService;
        /// <summary>
        /// Optional: when it is null, the shell context menu command does nothing.
        /// </summary>
        protected readonly ShellMenuService ShellMenuService;
        /// <summary>
        /// Factory for folder nodes; each call's result is given a path and settings and then added
        /// to Items.
        /// </summary>
        protected readonly Func<FileSearchViewModel> CreateFolder;
        /// <summary>
        /// Factory for file nodes, used by every route that adds single paths: the file dialog, the
        /// folder dialog in AddFolder, drop, paste and import.
        /// </summary>
        protected readonly Func<FileItem> CreateFile;

        /// <summary>
        /// Backing fields for lazily created commands; each command property builds its command on
        /// first read and returns the same instance afterwards.
        /// </summary>
        private ICommand addFileCommand;
        private ICommand addFileGroupCommand;
        private ICommand addFolderCommand;
        private ICommand copySelectedCommand;
        private ICommand exportFileSetCommand;
        private ICommand importFileSetCommand;
        private ICommand shellContextMenuCommand;
        private ICommand handleDroppedItemsCommand;
        private ICommand resetColumnsCommand;
        private ICommand handleSelectedItemsChangedCommand;
        private ICommand moveSelectedDownCommand;
        private ICommand moveSelectedToBottomCommand;
        private ICommand moveSelectedToTopCommand;
        private ICommand moveSelectedUpCommand;
        private ICommand pasteItemsCommand;
        private ICommand refreshAllCommand;
        private ICommand refreshSelectedCommand;
        private ICommand removeAllCommand;
        private ICommand removeSelectedCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// The file dialog service, serializer, rename options, message service and settings store
        /// throw ArgumentNullException when null, so callers must pass a settings store even though
        /// the parameter has a null default. The clipboard service, both factories and the shell
        /// menu service are stored unchecked.
        /// </summary>
        public FileSetViewModel(ClipboardService clipboardService, FileDialogService fileDialogService, IFileSetSerializer fileSetSerializer, RenameOptions pathOptions, IMessageService dialogService, Func<FileSearchViewModel> createFolder, Func<FileItem> createFile, SettingsStore settingsStore = null, ShellMenuService shellMenuService = null)
        {
            this.ClipboardService = clipboardService;
            this.FileDialogService = fileDialogService ?? throw new ArgumentNullException();
            this.FileSetSerializer = fileSetSerializer ?? throw new ArgumentNullException();
            this.PathOptions = pathOptions ?? throw new ArgumentNullException();
            this.DialogService = dialogService ?? throw new ArgumentNullException();
            this.CreateFolder = createFolder;
            this.CreateFile = createFile;
            this.SettingsStore = settingsStore ?? throw new ArgumentNullException();
            this.ShellMenuService = shellMenuService;
            // Both collections start empty and are assigned before message registration, so a
            // layout save can never see them unset.
            this.Items = new ObservableCollection<TreeNodeBase>();
            this.SelectedItems = new ObservableCollection<TreeNodeBase>();
            // Registered once per instance; the weak messenger does not keep this view model
            // alive, and registering the same recipient twice for the same message type would
            // throw.
            this.RegisterMessages();
            // Runs last, after the settings store and both collections are assigned.
            this.RestoreViewLayout();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Subscribes OnLayoutSaveMessage, so any broadcast LayoutSaveMessage persists the current
        /// column layout.
        /// </summary>
        protected void RegisterMessages()
        {
            WeakReferenceMessenger.Default.Register<LayoutSaveMessage>(this, this.OnLayoutSaveMessage);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds one inner dictionary per column, each holding IsVisible and Width, keys them by a
        /// column name string, and stores the whole map under "FileRenamerViewLayout". With the
        /// default values, for example, the path column becomes "FullPath" -&gt; { IsVisible: true,
        /// Width: 400.0 }. Any exception while building or storing is swallowed, so a failed save
        /// raises nothing to the caller.
        /// </summary>
        protected void SaveColumnLayout()
        {

            if (this.SettingsStore == null)
            {
                return;
            }

            try
            {
                // The outer keys name the eleven columns; the inner keys are always "IsVisible"
                // and "Width", with values boxed as bool and double.
                var viewLayout = new Dictionary<string, Dictionary<string, object>>();

                var columnPath = new Dictionary<string, object>();
                columnPath.Add("IsVisible", this.IsPathColumnVisible);
                columnPath.Add("Width", this.PathColumnWidth);
                viewLayout.Add("FullPath", columnPath);

                var columnName = new Dictionary<string, object>();
                columnName.Add("IsVisible", this.IsNameColumnVisible);
                columnName.Add("Width", this.NameColumnWidth);
                viewLayout.Add("Name", columnName);

                var columnDirectory = new Dictionary<string, object>();
                columnDirectory.Add("IsVisible", this.IsDirectoryColumnVisible);
                columnDirectory.Add("Width", this.DirectoryColumnWidth);
                viewLayout.Add("DirectoryName", columnDirectory);

                var columnRenamedPath = new Dictionary<string, object>();
                columnRenamedPath.Add("IsVisible", this.IsNewPathColumnVisible);
                columnRenamedPath.Add("Width", this.NewPathColumnWidth);
                viewLayout.Add("NewFullPath", columnRenamedPath);

                var columnRenamedName = new Dictionary<string, object>();
                columnRenamedName.Add("IsVisible", this.IsNewNameColumnVisible);
                columnRenamedName.Add("Width", this.NewNameColumnWidth);
                viewLayout.Add("NewName", columnRenamedName);

                var columnRenamedDirectory = new Dictionary<string, object>();
                columnRenamedDirectory.Add("IsVisible", this.IsNewDirectoryColumnVisible);
                columnRenamedDirectory.Add("Width", this.NewDirectoryColumnWidth);
                viewLayout.Add("NewDirectoryName", columnRenamedDirectory);

                var columnResult = new Dictionary<string, object>();
                columnResult.Add("IsVisible", this.IsStatusColumnVisible);
                columnResult.Add("Width", this.StatusColumnWidth);
                viewLayout.Add("StateString", columnResult);

                var columnSizeInKilobytes = new Dictionary<string, object>();
                columnSizeInKilobytes.Add("IsVisible", this.IsSizeColumnVisible);
                columnSizeInKilobytes.Add("Width", this.SizeColumnWidth);
                viewLayout.Add("FileSizeFormatted", columnSizeInKilobytes);

                var columnLastModifiedUtc = new Dictionary<string, object>();
                columnLastModifiedUtc.Add("IsVisible", this.IsLastModifiedColumnVisible);
                columnLastModifiedUtc.Add("Width", this.LastModifiedColumnWidth);
                viewLayout.Add("LastWriteTimeUtc", columnLastModifiedUtc);

                var columnLastAccessedUtc = new Dictionary<string, object>();
                columnLastAccessedUtc.Add("IsVisible", this.IsLastAccessedColumnVisible);
                columnLastAccessedUtc.Add("Width", this.LastAccessedColumnWidth);
                viewLayout.Add("LastAccessTimeUtc", columnLastAccessedUtc);

                var columnCreatedUtc = new Dictionary<string, object>();
                columnCreatedUtc.Add("IsVisible", this.IsCreatedColumnVisible);
                columnCreatedUtc.Add("Width", this.CreatedColumnWidth);
                viewLayout.Add("CreationTimeUtc", columnCreatedUtc);

                this.SettingsStore.SetValue("FileRenamerViewLayout", viewLayout);
            }
            catch (Exception)
            {
            }

        }

        #endregion

        // Commands

        public ICommand AddFileCommand => this.addFileCommand ?? (this.addFileCommand = new RelayCommand(this.AddFile));

        public ICommand AddFileGroupCommand => this.addFileGroupCommand ?? (this.addFileGroupCommand = new RelayCommand(this.AddFileGroup));

        public ICommand AddFolderCommand => this.addFolderCommand ?? (this.addFolderCommand = new RelayCommand(this.AddFolder));

        public ICommand CopySelectedCommand => this.copySelectedCommand ?? (this.copySelectedCommand = new RelayCommand(this.CopySelected));

        /// <summary>
        /// Async commands use FlowExceptionsToTaskScheduler, so an exception that escapes the task
        /// is not rethrown by the command but goes to the task scheduler's unobserved-exception
        /// path; export and import catch their own errors and show them in a dialog.
        /// </summary>
        public ICommand ExportFileSetCommand => this.exportFileSetCommand ?? (this.exportFileSetCommand = new AsyncRelayCommand(this.ExportFileSetAsync, AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler));

        public ICommand ImportFileSetCommand => this.importFileSetCommand ?? (this.importFileSetCommand = new AsyncRelayCommand(this.ImportFileSetAsync, AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler));

        /// <summary>
        /// OpenShellContextMenu acts only on a System.Drawing.Point parameter; any other value does
        /// nothing.
        /// </summary>
        public ICommand ShellContextMenuCommand => this.shellContextMenuCommand ?? (this.shellContextMenuCommand = new RelayCommand<object>(this.OpenShellContextMenu));

        #region Methods

        /// <summary>
        /// Turns each top-level node into a serializer entry, in Items order. A file node keeps
        /// only its path. A folder node also keeps its depth kind, kind, filter kind and filter
        /// text. Nodes of any other type are skipped, and a folder's child files are not written
        /// out.
        /// </summary>
        protected List<SerializedEntry> BuildSerializableEntries()
        {
            var result = new List<SerializedEntry>();
            foreach (var item in this.Items)
            {
                if (item is FileItem)
                {
                    var fileEntry = new SerializedFileEntry();
                    fileEntry.SetPath(item.FullPath);
                    result.Add(fileEntry);
                }
                else if (item is FileSearchViewModel folderItem)
                {
                    var folderEntry = new SerializedFolderEntry();
                    folderEntry.SetPath(item.FullPath);
                    // These four settings are the ones ImportFileSetAsync copies back onto a new
                    // folder node, so an exported folder keeps its filter setup.
                    folderEntry.SetDepthKind(folderItem.SelectedDepthKind);
                    folderEntry.SetKind(folderItem.SelectedKind);
                    folderEntry.SetFilterKind(folderItem.SelectedFilterKind);
                    folderEntry.FilterText = folderItem.FilterText;
                    result.Add(folderEntry);
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Accepts a list of dropped entries or a string of newline-separated paths; see
        /// HandleDroppedItems.
        /// </summary>
        public ICommand HandleDroppedItemsCommand => this.handleDroppedItemsCommand ?? (this.handleDroppedItemsCommand = new RelayCommand<object>(this.HandleDroppedItems));

        public ICommand ResetColumnsCommand => this.resetColumnsCommand ?? (this.resetColumnsCommand = new RelayCommand(this.ResetColumns));

        #region Methods

        /// <summary>
        /// Applies the same visibility and widths as the field initializers: the path, new path and
        /// status columns are shown and all others are hidden. Setting the properties raises change
        /// notifications, so bound columns update at once.
        /// </summary>
        protected void ApplyDefaultColumnLayout()
        {
            this.IsPathColumnVisible = true;
            this.IsNameColumnVisible = false;
            this.IsDirectoryColumnVisible = false;
            this.IsNewPathColumnVisible = true;
            this.IsNewNameColumnVisible = false;
            this.IsNewDirectoryColumnVisible = false;
            this.IsStatusColumnVisible = true;
            this.IsSizeColumnVisible = false;
            this.IsLastModifiedColumnVisible = false;
            this.IsLastAccessedColumnVisible = false;
            this.IsCreatedColumnVisible = false;
            this.PathColumnWidth = 400.0;
            this.NameColumnWidth = 150.0;
            this.DirectoryColumnWidth = 250.0;
            this.NewPathColumnWidth = 400.0;
            this.NewNameColumnWidth = 150.0;
            this.NewDirectoryColumnWidth = 250.0;
            this.StatusColumnWidth = 120.0;
            this.SizeColumnWidth = 120.0;
            this.CreatedColumnWidth = 200.0;
            this.LastModifiedColumnWidth = 200.0;
            this.LastAccessedColumnWidth = 200.0;
        }

        #endregion

        #region Properties

        // Last Modified
        private bool isLastModifiedColumnVisible;
        /// <summary>
        /// This and the other column properties share one pattern: SetProperty stores the value and
        /// raises PropertyChanged only when the value differs from the current one.
        /// </summary>
        public bool IsLastModifiedColumnVisible
        {
            get
            {
                return this.isLastModifiedColumnVisible;
            }
            set
            {
                SetProperty(ref this.isLastModifiedColumnVisible, value);
            }
        }

        // Last Accessed
        private bool isLastAccessedColumnVisible;
        public bool IsLastAccessedColumnVisible
        {
            get
            {
                return this.isLastAccessedColumnVisible;
            }
            set
            {
                SetProperty(ref this.isLastAccessedColumnVisible, value);
            }
        }

        // Created
        private bool isCreatedColumnVisible;
        public bool IsCreatedColumnVisible
        {
            get
            {
                return this.isCreatedColumnVisible;
            }
            set
            {
                SetProperty(ref this.isCreatedColumnVisible, value);
            }
        }

        // Size
        private bool isSizeColumnVisible;
        public bool IsSizeColumnVisible
        {
            get
            {
                return this.isSizeColumnVisible;
            }
            set
            {
                SetProperty(ref this.isSizeColumnVisible, value);
            }
        }

        // Path
        private bool isPathColumnVisible = true;
        public bool IsPathColumnVisible
        {
            get
            {
                return this.isPathColumnVisible;
            }
            set
            {
                SetProperty(ref this.isPathColumnVisible, value);
            }
        }

        // Name
        private bool isNameColumnVisible;
        public bool IsNameColumnVisible
        {
            get
            {
                return this.isNameColumnVisible;
            }
            set
            {
                SetProperty(ref this.isNameColumnVisible, value);
            }
        }

        // Directory
        private bool isDirectoryColumnVisible;
        public bool IsDirectoryColumnVisible
        {
            get
            {
                return this.isDirectoryColumnVisible;
            }
            set
            {
                SetProperty(ref this.isDirectoryColumnVisible, value);
            }
        }

        // New Path
        private bool isNewPathColumnVisible = true;
        public bool IsNewPathColumnVisible
        {
            get
            {
                return this.isNewPathColumnVisible;
            }
            set
            {
                SetProperty(ref this.isNewPathColumnVisible, value);
            }
        }

        // New Name
        private bool isNewNameColumnVisible;
        public bool IsNewNameColumnVisible
        {
            get
            {
                return this.isNewNameColumnVisible;
            }
            set
            {
                SetProperty(ref this.isNewNameColumnVisible, value);
            }
        }

        // New Directory
        private bool isNewDirectoryColumnVisible;
        public bool IsNewDirectoryColumnVisible
        {
            get
            {
                return this.isNewDirectoryColumnVisible;
            }
            set
            {
                SetProperty(ref this.isNewDirectoryColumnVisible, value);
            }
        }

        // Result
        private bool isStatusColumnVisible = true;
        public bool IsStatusColumnVisible
        {
            get
            {
                return this.isStatusColumnVisible;
            }
            set
            {
                SetProperty(ref this.isStatusColumnVisible, value);
            }
        }

        /// <summary>
        /// Bound to the view's selection change; the parameter arrives as a non-generic list, which
        /// HandleSelectedItemsChanged unwraps.
        /// </summary>
        public ICommand HandleSelectedItemsChangedCommand => this.handleSelectedItemsChangedCommand ?? (this.handleSelectedItemsChangedCommand = new RelayCommand<object>(this.HandleSelectedItemsChanged));

        public ICommand MoveSelectedDownCommand => this.moveSelectedDownCommand ?? (this.moveSelectedDownCommand = new RelayCommand(this.MoveSelectedDown));

        public ICommand MoveSelectedToBottomCommand => this.moveSelectedToBottomCommand ?? (this.moveSelectedToBottomCommand = new RelayCommand(this.MoveSelectedToBottom));

        public ICommand MoveSelectedToTopCommand => this.moveSelectedToTopCommand ?? (this.moveSelectedToTopCommand = new RelayCommand(this.MoveSelectedToTop));

        public ICommand MoveSelectedUpCommand => this.moveSelectedUpCommand ?? (this.moveSelectedUpCommand = new RelayCommand(this.MoveSelectedUp));

        /// <summary>
        /// PasteItemsAsync does not catch errors, so a failure while creating nodes from the
        /// clipboard goes to the task scheduler under the options used here.
        /// </summary>
        public ICommand PasteItemsCommand => this.pasteItemsCommand ?? (this.pasteItemsCommand = new AsyncRelayCommand(this.PasteItemsAsync, AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler));

        // Atualiza Tudo
        public ICommand RefreshAllCommand => this.refreshAllCommand ?? (this.refreshAllCommand = new RelayCommand(this.RefreshAll));

        // Atualiza somente selecionados
        public ICommand RefreshSelectedCommand => this.refreshSelectedCommand ?? (this.refreshSelectedCommand = new RelayCommand(this.RefreshSelected));

        // Remove Tudo
        public ICommand RemoveAllCommand => this.removeAllCommand ?? (this.removeAllCommand = new RelayCommand(this.RemoveAll));

        // Remove selecionado
        public ICommand RemoveSelectedCommand => this.removeSelectedCommand ?? (this.removeSelectedCommand = new RelayCommand(this.RemoveSelected));

        #endregion


        // Columns
        private double pathColumnWidth = 400.0;
        /// <summary>
        /// Widths are stored and saved exactly as set; no range is enforced, so zero or negative
        /// values pass through to the layout.
        /// </summary>
        public double PathColumnWidth
        {
            get
            {
                return this.pathColumnWidth;
            }
            set
            {
                SetProperty(ref this.pathColumnWidth, value);
            }
        }

        private double nameColumnWidth = 150.0;
        public double NameColumnWidth
        {
            get
            {
                return this.nameColumnWidth;
            }
            set
            {
                SetProperty(ref this.nameColumnWidth, value);
            }
        }

        private double directoryColumnWidth = 250.0;
        public double DirectoryColumnWidth
        {
            get
            {
                return this.directoryColumnWidth;
            }
            set
            {
                SetProperty(ref this.directoryColumnWidth, value);
            }
        }

        private double newPathColumnWidth = 400.0;
        public double NewPathColumnWidth
        {
            get
            {
                return this.newPathColumnWidth;
            }
            set
            {
                SetProperty(ref this.newPathColumnWidth, value);
            }
        }

        private double newNameColumnWidth = 150.0;
        public double NewNameColumnWidth
        {
            get
            {
                return this.newNameColumnWidth;
            }
            set
            {
                SetProperty(ref this.newNameColumnWidth, value);
            }
        }

        private double newDirectoryColumnWidth = 250.0;
        public double NewDirectoryColumnWidth
        {
            get
            {
                return this.newDirectoryColumnWidth;
            }
            set
            {
                SetProperty(ref this.newDirectoryColumnWidth, value);
            }
        }

        private double statusColumnWidth = 120.0;
        public double StatusColumnWidth
        {
            get
            {
                return this.statusColumnWidth;
            }
            set
            {
                SetProperty(ref this.statusColumnWidth, value);
            }
        }

        private double sizeColumnWidth = 120.0;
        public double SizeColumnWidth
        {
            get
            {
                return this.sizeColumnWidth;
            }
            set
            {
                SetProperty(ref this.sizeColumnWidth, value);
            }
        }

        private double createdColumnWidth = 200.0;
        public double CreatedColumnWidth
        {
            get
            {
                return this.createdColumnWidth;
            }
            set
            {
                SetProperty(ref this.createdColumnWidth, value);
            }
        }

        private double lastModifiedColumnWidth = 200.0;
        public double LastModifiedColumnWidth
        {
            get
            {
                return this.lastModifiedColumnWidth;
            }
            set
            {
                SetProperty(ref this.lastModifiedColumnWidth, value);
            }
        }

        private double lastAccessedColumnWidth = 200.0;
        public double LastAccessedColumnWidth
        {
            get
            {
                return this.lastAccessedColumnWidth;
            }
            set
            {
                SetProperty(ref this.lastAccessedColumnWidth, value);
            }
        }

        // Items
        #region Properties

        private ObservableCollection<TreeNodeBase> items = new ObservableCollection<TreeNodeBase>();
        /// <summary>
        /// Holds top-level nodes only; folder nodes keep their files in their own Items collection,
        /// which the path helpers below walk one level deep.
        /// </summary>
        public ObservableCollection<TreeNodeBase> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                SetProperty(ref this.items, value);
            }
        }

        // This property keeps track of items that are selected in ListView.
        private ObservableCollection<TreeNodeBase> selectedItems = new ObservableCollection<TreeNodeBase>();
        /// <summary>
        /// Filled by HandleSelectedItemsChanged; it can hold folder nodes as well as file nodes, so
        /// consumers either expand it or branch on type.
        /// </summary>
        public ObservableCollection<TreeNodeBase> SelectedItems
        {
            get
            {
                return this.selectedItems;
            }
            set
            {
                SetProperty(ref this.selectedItems, value);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Takes a snapshot before clearing, so every node can still be disposed once Items is
        /// empty; nodes are removed from the view first and disposed afterwards.
        /// </summary>
        public void ClearItems()
        {
            var itemsCopy = new List<TreeNodeBase>(this.Items);
            this.Items.Clear();
            foreach (var item in itemsCopy)
            {
                item.Dispose();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the selection as a read-only list. When expandAndFilter is false, the result is
        /// a plain copy of SelectedItems in selection order and allowDuplicates has no effect. When
        /// it is true, folder nodes are replaced by their child files, a path already in the result
        /// is skipped unless allowDuplicates is set, and any path that exists neither as a file nor
        /// as a directory is dropped.
        /// </summary>
        protected IReadOnlyCollection<TreeNodeBase> GetSelectedEntries(bool allowDuplicates, bool expandAndFilter)
        {
            if (expandAndFilter == false)
            {
                return new List<TreeNodeBase>(this.SelectedItems).AsReadOnly();
            }

            // The stack is processed last-in-first-out, so for a selection [A, B], where B is a
            // folder holding b1 and b2, B is popped first and pushes b1 then b2, and the result
            // comes out as b2, b1, A.
            var source = new Stack<TreeNodeBase>(this.SelectedItems);
            var result = new List<TreeNodeBase>();

            // Process all nodes from the stack.
            while (source.Count > 0)
            {
                var nextItem = source.Pop();

                // Expand directory nodes.
                if (nextItem is FileSearchViewModel folderItem)
                {
                    // Each child is cast to FileItem by the foreach, so a child of another type
                    // throws InvalidCastException here.
                    foreach (FileItem childItem in folderItem.Items)
                    {
                        source.Push(childItem);
                    }
                    continue;
                }
                else if (nextItem is FileItem fileItem)
                {
                    // Duplicates are found by comparing FullPath with ordinal, case-sensitive
                    // equality in a linear scan of the result, so the cost grows with the square
                    // of the number of files.
                    if (allowDuplicates == false)
                    {
                        if (result.Any(item => item.FullPath == nextItem.FullPath))
                        {
                            continue;
                        }
                    }

                    // The disk is checked for each candidate, so paths that were deleted or
                    // renamed since being added do not reach callers such as the shell menu.
                    if (expandAndFilter == true && System.IO.File.Exists(fileItem.FullPath) == false && System.IO.Directory.Exists(fileItem.FullPath) == false)
                    {
                        continue;
                    }

                    result.Add(nextItem);
                }
            }
            return result.AsReadOnly();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Flattens Items one level deep: a file node adds its own path, and a folder node adds
        /// each child's path but not its own. Nodes of other types add nothing, and duplicate paths
        /// are kept.
        /// </summary>
        public List<string> GetAllPaths()
        {
            var result = new List<string>();
            foreach (var item in this.Items)
            {
                if (item is FileItem)
                {
                    result.Add(item.FullPath);
                }
                else if (item is FileSearchViewModel directoryItem)
                {
                    foreach (TreeNodeBase childItem in directoryItem.Items)
                    {
                        result.Add(childItem.FullPath);
                    }
                }
            }

            return result;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the status of every file node, including the children of folder nodes, by giving
        /// each a new ItemStatus built from null values.
        /// </summary>
        public void ResetStatuses()
        {
            foreach (var item in this.Items)
            {
                if (item is FileItem fileItem)
                {
                    fileItem.Status = new ItemStatus(null, default(ItemStatusKind?));
                }
                else if (item is FileSearchViewModel directoryItem)
                {
                    foreach (FileItem childItem in directoryItem.Items)
                    {
                        childItem.Status = new ItemStatus(null, default(ItemStatusKind?));
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets each file's NewFullPath back to its FullPath, so afterwards every planned path
        /// equals the current one.
        /// </summary>
        public void ResetNewPaths()
        {
            foreach (var item in this.Items)
            {
                if (item is FileItem fileItem)
                {
                    fileItem.NewFullPath = fileItem.FullPath;
                }
                else if (item is FileSearchViewModel directoryItem)
                {
                    foreach (FileItem childItem in directoryItem.Items)
                    {
                        childItem.NewFullPath = childItem.FullPath;
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Applies the new path to every matching node, so a file listed twice has both entries
        /// changed; when nothing matches, nothing happens.
        /// </summary>
        public void SetNewPathForPath(string path, string newFullPath)
        {
            this.FindItemsByPath(path).ForEach(foundItem => foundItem.NewFullPath = newFullPath);
        }

        /// <summary>
        /// Uses the same matching as SetNewPathForPath and assigns the same ItemStatus instance to
        /// each match.
        /// </summary>
        public void SetStatusForPath(string path, ItemStatus result)
        {
            this.FindItemsByPath(path).ForEach(foundItem => foundItem.Status = result);
        }

        // Items
        public List<TreeNodeBase> FindItemsByPath(string path)
        {

            // Collects the file nodes whose FullPath equals path. The comparison is case-sensitive
            // only when PathOptions.IsCaseSensitive is true; when it is false, "A.txt" matches
            // "a.txt". Folder nodes themselves are never matched, only their children.
            var result = new List<TreeNodeBase>();

            foreach (var item in this.Items)
            {
                if (item is FileItem fileItem)
                {
                    if (string.Equals(path, fileItem.FullPath, this.PathOptions.IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    {
                        result.Add(fileItem);
                    }
                }
                else if (item is FileSearchViewModel directoryItem)
                {
                    foreach (FileItem childItem in directoryItem.Items)
                    {
                        if (string.Equals(path, childItem.FullPath, this.PathOptions.IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                        {
                            result.Add(childItem);
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The message content is not read; any LayoutSaveMessage triggers a save.
        /// </summary>
        private void OnLayoutSaveMessage(object recipient, LayoutSaveMessage message)
        {
            this.SaveColumnLayout();
        }

        #endregion

        // Commands

        #region Methods

        private void AddFile()
        {
            // Opens a multi-select dialog with a single "*.*" filter; a null result adds nothing.
            var pathList = this.FileDialogService.OpenFiles(null, null, null, new List<FileFilter>() {
                    new FileFilter("All Files", new string[] { "*.*" }),
                }, null, true);

            if (pathList == null)
            {
                return;
            }

            foreach (var path in pathList)
            {
                // Each chosen path gets its own node from the factory and is appended to the end
                // of Items in the order the dialog returned.
                var fileMD = this.CreateFile();
                fileMD.FullPath = path;
                this.Items.Add(fileMD);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the chosen folder as a folder node created by CreateFolder, with only its path set.
        /// </summary>
        private void AddFileGroup()
        {
            var path = this.FileDialogService.SelectFolder(null, null);
            if (path == null)
            {
                return;
            }

            var info = this.CreateFolder();
            info.FullPath = path;
            this.Items.Add(info);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the chosen folder through CreateFile, so the folder path becomes a single file node
        /// rather than a folder node.
        /// </summary>
        private void AddFolder()
        {
            var path = this.FileDialogService.SelectFolder(null, null);
            if (path == null)
            {
                return;
            }

            var info = this.CreateFile();
            info.FullPath = path;
            this.Items.Add(info);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes one path per line: a file node gives its own path and a folder node gives each
        /// child's path. The clipboard is left untouched when nothing is selected.
        /// </summary>
        private void CopySelected()
        {
            if (this.SelectedItems.Count > 0)
            {
                // Use a copy list because the selection order is always wrong.
                var orderedSelection = new List<TreeNodeBase>(this.SelectedItems);
                var text = new StringBuilder();
                foreach (var item in orderedSelection)
                {
                    if (item is FileItem fileItem)
                    {
                        text.AppendLine(fileItem.FullPath);
                    }
                    else if (item is FileSearchViewModel directoryItem)
                    {
                        foreach (FileItem childItem in directoryItem.Items)
                        {
                            text.AppendLine(childItem.FullPath);
                        }
                    }
                }
                this.ClipboardService.SetText(text.ToString());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Asks for a target path, serializes Items into memory and then writes the file in one
        /// call, so a serializer failure writes nothing to disk. On success a NotificationMessage
        /// is broadcast; any failure is reported through the message service.
        /// </summary>
        private async Task ExportFileSetAsync()
        {
            // A null path skips everything below without any feedback.
            var path = this.FileDialogService.SaveFile(null, null, null, new List<FileFilter>() {
                new FileFilter("File Set", new string[] { "*.lbfs" }),
                new FileFilter("All Files", new string[] { "*.*" })
            }, null, null);
            try
            {
                if (path != null)
                {
                    // The StringWriter over a StringBuilder keeps the whole serialized text in
                    // memory until the write below.
                    var sb = new StringBuilder();
                    using (var writer = new StringWriter(sb))
                    {
                        await this.FileSetSerializer.SaveAsync(this.BuildSerializableEntries(), writer);
                    }

                    // WriteAllTextAsync creates or overwrites the file at path.
                    await File.WriteAllTextAsync(path, sb.ToString());

                    // The notification gets a "Success" string and a no-op action before it is
                    // sent to every registered recipient.
                    var message = new NotificationMessage() { Text = "File Set exported successfully!" };
                    message.Configure("Success");
                    message.Configure(() => { });
                    WeakReferenceMessenger.Default.Send<NotificationMessage>(message);
                }
            }
            catch (Exception e)
            {
                // A failure while showing the error is swallowed, so the command itself never
                // throws.
                try
                {
                    this.DialogService.ShowMessage(e.Message, "Error", DialogIcon.Alert, null, ResourceKeys.SecondaryKey);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles only a Point parameter, which is the location passed on to the shell menu. The
        /// selection is expanded and filtered to existing paths, and each path is wrapped as a
        /// FileInfo even when it names a directory. Errors are shown in a dialog.
        /// </summary>
        private void OpenShellContextMenu(object parameter)
        {
            try
            {
                switch (parameter)
                {
                    case System.Drawing.Point point:
                        {
                            if (this.ShellMenuService != null &&
                                this.SelectedItems.Count > 0)
                            {
                                // Without duplicates, a file selected both directly and through
                                // its folder is offered to the menu once.
                                var nodes = this.GetSelectedEntries(allowDuplicates: false, expandAndFilter: true);
                                var fsiList = new List<FileSystemInfo>();
                                foreach (var item in nodes)
                                {
                                    fsiList.Add(new FileInfo(item.FullPath));
                                }

                                this.ShellMenuService?.ShowContextMenu(fsiList, point);
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                try
                {
                    this.DialogService.ShowMessage(e.Message, "Error", DialogIcon.Alert, null, ResourceKeys.SecondaryKey);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Imports only when exactly one file is chosen; a null result or any other count leaves
        /// Items untouched. New nodes are appended after the existing ones, so importing the same
        /// set twice duplicates its entries.
        /// </summary>
        private async Task ImportFileSetAsync()
        {
            var path = this.FileDialogService.OpenFiles(null, null, null, new List<FileFilter>() {
                new FileFilter("File Set", new string[] { "*.lbfs" }),
                new FileFilter("All Files", new string[] { "*.*" })
            }, null, false);

            if (path?.Count == 1)
            {
                try
                {
                    List<SerializedEntry> itens;
                    // File.OpenText reads the file as UTF-8, and the reader is disposed before any
                    // node is created.
                    using (StreamReader reader = File.OpenText(path[0]))
                    {
                        itens = await this.FileSetSerializer.LoadAsync(reader);
                    }

                    // A null or empty entry list imports nothing and shows no message.
                    if (itens?.Count > 0)
                    {
                        foreach (var item in itens)
                        {
                            if (item is SerializedFileEntry fsi)
                            {
                                var fileItem = this.CreateFile();
                                // Stored paths are resolved against the folder of the set file: a
                                // set at sets/a.lbfs with the entry "photos/x.jpg" yields
                                // sets/photos/x.jpg, while Path.Combine uses a rooted stored path
                                // unchanged.
                                fileItem.FullPath = Path.Combine(Path.GetDirectoryName(path[0]), fsi.GetPath());
                                this.Items.Add(fileItem);
                            }
                            else if (item is SerializedFolderEntry settings)
                            {
                                var dir = this.CreateFolder();
                                dir.FullPath = Path.Combine(Path.GetDirectoryName(path[0]), settings.GetPath());
                                // Restores the folder settings that BuildSerializableEntries
                                // wrote, so an exported set keeps its folder filters when
                                // imported.
                                dir.SelectedFilterKind = settings.GetFilterKind();
                                dir.FilterText = settings.FilterText;
                                dir.SelectedKind = settings.GetKind();
                                dir.SelectedDepthKind = settings.GetDepthKind();
                                this.Items.Add(dir);
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    // As in export, a failure while showing the error is swallowed, so entries
                    // added before the exception stay in Items.
                    try
                    {
                        this.DialogService.ShowMessage(e.Message, "Error", DialogIcon.Alert, null, ResourceKeys.SecondaryKey);
                    }
                    catch(Exception)
                    {
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends the clipboard paths to Items in clipboard order; an empty or unreadable
        /// clipboard adds nothing.
        /// </summary>
        private async Task LoadPathsAsync()
        {
            var itens = await this.GetClipboardFiles();
            if (itens?.Count > 0)
            {
                itens.ForEach(this.AddItem);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prefers the clipboard's file-drop list. If that is null, it falls back to the clipboard
        /// text split on Environment.NewLine with empty lines dropped. It runs synchronously and
        /// returns an already completed task.
        /// </summary>
        private Task<List<FileItem>> GetClipboardFiles()
        {

            var files = new List<FileItem>();

            var list = this.ClipboardService.GetFileDropList();
            if (list == null)
            {
                // Try with 'new line' delimiters
                var str = this.ClipboardService.GetText();
                if (string.IsNullOrEmpty(str) == false)
                {
                    // Only the platform newline splits here, so where that is "\r\n", text
                    // separated by a bare '\n' stays a single path.
                    list = new List<string>(str.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                }
            }

            if (list != null && list.Count > 0)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var path = list[i].ToString();
                    if (string.IsNullOrEmpty(path) == false)
                    {
                        try
                        {
                            // If the factory or the path setter throws, that path is skipped and
                            // the remaining paths are still processed.
                            var file = this.CreateFile();
                            file.FullPath = path;
                            files.Add(file);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return Task.FromResult(files);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Accepts an IList of dropped entries or a string; any other parameter adds nothing. The
        /// ToString() of each non-empty entry becomes a file node appended to Items, and a failure
        /// on one entry skips only that entry.
        /// </summary>
        private void HandleDroppedItems(object parameter)
        {
            System.Collections.IList list = null;
            if (parameter is System.Collections.IList droppedList)
            {
                list = droppedList;
            }
            else if (parameter is string text)
            {
                // Splitting on either '\r' or '\n' and removing empty entries turns "a\r\nb\n"
                // into ["a", "b"].
                list = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            if (list != null && list.Count > 0)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var path = list[i].ToString();
                    if (string.IsNullOrEmpty(path) == false)
                    {
                        try
                        {
                            var file = this.CreateFile();
                            file.FullPath = path;
                            this.Items.Add(file);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used as the method group passed to ForEach in LoadPathsAsync.
        /// </summary>
        private void AddItem(FileItem file)
        {
            this.Items.Add(file);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resetting restores the defaults but does not persist them; the next LayoutSaveMessage
        /// does.
        /// </summary>
        private void ResetColumns()
        {
            this.ApplyDefaultColumnLayout();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the whole selection with the view's current selection. A null or non-list
        /// parameter leaves SelectedItems as it was, and entries that are not TreeNodeBase are
        /// skipped.
        /// </summary>
        private void HandleSelectedItemsChanged(object obj)
        {
            var selection = obj as System.Collections.IList; // A non-generic type is thrown from XAML, so we need to ensure casting.
            if (selection == null)
            {
                return;
            }

            // Clearing and then re-adding raises a collection-changed event for the reset and one
            // for each added node.
            this.SelectedItems.Clear();
            for (int i = 0; i < selection.Count; i++)
            {
                if (selection[i] is TreeNodeBase item)
                {
                    this.SelectedItems.Add(item);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call builds a new mover with a collection move strategy and moves the snapshot of
        /// the selection one position down in Items.
        /// </summary>
        private void MoveSelectedDown()
        {
            if (this.SelectedItems.Count > 0)
            {
                // Use a copy list because the selection order is always wrong.
                var orderedSelection = new List<TreeNodeBase>(this.SelectedItems);
                var mover = new PositionalMover<ObservableCollection<TreeNodeBase>, TreeNodeBase>(new CollectionMoveStrategy<ObservableCollection<TreeNodeBase>, TreeNodeBase>());
                mover.MoveItemsDown(this.Items, orderedSelection);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Same pattern as MoveSelectedDown, but moves the selected nodes to the end of Items.
        /// </summary>
        private void MoveSelectedToBottom()
        {
            if (this.SelectedItems.Count > 0)
            {
                // Use a copy list because the selection order is always wrong.
                var orderedSelection = new List<TreeNodeBase>(this.SelectedItems);
                var mover = new PositionalMover<ObservableCollection<TreeNodeBase>, TreeNodeBase>(new CollectionMoveStrategy<ObservableCollection<TreeNodeBase>, TreeNodeBase>());
                mover.MoveItemsToBottom(this.Items, orderedSelection);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Same pattern as MoveSelectedDown, but moves the selected nodes to the start of Items.
        /// </summary>
        private void MoveSelectedToTop()
        {
            if (this.SelectedItems.Count > 0)
            {
                // Use a copy list because the selection order is always wrong.
                var orderedSelection = new List<TreeNodeBase>(this.SelectedItems);
                var mover = new PositionalMover<ObservableCollection<TreeNodeBase>, TreeNodeBase>(new CollectionMoveStrategy<ObservableCollection<TreeNodeBase>, TreeNodeBase>());
                mover.MoveItemsToTop(this.Items, orderedSelection);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Same pattern as MoveSelectedDown, but moves the selected nodes one position up in Items.
        /// </summary>
        private void MoveSelectedUp()
        {
            if (this.SelectedItems.Count > 0)
            {
                // Use a copy list because the selection order is always wrong.
                var orderedSelection = new List<TreeNodeBase>(this.SelectedItems);
                var mover = new PositionalMover<ObservableCollection<TreeNodeBase>, TreeNodeBase>(new CollectionMoveStrategy<ObservableCollection<TreeNodeBase>, TreeNodeBase>());
                mover.MoveItemsUp(this.Items, orderedSelection);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Awaits the clipboard load directly, so any exception surfaces through the command's
        /// task.
        /// </summary>
        private async Task PasteItemsAsync()
        {
            await this.LoadPathsAsync();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Calls Refresh on each top-level node only; refreshing a folder node's children is left
        /// to that node's own Refresh.
        /// </summary>
        private void RefreshAll()
        {
            foreach (var item in this.Items)
            {
                item.Refresh();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when the selection is empty; a folder node in the selection is refreshed as
        /// a whole through its own Refresh.
        /// </summary>
        private void RefreshSelected()
        {
            if (this.SelectedItems.Count > 0)
            {
                var nodes = new List<TreeNodeBase>(this.SelectedItems); // Need to collect selected nodes for when they are removed from SelectedItems
                foreach (var node in nodes)
                {
                    node.Refresh();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Delegates to ClearItems, so every node is removed and then disposed.
        /// </summary>
        private void RemoveAll()
        {
            this.ClearItems();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each selected node is removed from Items and then disposed; a selected node that is not
        /// in Items is still disposed.
        /// </summary>
        private void RemoveSelected()
        {
            if (this.SelectedItems.Count > 0)
            {
                var nodes = new List<TreeNodeBase>(this.SelectedItems); // Need to collect selected nodes for when they are removed from SelectedItems
                foreach (var node in nodes)
                {
                    this.Items.Remove(node);
                    node.Dispose();
                }
            }
        }

        #endregion

    }
}
