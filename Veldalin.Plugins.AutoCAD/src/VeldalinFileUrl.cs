using CommunityToolkit.Diagnostics;

namespace Veldalin.Plugins;

/// <summary>
/// Helper class for working with Veldalin DocumentCreatedFile property (veldalin://)
/// </summary>
internal class VeldalinFileUrl
{
    private const string ClassicDocuments = "docs";
    private const string VeldalinScheme = "veldalin";
    private const string Version1 = "v1";

    /// <summary>
    /// Create an instance of VeldalinFileUrl from a string.
    /// </summary>
    /// <param name="url">Veldalin file string</param>
    private VeldalinFileUrl(string url)
    {
        Guard.IsNotNullOrWhiteSpace(url);

        // Throws UriFormatException for a string that is not an absolute URI. TryCreate catches
        // this.
        var uri = new Uri(url, UriKind.Absolute);

        ParseUri(uri);
    }

    /// <summary>
    /// Create an instance of VeldalinFileUrl from a URI
    /// </summary>
    /// <param name="uri">Veldalin file URI</param>
    private VeldalinFileUrl(Uri uri)
    {
        Guard.IsNotNull(uri);

        ParseUri(uri);
    }

    public long CompanyId { get; private set; }

    public long FileId { get; private set; }

    public string Filename { get; private set; } = null!;

    public long ProjectId { get; private set; }

    public string Tool { get; private set; } = null!;

    public string Version { get; private set; } = null!;

    /// <summary>
    /// Parse a Veldalin DocumentCreatedFile URI.
    /// </summary>
    /// <param name="uri">Veldalin DocumentCreatedFile URI</param>
    private void ParseUri(Uri uri)
    {
        try
        {
            // Rejects any scheme other than "veldalin". Guard throws, and the catch below logs and
            // rethrows.
            Guard.IsTrue(IsVeldalinUrl(uri));

            Tool = uri.Host;

            // The URI host selects the tool, and only "docs" is supported.
            if (Tool == ClassicDocuments)
            {
                ParseClassicDocumentsUri(uri);
            }
            else
            {
                throw new ArgumentException("Invalid Veldalin File URL", nameof(uri));
            }
        }
        catch (Exception ex)
        {
            PluginHost.Log.Debug(ex);
            throw;
        }
    }

    /// <summary>
    /// Parse a /docs/ Veldalin DocumentCreatedFile URI.
    /// </summary>
    /// <param name="uri">Veldalin DocumentCreatedFile URI</param>
    private void ParseClassicDocumentsUri(Uri uri)
    {
        // Empty segments are dropped, so doubled or trailing slashes do not change the index
        // positions.
        string[] segments = uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        Guard.IsGreaterThan(segments.Length, 0);

        Version = segments[0];

        if (Version == Version1)
        {
            ParseClassicDocumentsV1Segments(segments);
        }
        else
        {
            throw new ArgumentException("Invalid Veldalin File URL", nameof(uri));
        }
    }

    /// <summary>
    /// Parse a version 1 DocumentCreatedFile URI's segments.
    /// </summary>
    /// <param name="segments">Collection of file URI segments.</param>
    private void ParseClassicDocumentsV1Segments(string[] segments)
    {
        // Expects version, company, project, file id and escaped filename, for example
        // "/v1/12/34/56/plan.dwg".
        Guard.IsEqualTo(segments.Length, 5);

        // long.Parse throws on non-numeric ids, and TryCreate then returns false.
        CompanyId = long.Parse(segments[1]);
        ProjectId = long.Parse(segments[2]);
        FileId = long.Parse(segments[3]);
        Filename = Uri.UnescapeDataString(segments[4]);
    }

    /// <summary>
    /// Determine whether a URL is a valid Veldalin File URL
    /// </summary>
    /// <param name="url">URL String</param>
    /// <returns>True if the URL is a valid Veldalin File URL, otherwise false.</returns>
    public static bool IsVeldalinUrl(string url)
    {
        return !string.IsNullOrWhiteSpace(url) && Uri.TryCreate(url, UriKind.Absolute, out var uri) && IsVeldalinUrl(uri);
    }

    /// <summary>
    /// Determine whether a URI is a valid Veldalin File URI
    /// </summary>
    /// <param name="uri">URI</param>
    /// <returns>True if the URI is a valid Veldalin URI, otherwise false.</returns>
    public static bool IsVeldalinUrl(Uri uri)
    {
        // Uri lowercases the scheme, so a mixed-case scheme still matches.
        return uri.Scheme == VeldalinScheme;
    }

    /// <summary>
    /// Attempt to create a Veldalin file URL from a string.
    /// </summary>
    /// <param name="url">Veldalin file string</param>
    /// <param name="fileUrl">Veldalin file URL</param>
    /// <returns>True if the string is valid, and an instance of VeldalinFileUrl or false.</returns>
    public static bool TryCreate(string url, out VeldalinFileUrl? fileUrl)
    {
        try
        {
            fileUrl = new(url);
            return true;
        }
        catch
        {
            fileUrl = null;
            return false;
        }
    }

    /// <summary>
    /// Attempt to create a Veldalin file URL from a URI.
    /// </summary>
    /// <param name="uri">Veldalin file URI</param>
    /// <param name="fileUrl">Veldalin file URL</param>
    /// <returns>True if the URI is valid, and an instance of VeldalinFileUrl or false.</returns>
    public static bool TryCreate(Uri uri, out VeldalinFileUrl? fileUrl)
    {
        try
        {
            fileUrl = new(uri);
            return true;
        }
        catch
        {
            fileUrl = null;
            return false;
        }
    }

    /// <summary>
    /// String representation of an instance of VeldalinFileUrl.
    /// </summary>
    /// <returns>String representation of an instance of VeldalinFileUrl</returns>
    public override string ToString()
    {
        if (Tool == ClassicDocuments && Version == Version1)
        {
            // Filename is inserted unescaped, so a name with reserved characters may not
            // round-trip through parsing.
            return $"{VeldalinScheme}://{Tool}/{Version}/{CompanyId}/{ProjectId}/{FileId}/{Filename}";
        }

        // Any other tool or version has no string form.
        return string.Empty;
    }
}
