/*
 * Converts a BCF markup into a JSON-serializable redline collection of version 1. The markup's
 * arrows, ellipses, lines and text are each wrapped as a value, in that order. Only members marked
 * with JsonProperty are written.
 */
using Autodesk.Navisworks.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Veldalin.Plugins.Navisworks;

[JsonObject(MemberSerialization.OptIn,
    ItemNullValueHandling = NullValueHandling.Ignore,
    MissingMemberHandling = MissingMemberHandling.Ignore)]
public class AutodeskMarkup
{
    public AutodeskMarkup()
    {
        // NOOP
    }

    public AutodeskMarkup(BcfMarkup markup)
    {
        var lines = new List<AutodeskMarkupValue>();
        // Null shape lists are skipped, so a markup with no shapes yields an empty Values list
        // rather than null.
        if (markup.Arrows != null)
        {
            lines.AddRange(markup.Arrows.Select(arrow => new AutodeskMarkupValue(arrow)));
        }
        if (markup.Ellipses != null)
        {
            lines.AddRange(markup.Ellipses.Select(ellipse => new AutodeskMarkupValue(ellipse)));
        }
        if (markup.Lines != null)
        {
            lines.AddRange(markup.Lines.Select(line => new AutodeskMarkupValue(line)));
        }
        if (markup.Text != null)
        {
            lines.AddRange(markup.Text.Select(text => new AutodeskMarkupValue(text)));
        }
        
        Type = MarkupType.RedlineCollection;
        Values = lines;
        Version = 1;
    }
    
    [JsonProperty("Type"), JsonConverter(typeof(StringEnumConverter))]
    public MarkupType Type { get; set; }
    
    [JsonProperty("Values")]
    public IEnumerable<AutodeskMarkupValue> Values { get; set; }
    
    [JsonProperty("Version")]
    public double Version { get; set; }
}
