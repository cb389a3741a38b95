/*
 * Stores one session secret under a fixed target in the Windows Credential Manager through
 * P/Invoke into advapi32. The secret is written as UTF-16 bytes in a generic credential persisted
 * for the local machine, read back by decoding the same bytes, and deleted by target and type.
 * Reading wraps the native buffer in a CriticalCredentialHandle that is disposed at the end of the
 * method; writing allocates unmanaged strings and a blob buffer for the CREDENTIAL struct and
 * frees them in a finally block whether or not CredWrite succeeds.
 */
using System.Runtime.InteropServices;
using System.Text;
using Veldalin.Plugins.CredentialManager.Natives;

namespace Veldalin.Plugins.CredentialManager
{
    /// <summary>
    /// Values match the native CRED_TYPE constants that the Cred functions take.
    /// </summary>
    public enum CredentialType : uint
    {
        Generic = 1,
        DomainPassword = 2,
        DomainCertificate = 3,
        DomainVisiblePassword = 4,
    }

    /// <summary>The plug-in's session in the Windows Credential Manager (one generic credential).</summary>
    internal static class CredentialStore
    {
        private const string TargetName = "Veldalin.Plugins";

        public static Credential ReadCredential()
        {
            // Returns null both when no credential exists for the target and when the read fails
            // for any other reason.
            if (!Advapi32.CredRead(TargetName, CredentialType.Generic, 0, out var handle))
            {
                return null;
            }
            using var critical = new CriticalCredentialHandle(handle);
            var credential = critical.GetCredential();
            // The blob size is in bytes and UTF-16 uses two per character, so a 40-byte blob
            // decodes to a 20-character secret; an empty blob gives an empty string, not null.
            var password = credential.CredentialBlobSize > 0
                ? Encoding.Unicode.GetString(Copy(credential.CredentialBlob, (int)credential.CredentialBlobSize))
                : string.Empty;
            // PtrToStringUni copies the strings into managed memory before the handle is disposed
            // at the end of the method.
            return new Credential(credential.Type, Marshal.PtrToStringUni(credential.TargetName), Marshal.PtrToStringUni(credential.UserName), password);
        }

        public static void WriteCredential(string secret)
        {
            // Encoding.GetBytes throws on a null secret.
            var blob = Encoding.Unicode.GetBytes(secret);
            // Local-machine persistence keeps the secret for this user on this computer across
            // sign-out and reboot.
            var credential = new CREDENTIAL
            {
                Type = CredentialType.Generic,
                TargetName = Marshal.StringToCoTaskMemUni(TargetName),
                UserName = Marshal.StringToCoTaskMemUni(Environment.UserName),
                CredentialBlobSize = (uint)blob.Length,
                CredentialBlob = Marshal.AllocCoTaskMem(blob.Length),
                Persist = 2, // CRED_PERSIST_LOCAL_MACHINE
            };
            try
            {
                Marshal.Copy(blob, 0, credential.CredentialBlob, blob.Length);
                if (!Advapi32.CredWrite(ref credential, 0))
                {
                    // GetLastWin32Error returns the code CredWrite set, which works because its
                    // import has SetLastError true.
                    throw new InvalidOperationException($"CredWrite failed ({Marshal.GetLastWin32Error()}).");
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(credential.TargetName);
                Marshal.FreeCoTaskMem(credential.UserName);
                Marshal.FreeCoTaskMem(credential.CredentialBlob);
            }
        }

        /// <summary>
        /// CredDelete's result is discarded, so deleting a credential that does not exist does not
        /// raise an error.
        /// </summary>
        public static void DeleteCredential() => Advapi32.CredDelete(TargetName, CredentialType.Generic, 0);

        /// <summary>
        /// Copies the unmanaged blob into a new managed array so it can be decoded apart from the
        /// native buffer.
        /// </summary>
        private static byte[] Copy(IntPtr source, int length)
        {
            var bytes = new byte[length];
            Marshal.Copy(source, bytes, 0, length);
            return bytes;
        }
    }
}

namespace Veldalin.Plugins.CredentialManager.Natives
{
    /// <summary>
    /// Sequential layout mirrors the field order of the native CREDENTIALW; reordering the fields
    /// would make the native side read the wrong members.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CREDENTIAL
    {
        public uint Flags;
        public CredentialType Type;
        public IntPtr TargetName;
        public IntPtr Comment;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
        public uint CredentialBlobSize;
        public IntPtr CredentialBlob;
        public uint Persist;
        public uint AttributeCount;
        public IntPtr Attributes;
        public IntPtr TargetAlias;
        public IntPtr UserName;
    }

    internal static class Advapi32
    {
        /// <summary>
        /// On success the out pointer refers to a buffer the system allocated, which must be
        /// released with CredFree.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredRead(string target, CredentialType type, int reservedFlag, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredWrite(ref CREDENTIAL credential, uint flags);

        [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredDelete(string target, CredentialType type, int flags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern void CredFree(IntPtr buffer);
    }
}
