using System;
using CommunityToolkit.Diagnostics;
using Revit.Async;

namespace Veldalin.Plugins;

/// <summary>Parses and stores a Veldalin file url query string</summary>
internal class VeldalinFileUrl
{
    private const string ClassicDocuments = "docs";
    private const string VeldalinScheme = "veldalin";
    private const string Version1 = "v1";

    private VeldalinFileUrl(string url)
    {
        Guard.IsNotNullOrWhiteSpace(url, nameof(url));

        // A relative or malformed string throws here, before any parsing.
        var uri = new Uri(url, UriKind.Absolute);

        ParseUri(uri);
    }

    private VeldalinFileUrl(Uri uri)
    {
        Guard.IsNotNull(uri, nameof(uri));

        ParseUri(uri);
    }

    public long CompanyId { get; private set; }

    public long FileId { get; private set; }

    public string Filename { get; private set; }

    public long ProjectId { get; private set; }

    public string Tool { get; private set; }

    public string Version { get; private set; }

    private void ParseUri(Uri uri)
    {
        try
        {
            // Any scheme other than "veldalin" fails here, before Tool is assigned.
            Guard.IsTrue(IsVeldalinUrl(uri));

            Tool = uri.Host;

            // Case sensitive comparison.
            if (Tool == ClassicDocuments)
            {
                ParseClassicDocumentsUri(uri);
            }
            else
            {
                throw new ArgumentException($"Invalid Veldalin File URL", nameof(uri));
            }
        }
        catch (Exception e)
        {
            // Failures are logged at debug level, then rethrown with their original stack so
            // TryCreate can catch them.
            PluginHost.Log.Debug(e);
            throw;
        }
    }

    private void ParseClassicDocumentsUri(Uri uri)
    {
        // Dropping empty entries means doubled or trailing slashes add no segments, so the count
        // checked later stays exact.
        var segments = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);

        Guard.IsGreaterThan(segments.Length, 0);

        Version = segments[0];

        if (Version == Version1)
        {
            ParseClassicDocumentsV1Segments(segments);
        }
        else
        {
            throw new ArgumentException($"Invalid Veldalin File URL", nameof(uri));
        }
    }

    private void ParseClassicDocumentsV1Segments(string[] segments)
    {
        // Exactly version, company, project, file and name; extra or missing segments fail.
        Guard.IsEqualTo(segments.Length, 5);

        // Non-numeric or out-of-range ids make long.Parse throw, which fails the whole parse.
        CompanyId = long.Parse(segments[1]);

        ProjectId = long.Parse(segments[2]);

        FileId = long.Parse(segments[3]);

        // The name is stored unescaped, so %20 becomes a space.
        Filename = Uri.UnescapeDataString(segments[4]);
    }

    public static bool IsVeldalinUrl(string url)
    {
        return !string.IsNullOrWhiteSpace(url) &&
            Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
            IsVeldalinUrl(uri);
    }

    public static bool IsVeldalinUrl(Uri uri)
    {
        // Uri reports the scheme in lowercase, so an upper-case VELDALIN scheme also matches.
        return uri.Scheme == VeldalinScheme;
    }

    /// <summary>
    /// Any exception, including from null or blank input, becomes a false result with fileUrl null.
    /// </summary>
    public static bool TryCreate(string url, out VeldalinFileUrl fileUrl)
    {
        try
        {
            fileUrl = new VeldalinFileUrl(url);
            return true;
        }
        catch
        {
            fileUrl = null;
            return false;
        }
    }

    public static bool TryCreate(Uri uri, out VeldalinFileUrl fileUrl)
    {
        try
        {
            fileUrl = new VeldalinFileUrl(uri);
            return true;
        }
        catch
        {
            fileUrl = null;
            return false;
        }
    }

    public override string ToString()
    {
        if (Tool == ClassicDocuments && Version == Version1)
        {
            return $"{VeldalinScheme}://{Tool}/{Version}/{CompanyId}/{ProjectId}/{FileId}/{Filename}";
        }

        // Any other Tool and Version combination yields an empty string.
        return string.Empty;
    }
}
