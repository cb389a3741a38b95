namespace Veldalin.Plugins.CredentialManager;

/// <summary>
/// Represents a credential with a credential type, application name, username, and password.
/// </summary>
public class Credential
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Credential" /> class.
    /// </summary>
    /// <param name="credentialType">The type of the credential.</param>
    /// <param name="applicationName">The name of the application associated with the credential.</param>
    /// <param name="userName">The username associated with the credential.</param>
    /// <param name="password">The password of the credential.</param>
    public Credential(CredentialType credentialType, string applicationName, string userName, string password)
    {
        // All properties are get-only, so a credential cannot change after construction. The
        // arguments are stored without any null or empty checks, and the password is kept as an
        // ordinary string for the whole life of the object.
        ApplicationName = applicationName;
        UserName = userName;
        Password = password;
        CredentialType = credentialType;
    }

    /// <summary>
    /// Gets the type of the credential.
    /// </summary>
    /// <value>The type of the credential.</value>
    public CredentialType CredentialType { get; }

    /// <summary>
    /// Gets the name of the application associated with this credential.
    /// </summary>
    /// <value>The name of the application.</value>
    public string ApplicationName { get; }

    /// <summary>
    /// Gets the username associated with the credential.
    /// </summary>
    /// <value>The username.</value>
    public string UserName { get; }

    /// <summary>
    /// Gets the password of the credential.
    /// </summary>
    /// <value>The password.</value>
    public string Password { get; }
}
