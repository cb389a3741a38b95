/*
 * Owns a native pointer to a CREDENTIAL structure and frees it through Advapi32.CredFree when the
 * handle is released. GetCredential copies the structure out of unmanaged memory, but only while
 * the pointer is valid; the base class treats zero or -1 as invalid.
 */
using Microsoft.Win32.SafeHandles;
using Veldalin.Plugins.CredentialManager.Natives;
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Veldalin.Plugins.CredentialManager
{
    sealed class CriticalCredentialHandle : CriticalHandleZeroOrMinusOneIsInvalid
    {
        public CriticalCredentialHandle(IntPtr preexistingHandle)
        {
            SetHandle(preexistingHandle);
        }

        public CREDENTIAL GetCredential()
        {
            if (!IsInvalid)
            {
                // Get the Credential from the mem location
                return (CREDENTIAL)Marshal.PtrToStructure(handle, typeof(CREDENTIAL));
            }
            else
            {
                throw new InvalidOperationException("Invalid CriticalHandle!");
            }
        }

        protected override bool ReleaseHandle()
        {
            if (!IsInvalid)
            {
                // The handle is marked invalid after freeing, so a later release sees IsInvalid
                // and returns false instead of freeing again.
                Advapi32.CredFree(handle);
                SetHandleAsInvalid();
                return true;
            }
            return false;
        }
    }
}
