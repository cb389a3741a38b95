using System;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Base of the models that are read from both XML and JSON.
    /// </summary>
    [Serializable]
    public class Model
    {
        [JsonProperty("id")]
        public virtual long Id { get; set; }

        /// <summary>
        /// Called after an XML read, to convert raw text fields.
        /// </summary>
        public virtual void AfterDeserialize()
        {
        }
    }

    public static class ModelExtensions
    {
        /// <summary>
        /// Converts raw XML text to <typeparamref name="T"/> (invariant culture) and hands it to
        /// <paramref name="set"/>; empty text sets nothing.
        /// </summary>
        public static void __xmlTo<T>(this Model model, Action<T> set, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                set((T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, text));
            }
        }
    }
}
