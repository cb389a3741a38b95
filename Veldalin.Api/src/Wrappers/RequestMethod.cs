namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// HTTP methods a request can use.
    /// </summary>
    public enum RequestMethod
    {
        Get,
        Post,
        Put,
        Patch,
        Delete,
    }
}
