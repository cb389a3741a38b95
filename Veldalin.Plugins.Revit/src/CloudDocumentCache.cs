using CommunityToolkit.Diagnostics;

namespace Veldalin.Plugins;

/// <summary>
/// This is a process-wide in-memory map from file URL string to cloud document, shared across
/// threads through _lock.
/// </summary>
internal static class CloudDocumentCache
{
    private static readonly object _lock = new();
    private static readonly Dictionary<string, CloudDocument> _memCache = new();

    /// <summary>
    /// This returns a snapshot of the dictionary values taken under the lock.
    /// </summary>
    public static IEnumerable<CloudDocument> Values
    {
        get
        {
            lock (_lock)
            {
                return new List<CloudDocument>(_memCache.Values);
            }
        }
    }

    /// <summary>
    /// Add or update the specified document at the URL.
    /// </summary>
    /// <param name="url">The document url.</param>
    /// <param name="document">The document.</param>
    /// <returns>The cloned <see cref="CloudDocument"/> instance.</returns>
    public static CloudDocument AddOrUpdate(VeldalinFileUrl url, CloudDocument document)
    {
        // A null url turns into a null string and fails the guard below.
        return AddOrUpdate(url?.ToString(), document);
    }

    /// <summary>
    /// Add or update the specified document at the url.
    /// </summary>
    /// <param name="url">The document url.</param>
    /// <param name="document">The document.</param>
    /// <returns>The cloned <see cref="CloudDocument"/> instance.</returns>
    public static CloudDocument AddOrUpdate(string url, CloudDocument document)
    {
        // Empty or whitespace URLs and null documents throw before the cache is touched.
        Guard.IsNotNullOrWhiteSpace(url);
        Guard.IsNotNull(document);
        
        lock (_lock)
        {
            if (_memCache.ContainsKey(url))
            {
                // A duplicate URL replaces the stored instance; the last write wins.
                _memCache[url] = document;
            }
            else
            {
                _memCache.Add(url, document);
            }
        }

        // The same instance that was stored is returned, not a clone, so changes made by the
        // caller show up in the cache.
        return OnAddOrUpdate(document);
    }

    /// <summary>
    /// Removes the at the specified url in memory.
    /// </summary>
    /// <param name="url">The document url.</param>
    public static void Remove(string url)
    {
        // Blank URLs are ignored, and removing a URL that is not present does nothing.
        if (!string.IsNullOrWhiteSpace(url))
        {
            lock (_lock)
            {
                _memCache.Remove(url);
            }
        }
    }

    /// <summary>
    /// Attempts to fetch a document by the fileUrl.
    /// </summary>
    /// <param name="fileUrl">The file URL.</param>
    /// <param name="document">The document.</param>
    /// <returns>True if cached document was find, false otherwise.</returns>
    public static bool TryGetValue(VeldalinFileUrl fileUrl, out CloudDocument document)
    {
        return TryGetValue(fileUrl?.ToString(), out document);
    }

    /// <summary>
    /// Searches a document with the specified url.
    /// </summary>
    /// <param name="url">The file URL.</param>
    /// <param name="document">The document.</param>
    /// <returns>True if cached document was find, false otherwise.</returns>
    public static bool TryGetValue(string url, out CloudDocument document)
    {
        // Blank URLs always return false with a null document.
        if (!string.IsNullOrWhiteSpace(url))
        {
            lock (_lock)
            {
                if (_memCache.TryGetValue(url, out var value))
                {
                    // The cached instance is handed out directly, not a copy.
                    document = value;
                    return true;
                }
            }
        }

        document = null;
        return false;
    }

    private static CloudDocument OnAddOrUpdate(CloudDocument document)
    {
        return document;
    }
}
