/*
 * Holds the editable settings of one rename rule for a WPF view: which part of a path it acts on,
 * where its span starts and stops, and whether it inserts text or a numbered sequence. Every
 * property stores its value through SetProperty, so bound controls receive change notifications.
 * The choice dictionaries map each selectable value to its display label, and the view stores the
 * chosen key in the matching Selected property. Changing the start location, stop location or type
 * also recomputes the Show flags, which tell the view which group of extra settings to display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using App.DragDrop;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeldaviaNG.Shared.Core;

internal sealed partial class RenameRuleViewModel : ObservableObject, IRenameItem, INotifyPropertyChanged
{
    /// <summary>
    /// A rule starts out enabled; isExpanded and the other bool fields start out false.
    /// </summary>
    private bool isEnabled = true;
    private string? title;
    private bool isExpanded;
    private ICommand? enableRuleCommand;
    private ICommand? disableRuleCommand;
    /// <summary>
    /// The choice dictionaries and their selections are filled in the constructor, so they hold
    /// values from then on even though nothing sets them here.
    /// </summary>
    private Dictionary<PathPart, string> partChoices;
    private PathPart selectedParts;
    private Dictionary<Type, string> locationChoices;
    private Type? selectedStartLocation;
    private bool showStartBeginningLocationSettings;
    private bool showStartEndLocationSettings;
    private bool showStartPositionLocationSettings;
    /// <summary>
    /// Nullable numbers stay null until a value is entered, which keeps "not set" apart from zero.
    /// </summary>
    private int? startPosition;
    private bool isStartPositionFromTheRight;
    private Dictionary<Type, string> typeChoices;
    private Type? selectedStopLocation;
    private bool showStopBeginningLocationSettings;
    private bool showStopEndLocationSettings;
    private bool showStopPositionLocationSettings;
    private int? stopPosition;
    private bool isStopPositionFromTheRight;
    private Type? selectedType;
    private bool showTextTypeSettings;
    private string? textValue;
    private bool showSequenceTypeSettings;
    private int? startAt;
    private int? stepBy;
    private int? padding;
    private bool perFolder;

    /// <summary>
    /// The choices are filled before the selections are set. Each selection starts at null and goes
    /// to a different value, so its setter sees a change and computes the Show flags. A new rule
    /// therefore begins with ShowStartBeginningLocationSettings, ShowStopEndLocationSettings and
    /// ShowTextTypeSettings true, and the other Show flags false.
    /// </summary>
    public RenameRuleViewModel()
    {
        PartChoices = new Dictionary<PathPart, string>();
        PartChoices.Add(PathPart.Directory, Common.Directory);
        PartChoices.Add(PathPart.Name, Common.Name);
        PartChoices.Add(PathPart.Extension, Common.Extension);
        PartChoices.Add(PathPart.DirectoryAndName, Common.DirectoryAndName);
        PartChoices.Add(PathPart.NameAndExtension, Common.NameAndExtension);
        PartChoices.Add(PathPart.DirectoryAndNameAndExtension, Common.DirectoryAndNameAndExtension);
        SelectedParts = PathPart.Name;

        TypeChoices = new Dictionary<Type, string>();
        TypeChoices.Add(typeof(TextType), Common.Text);
        TypeChoices.Add(typeof(SequenceType), Common.Sequence);
        SelectedType = typeof(TextType);

        LocationChoices = new Dictionary<Type, string>();
        LocationChoices.Add(typeof(BeginningLocation), Common.Beginning);
        LocationChoices.Add(typeof(EndLocation), Common.End);
        LocationChoices.Add(typeof(PositionLocation), Common.Position);
        // Start and stop share LocationChoices but keep separate selections: the start defaults to
        // the beginning and the stop to the end.
        SelectedStartLocation = typeof(BeginningLocation);
        SelectedStopLocation = typeof(EndLocation);
    }

    public string? Title
    {
        get
        {
            return title;
        }
        set
        {
            SetProperty(ref title, value);
        }
    }

    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            SetProperty(ref isEnabled, value);
        }
    }

    public bool IsExpanded
    {
        get
        {
            return isExpanded;
        }
        set
        {
            SetProperty(ref isExpanded, value);
        }
    }

    public ICommand EnableRuleCommand
    {
        get
        {
            // The command is built on first read and cached in the field, so every binding gets
            // the same RelayCommand instance, which calls EnableRule.
            return enableRuleCommand ?? (enableRuleCommand = new RelayCommand(EnableRule));
        }
    }

    public ICommand DisableRuleCommand
    {
        get
        {
            // Built once and cached like EnableRuleCommand, but this one calls DisableRule.
            return disableRuleCommand ?? (disableRuleCommand = new RelayCommand(DisableRule));
        }
    }

    /// <summary>
    /// Replacing a choice dictionary doesn't change SelectedParts or the other selections, so a
    /// selection may end up naming a key that is no longer offered.
    /// </summary>
    public Dictionary<PathPart, string> PartChoices
    {
        get
        {
            return partChoices;
        }
        set
        {
            SetProperty(ref partChoices, value);
        }
    }

    public PathPart SelectedParts
    {
        get
        {
            return selectedParts;
        }
        set
        {
            SetProperty(ref selectedParts, value);
        }
    }

    public Dictionary<Type, string> LocationChoices
    {
        get
        {
            return locationChoices;
        }
        set
        {
            SetProperty(ref locationChoices, value);
        }
    }

    public Type? SelectedStartLocation
    {
        get
        {
            return selectedStartLocation;
        }
        set
        {
            // SetProperty returns true only when the value actually changes. Assigning the current
            // location again leaves the Show flags untouched.
            if (SetProperty(ref selectedStartLocation, value))
            {
                // Each flag compares against one location type, so at most one of the three is
                // true. If the value is null or a type not in LocationChoices, all three are
                // false.
                ShowStartBeginningLocationSettings = selectedStartLocation == typeof(BeginningLocation);
                ShowStartEndLocationSettings = selectedStartLocation == typeof(EndLocation);
                ShowStartPositionLocationSettings = selectedStartLocation == typeof(PositionLocation);
            }
        }
    }

    public bool ShowStartBeginningLocationSettings
    {
        get
        {
            return showStartBeginningLocationSettings;
        }
        set
        {
            SetProperty(ref showStartBeginningLocationSettings, value);
        }
    }

    public bool ShowStartEndLocationSettings
    {
        get
        {
            return showStartEndLocationSettings;
        }
        set
        {
            SetProperty(ref showStartEndLocationSettings, value);
        }
    }

    public bool ShowStartPositionLocationSettings
    {
        get
        {
            return showStartPositionLocationSettings;
        }
        set
        {
            SetProperty(ref showStartPositionLocationSettings, value);
        }
    }

    public int? StartPosition
    {
        get
        {
            return startPosition;
        }
        set
        {
            SetProperty(ref startPosition, value);
        }
    }

    public bool IsStartPositionFromTheRight
    {
        get
        {
            return isStartPositionFromTheRight;
        }
        set
        {
            SetProperty(ref isStartPositionFromTheRight, value);
        }
    }

    /// <summary>
    /// Behaves like SelectedStartLocation but updates the Stop group of Show flags, so the start
    /// and stop settings panels switch independently.
    /// </summary>
    public Type? SelectedStopLocation
    {
        get
        {
            return selectedStopLocation;
        }
        set
        {
            if (SetProperty(ref selectedStopLocation, value))
            {
                ShowStopBeginningLocationSettings = selectedStopLocation == typeof(BeginningLocation);
                ShowStopEndLocationSettings = selectedStopLocation == typeof(EndLocation);
                ShowStopPositionLocationSettings = selectedStopLocation == typeof(PositionLocation);
            }
        }
    }

    /// <summary>
    /// The Show flags have public setters, so a binding can change one directly. The next real
    /// change of SelectedStopLocation overwrites all three again.
    /// </summary>
    public bool ShowStopBeginningLocationSettings
    {
        get
        {
            return showStopBeginningLocationSettings;
        }
        set
        {
            SetProperty(ref showStopBeginningLocationSettings, value);
        }
    }

    public bool ShowStopEndLocationSettings
    {
        get
        {
            return showStopEndLocationSettings;
        }
        set
        {
            SetProperty(ref showStopEndLocationSettings, value);
        }
    }

    public bool ShowStopPositionLocationSettings
    {
        get
        {
            return showStopPositionLocationSettings;
        }
        set
        {
            SetProperty(ref showStopPositionLocationSettings, value);
        }
    }

    /// <summary>
    /// Read together with IsStopPositionFromTheRight. Neither value is cleared when another stop
    /// location is chosen, so earlier input is still there if the user switches back.
    /// </summary>
    public int? StopPosition
    {
        get
        {
            return stopPosition;
        }
        set
        {
            SetProperty(ref stopPosition, value);
        }
    }

    public bool IsStopPositionFromTheRight
    {
        get
        {
            return isStopPositionFromTheRight;
        }
        set
        {
            SetProperty(ref isStopPositionFromTheRight, value);
        }
    }

    public Dictionary<Type, string> TypeChoices
    {
        get
        {
            return typeChoices;
        }
        set
        {
            SetProperty(ref typeChoices, value);
        }
    }

    public Type? SelectedType
    {
        get
        {
            return selectedType;
        }
        set
        {
            // Works like the location setters with two flags. Choosing SequenceType sets
            // ShowSequenceTypeSettings true and ShowTextTypeSettings false; a null type sets both
            // false.
            if (SetProperty(ref selectedType, value))
            {
                ShowTextTypeSettings = selectedType == typeof(TextType);
                ShowSequenceTypeSettings = selectedType == typeof(SequenceType);
            }
        }
    }

    public bool ShowTextTypeSettings
    {
        get
        {
            return showTextTypeSettings;
        }
        set
        {
            SetProperty(ref showTextTypeSettings, value);
        }
    }

    /// <summary>
    /// Kept when the type changes away from TextType, like the sequence values are when it changes
    /// away from SequenceType.
    /// </summary>
    public string? TextValue
    {
        get
        {
            return textValue;
        }
        set
        {
            SetProperty(ref textValue, value);
        }
    }

    public bool ShowSequenceTypeSettings
    {
        get
        {
            return showSequenceTypeSettings;
        }
        set
        {
            SetProperty(ref showSequenceTypeSettings, value);
        }
    }

    /// <summary>
    /// StartAt, StepBy and Padding are stored as entered, with no range check here, so negative or
    /// null values reach whatever reads them.
    /// </summary>
    public int? StartAt
    {
        get
        {
            return startAt;
        }
        set
        {
            SetProperty(ref startAt, value);
        }
    }

    public int? StepBy
    {
        get
        {
            return stepBy;
        }
        set
        {
            SetProperty(ref stepBy, value);
        }
    }

    public int? Padding
    {
        get
        {
            return padding;
        }
        set
        {
            SetProperty(ref padding, value);
        }
    }

    /// <summary>
    /// Stored independently of SelectedType, so its value persists while the text type is selected.
    /// </summary>
    public bool PerFolder
    {
        get
        {
            return perFolder;
        }
        set
        {
            SetProperty(ref perFolder, value);
        }
    }
}
