namespace Veldalin.Plugins.Navisworks
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [JsonObject(MemberSerialization = MemberSerialization.OptIn, MissingMemberHandling = MissingMemberHandling.Ignore, ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AutodeskMarkupValue
    {
        /// <summary>
        /// Leaves every member null or 0, with Type set to the enum's default value.
        /// </summary>
        public AutodeskMarkupValue()
        {
        }

        public AutodeskMarkupValue(BcfArrowMarkup arrow)
        {
            // An arrow is drawn from Start to End, so MinPoint, MaxPoint, Origin and Text stay
            // null.
            this.Color = arrow.Color.ToDoubleArray();
            this.End = arrow.EndPoint.ToDoubleArray();
            this.Start = arrow.StartPoint.ToDoubleArray();
            this.Thickness = arrow.Thickness;
            this.Type = MarkupType.RedlineArrow;
            this.Version = 1.0;
        }

        public AutodeskMarkupValue(BcfEllipseMarkup ellipse)
        {
            this.Color = ellipse.Color.ToDoubleArray();
            // An ellipse is given by the two corners of its bounding box, not by start and end
            // points.
            this.MaxPoint = ellipse.MaxPoint.ToDoubleArray();
            this.MinPoint = ellipse.MinPoint.ToDoubleArray();
            this.Thickness = ellipse.Thickness;
            this.Type = MarkupType.RedlineEllipse;
            this.Version = 1.0;
        }

        public AutodeskMarkupValue(BcfLineMarkup line)
        {
            this.Color = line.Color.ToDoubleArray();
            // A line fills the same members as an arrow, and only Type tells the two apart.
            this.End = line.EndPoint.ToDoubleArray();
            this.Start = line.StartPoint.ToDoubleArray();
            this.Thickness = line.Thickness;
            this.Type = MarkupType.RedlineLine;
            this.Version = 1.0;
        }

        public AutodeskMarkupValue(BcfTextMarkup text)
        {
            // Text markup has no thickness, so Thickness stays 0.
            this.Color = text.Color.ToDoubleArray();
            this.Origin = text.Origin.ToDoubleArray();
            this.Text = text.Text;
            this.Type = MarkupType.RedlineText;
            this.Version = 1.0;
        }

        [JsonProperty("Color")]
        public IEnumerable<double> Color { get; set; }

        [JsonProperty("End")]
        public IEnumerable<double> End { get; set; }

        [JsonProperty("MaxPoint")]
        public IEnumerable<double> MaxPoint { get; set; }

        [JsonProperty("MinPoint")]
        public IEnumerable<double> MinPoint { get; set; }

        [JsonProperty("Origin")]
        public IEnumerable<double> Origin { get; set; }

        [JsonProperty("Start")]
        public IEnumerable<double> Start { get; set; }

        [JsonProperty("Text")]
        public string Text { get; set; }

        [JsonProperty("Thickness")]
        public int Thickness { get; set; }

        [JsonProperty("Type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MarkupType Type { get; set; }

        [JsonProperty("Version")]
        public double Version { get; set; }
    }
}
