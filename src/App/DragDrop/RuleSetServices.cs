using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace App.DragDrop
{
    /// <summary>
    /// Creates the view model of a rule kind, or null for a kind it does not know.
    /// </summary>
    internal interface IRuleFactory
    {
        IRenameItem CreateRule(NamedProviderBase provider);
    }

    internal sealed class RuleFactory : IRuleFactory
    {
        public IRenameItem CreateRule(NamedProviderBase provider)
        {
            if (provider is NamedProvider named)
            {
                return new RenameRuleViewModel { Title = named.Name };
            }
            return null;
        }
    }

    /// <summary>
    /// Reads and writes a list as JSON.
    /// </summary>
    internal abstract class JsonListSerializer<T>
    {
        public async Task<List<T>> LoadAsync(TextReader reader)
        {
            return JsonSerializer.Deserialize<List<T>>(await reader.ReadToEndAsync());
        }

        public Task SaveAsync(List<T> items, TextWriter writer)
        {
            return writer.WriteAsync(JsonSerializer.Serialize(items));
        }
    }

    internal interface IRuleSetSerializer
    {
        Task<List<SourceItem>> LoadAsync(TextReader reader);

        Task SaveAsync(List<SourceItem> items, TextWriter writer);
    }

    /// <summary>
    /// The rule set file.
    /// </summary>
    internal sealed class RuleSetSerializer : JsonListSerializer<SourceItem>, IRuleSetSerializer
    {
    }
}
