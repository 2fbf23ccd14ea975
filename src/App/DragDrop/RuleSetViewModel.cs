/*
 * Holds the ordered list of rename rules a view binds to, and exposes commands that add, remove,
 * reorder, import and export them. New rules come from the injected rule factory, built either
 * from a provider in RuleChoices or from a SourceItem read by the serializer. Export turns the
 * current list back into SourceItems through GetRuleModels and hands them to the serializer. The
 * file dialog service picks paths, and the message service shows warnings when import or export
 * fails. A successful export is announced through the weak-reference messenger, and every command
 * is created on first access and cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.DragDrop
{
    internal sealed partial class RuleSetViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        protected readonly FileDialogService fileDialogs;

        protected readonly IRuleSetSerializer ruleSetSerializer;

        protected readonly IRuleFactory ruleFactory;

        protected readonly IMessageService messageBox;

        /// <summary>
        /// Starts as an empty collection, so Rules is non-null unless a caller assigns null through
        /// the setter.
        /// </summary>
        private ObservableCollection<IRenameItem> rules = new ObservableCollection<IRenameItem>();

        private ObservableCollection<NamedProviderBase> ruleChoices;

        private ICommand newRuleCommand;

        private ICommand importRuleSetCommand;

        private ICommand exportRuleSetCommand;

        private ICommand removeAllRulesCommand;

        private ICommand moveSelectedDownCommand;

        private ICommand moveSelectedToBottomCommand;

        private ICommand moveSelectedToTopCommand;

        private ICommand moveSelectedUpCommand;

        private ICommand removeRuleCommand;

        public RuleSetViewModel(FileDialogService fileDialogs, IMessageService messageBox, IRuleSetSerializer ruleSetSerializer, IRuleFactory ruleFactory)
        {
            // Each dependency is required; a null argument throws ArgumentNullException before
            // RuleChoices is built.
            this.fileDialogs = fileDialogs ?? throw new ArgumentNullException();
            this.ruleSetSerializer = ruleSetSerializer ?? throw new ArgumentNullException();
            this.ruleFactory = ruleFactory ?? throw new ArgumentNullException();
            this.messageBox = messageBox ?? throw new ArgumentNullException();
            // RuleChoices starts with a single NamedProvider; its entries are NamedProviderBase,
            // the same type NewRuleCommand takes as its parameter.
            RuleChoices = new ObservableCollection<NamedProviderBase>();
            RuleChoices.Add(new NamedProvider());
        }

        public ObservableCollection<NamedProviderBase> RuleChoices
        {
            get
            {
                return ruleChoices;
            }
            set
            {
                SetProperty(ref ruleChoices, value, StringDecoder.Decode(-1537756454));
            }
        }

        public ICommand NewRuleCommand
        {
            get
            {
                return newRuleCommand ?? (newRuleCommand = new RelayCommand<NamedProviderBase>(AddNewRule));
            }
        }

        public ICommand ImportRuleSetCommand
        {
            get
            {
                // FlowExceptionsToTaskScheduler means an exception escaping the async method is
                // not rethrown from Execute but stays on the returned task.
                return importRuleSetCommand ?? (importRuleSetCommand = new AsyncRelayCommand(ImportRuleSetAsync, AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler));
            }
        }

        public ICommand ExportRuleSetCommand
        {
            get
            {
                return exportRuleSetCommand ?? (exportRuleSetCommand = new AsyncRelayCommand(ExportRuleSetAsync, AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler));
            }
        }

        public ICommand RemoveAllRulesCommand
        {
            get
            {
                return removeAllRulesCommand ?? (removeAllRulesCommand = new RelayCommand(RemoveAllRules));
            }
        }

        public ObservableCollection<IRenameItem> Rules
        {
            get
            {
                return rules;
            }
            set
            {
                SetProperty(ref rules, value, StringDecoder.Decode(-1537756428));
            }
        }

        /// <summary>
        /// Converts each rule with ToModel in current list order, so export keeps the list's order;
        /// a null Rules yields an empty list instead of throwing.
        /// </summary>
        public List<SourceItem> GetRuleModels()
        {
            return Rules?.Select(rule => rule.ToModel()).ToList() ?? new List<SourceItem>();
        }

        /// <summary>
        /// Clearing an ObservableCollection raises a single Reset change rather than one removal
        /// per rule.
        /// </summary>
        public void ClearRules()
        {
            Rules.Clear();
        }

        public ICommand MoveSelectedDownCommand
        {
            get
            {
                return moveSelectedDownCommand ?? (moveSelectedDownCommand = new RelayCommand<IRenameItem>(MoveDown));
            }
        }

        public ICommand MoveSelectedToBottomCommand
        {
            get
            {
                return moveSelectedToBottomCommand ?? (moveSelectedToBottomCommand = new RelayCommand<IRenameItem>(MoveToBottom));
            }
        }

        public ICommand MoveSelectedToTopCommand
        {
            get
            {
                return moveSelectedToTopCommand ?? (moveSelectedToTopCommand = new RelayCommand<IRenameItem>(MoveToTop));
            }
        }

        public ICommand MoveSelectedUpCommand
        {
            get
            {
                return moveSelectedUpCommand ?? (moveSelectedUpCommand = new RelayCommand<IRenameItem>(MoveUp));
            }
        }

        public ICommand RemoveRuleCommand
        {
            get
            {
                return removeRuleCommand ?? (removeRuleCommand = new RelayCommand<IRenameItem>(RemoveRule));
            }
        }

        private void AddNewRule(NamedProviderBase provider)
        {
            // If the factory returns null, nothing is added; otherwise the rule is set expanded
            // and appended after the existing rules.
            var rule = ruleFactory.CreateRule(provider);
            if (rule != null)
            {
                rule.IsExpanded = true;
                Rules.Add(rule);
            }
        }

        private async Task ImportRuleSetAsync()
        {
            var paths = fileDialogs.OpenFiles(null, null, null, new List<FileFilter>
            {
                new FileFilter(StringDecoder.Decode(-1537756362), new string[1]
                {
                    StringDecoder.Decode(-1537756377)
                }), new FileFilter(StringDecoder.Decode(-1537764742), new string[1]
                {
                    StringDecoder.Decode(-1537765085)
                })
            }, null, false);
            // Continues only when exactly one path comes back: a null result gives null != 1 and
            // returns, and several paths also return without importing.
            if (paths?.Count != 1)
            {
                return;
            }
            List<SourceItem> models;
            // The reader is disposed as soon as LoadAsync completes, before any rules are built
            // from the models.
            using (var reader = File.OpenText(paths[0]))
            {
                models = await ruleSetSerializer.LoadAsync(reader);
            }
            // Rules are collected in a separate list and appended only after the loop, so Rules is
            // changed once loading has finished.
            List<IRenameItem> imported = new List<IRenameItem>();
            // A null or empty model list imports nothing, because models?.Count > 0 is false for
            // null.
            if (models?.Count > 0)
            {
                try
                {
                    foreach (var item in models)
                    {
                        // Imported rules are added after the existing ones, not in place of them;
                        // models for which the factory returns null are skipped.
                        var rule = ruleFactory.CreateRule(item.Provider);
                        if (rule != null)
                        {
                            rule.LoadModel(item);
                            imported.Add(rule);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // If a model fails partway, the rules built before it are still added below:
                    // with five models and the third throwing, the first two are imported and a
                    // warning shows the exception message.
                    try
                    {
                        // A failure to show the warning itself is swallowed, so the partial import
                        // still completes.
                        messageBox.ShowMessage(StringDecoder.Decode(-1537756532) + Environment.NewLine + exception.Message, StringDecoder.Decode(-1537756510), DialogIcon.Warning, null, ResourceKeys.SecondaryKey);
                    }
                    catch (Exception)
                    {
                    }
                }
                imported.ForEach(AddRule);
            }
        }

        private void AddRule(IRenameItem rule)
        {
            Rules.Add(rule);
        }

        /// <summary>
        /// Any failure in choosing, serializing, writing or announcing is reported as one warning;
        /// a failure of the message box itself is swallowed.
        /// </summary>
        private async Task ExportRuleSetAsync()
        {
            try
            {
                var path = fileDialogs.SaveFile(null, null, null, new List<FileFilter>
                {
                    new FileFilter(StringDecoder.Decode(-1537756362), new string[1]
                    {
                        StringDecoder.Decode(-1537756377)
                    }), new FileFilter(StringDecoder.Decode(-1537764742), new string[1]
                    {
                        StringDecoder.Decode(-1537765085)
                    })
                }, null, null);
                // A null path ends the export without writing anything or sending a notification.
                if (path != null)
                {
                    // Serializing into memory first means the file is written only after SaveAsync
                    // has finished, so a serializer exception leaves any existing file untouched.
                    var text = new StringBuilder();
                    using (var writer = new StringWriter(text))
                    {
                        await ruleSetSerializer.SaveAsync(GetRuleModels(), writer);
                    }
                    // WriteAllTextAsync creates the file or overwrites an existing one in full.
                    await File.WriteAllTextAsync(path, text.ToString());
                    var message = new NotificationMessage
                    {
                        Text = StringDecoder.Decode(-1537756376)
                    };
                    message.Configure(StringDecoder.Decode(-1537764789));
                    message.Configure(() => { });
                    // Sent through the default WeakReferenceMessenger; recipients registered for
                    // NotificationMessage receive it, and with none registered the send does
                    // nothing.
                    WeakReferenceMessenger.Default.Send(message);
                }
            }
            catch (Exception exception)
            {
                try
                {
                    messageBox.ShowMessage(StringDecoder.Decode(-1537756298) + Environment.NewLine + exception.Message, StringDecoder.Decode(-1537756524), DialogIcon.Warning, null, ResourceKeys.SecondaryKey);
                }
                catch (Exception)
                {
                }
            }
        }

        private void RemoveAllRules()
        {
            ClearRules();
        }

        /// <summary>
        /// A null parameter is ignored; a new mover with a collection strategy is built on each
        /// call and is given Rules itself rather than a copy.
        /// </summary>
        private void MoveDown(IRenameItem rule)
        {
            if (rule != null)
            {
                var mover = new PositionalMover<ObservableCollection<IRenameItem>, IRenameItem>(new CollectionMoveStrategy<ObservableCollection<IRenameItem>, IRenameItem>());
                mover.MoveItemDown(Rules, rule);
            }
        }

        private void MoveToBottom(IRenameItem rule)
        {
            if (rule != null)
            {
                var mover = new PositionalMover<ObservableCollection<IRenameItem>, IRenameItem>(new CollectionMoveStrategy<ObservableCollection<IRenameItem>, IRenameItem>());
                mover.MoveItemToBottom(Rules, rule);
            }
        }

        private void MoveToTop(IRenameItem rule)
        {
            if (rule != null)
            {
                var mover = new PositionalMover<ObservableCollection<IRenameItem>, IRenameItem>(new CollectionMoveStrategy<ObservableCollection<IRenameItem>, IRenameItem>());
                mover.MoveItemToTop(Rules, rule);
            }
        }

        private void MoveUp(IRenameItem rule)
        {
            if (rule != null)
            {
                var mover = new PositionalMover<ObservableCollection<IRenameItem>, IRenameItem>(new CollectionMoveStrategy<ObservableCollection<IRenameItem>, IRenameItem>());
                mover.MoveItemUp(Rules, rule);
            }
        }

        /// <summary>
        /// The Contains check makes removing a rule that isn't in the list a no-op; Remove takes
        /// out only the first matching occurrence.
        /// </summary>
        private void RemoveRule(IRenameItem rule)
        {
            if (rule != null && Rules.Contains(rule))
            {
                Rules.Remove(rule);
            }
        }
    }
}
