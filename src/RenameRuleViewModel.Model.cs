/*
 * Converts between the rule editor's fields and an EnabledPolicy model. ToModel builds a new model
 * from the current fields, and LoadModel copies a model's settings back into them. Locations and
 * the value kind are held as Type values, which CreateLocation turns back into objects.
 */
using System;

internal sealed partial class RenameRuleViewModel
{
    private void EnableRule()
    {
        IsEnabled = true;
    }

    private void DisableRule()
    {
        IsEnabled = false;
    }

    public SourceItem ToModel()
    {
        // Any Type other than SequenceType, null included, gives a TextType, so only the chosen
        // kind's fields reach the model.
        PolicyContext context = SelectedType == typeof(SequenceType)
            ? new SequenceType { StartAt = StartAt, StepBy = StepBy, Padding = Padding, PerFolder = PerFolder }
            : new TextType { Text = TextValue };
        return new EnabledPolicy
        {
            IsEnabled = IsEnabled,
            Parts = SelectedParts,
            Start = CreateLocation(SelectedStartLocation, StartPosition, IsStartPositionFromTheRight),
            Stop = CreateLocation(SelectedStopLocation, StopPosition, IsStopPositionFromTheRight),
            Context = context
        };
    }

    public void LoadModel(SourceItem item)
    {
        IPolicy policy = (IPolicy)item;
        IsEnabled = item.IsEnabled;
        SelectedParts = policy.Parts;
        SelectedStartLocation = policy.Start.GetType();
        SelectedStopLocation = policy.Stop.GetType();
        SelectedType = policy.Context.GetType();
        // Position, text and sequence fields change only when the loaded model uses that kind, so
        // the others keep their earlier values.
        if (policy.Start is PositionLocation start)
        {
            StartPosition = start.Position;
            IsStartPositionFromTheRight = start.IsFromTheRight;
        }
        if (policy.Stop is PositionLocation stop)
        {
            StopPosition = stop.Position;
            IsStopPositionFromTheRight = stop.IsFromTheRight;
        }
        if (policy.Context is TextType text)
        {
            TextValue = text.Text;
        }
        if (policy.Context is SequenceType sequence)
        {
            StartAt = sequence.StartAt;
            StepBy = sequence.StepBy;
            Padding = sequence.Padding;
            PerFolder = sequence.PerFolder;
        }
    }

    /// <summary>
    /// A null or unknown Type falls back to BeginningLocation; position and side are stored only
    /// for PositionLocation.
    /// </summary>
    private static PolicyEntry CreateLocation(Type? location, int? position, bool isFromTheRight)
    {
        if (location == typeof(PositionLocation))
            return new PositionLocation { Position = position, IsFromTheRight = isFromTheRight };
        if (location == typeof(EndLocation))
            return new EndLocation();
        return new BeginningLocation();
    }
}
