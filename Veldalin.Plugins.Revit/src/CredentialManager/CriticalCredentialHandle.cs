/*
 * Wraps a native credential pointer so that releasing the handle frees its buffer through
 * CredFree, and copies the pointed-to memory into a managed CREDENTIAL when asked.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Veldalin.Plugins.CredentialManager.Natives;

namespace Veldalin.Plugins.CredentialManager;

internal sealed class CriticalCredentialHandle : CriticalHandleZeroOrMinusOneIsInvalid
{
    #region Constructors

    public CriticalCredentialHandle(IntPtr preexistingHandle) => SetHandle(preexistingHandle);

    #endregion

    #region Methods

    public CREDENTIAL GetCredential()
    {
        // Zero and minus one both count as invalid, and reading either would dereference a bad
        // pointer.
        if (IsInvalid)
        {
            throw new InvalidOperationException("Invalid CriticalHandle!");
        }
        return Marshal.PtrToStructure<CREDENTIAL>(handle);
    }

    protected override bool ReleaseHandle()
    {
        if (IsInvalid)
        {
            return false;
        }
        Advapi32.CredFree(handle);
        SetHandleAsInvalid();
        return true;
    }

    #endregion
}
