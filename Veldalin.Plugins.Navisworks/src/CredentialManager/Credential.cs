/*
 * Immutable record pairing a credential type and application name with a user name and password,
 * all set once through the constructor.
 */
namespace Veldalin.Plugins.CredentialManager
{
    public class Credential
    {
        public CredentialType CredentialType { get; }
        public string ApplicationName { get; }
        public string UserName { get; }
        public string Password { get; }

        public Credential(
            CredentialType credentialType,
            string applicationName,
            string userName,
            string password)
        {
            ApplicationName = applicationName;
            UserName = userName;
            Password = password;
            CredentialType = credentialType;
        }
    }
}
