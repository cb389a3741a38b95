/* Stand-in for the Windows Credential Manager (advapi32.dll's CredReadW, CredWriteW, CredDeleteW, CredFree), which
   only Windows has: the plug-ins keep their session there. Built as a shared library that Mono loads for
   "advapi32.dll" under the tests; each generic credential is a file in $VELDALIN_CREDENTIALS (else /tmp). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    uint32_t Flags;
    uint32_t Type;
    uint16_t *TargetName;
    uint16_t *Comment;
    uint64_t LastWritten;
    uint32_t CredentialBlobSize;
    uint8_t *CredentialBlob;
    uint32_t Persist;
    uint32_t AttributeCount;
    void *Attributes;
    uint16_t *TargetAlias;
    uint16_t *UserName;
} CREDENTIALW;

static size_t wide_length(const uint16_t *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

static uint16_t *wide_copy(const uint16_t *s)
{
    size_t bytes = (wide_length(s) + 1) * sizeof(uint16_t);
    uint16_t *copy = malloc(bytes);
    memcpy(copy, s ? s : (const uint16_t *)L"", s ? bytes : sizeof(uint16_t));
    return copy;
}

/* The file of a target: its UTF-16 name in hex, so any name makes a valid file name. */
static void credential_path(const uint16_t *target, uint32_t type, char *path, size_t size)
{
    const char *folder = getenv("VELDALIN_CREDENTIALS");
    int n = snprintf(path, size, "%s/credential-%u-", folder ? folder : "/tmp", type);
    for (size_t i = 0; i < wide_length(target) && n + 5 < (int)size; i++)
        n += snprintf(path + n, size - n, "%04x", target[i]);
}

int CredWriteW(const CREDENTIALW *credential, uint32_t flags)
{
    char path[1024], written[1040];
    credential_path(credential->TargetName, credential->Type, path, sizeof path);
    /* Written beside it, then renamed over it: a reader meanwhile finds the old credential whole, never a part. */
    snprintf(written, sizeof written, "%s.XXXXXX", path);
    int descriptor = mkstemp(written);
    FILE *file = descriptor < 0 ? NULL : fdopen(descriptor, "wb");
    if (!file)
        return 0;
    size_t user = wide_length(credential->UserName) * sizeof(uint16_t);
    fwrite(&user, sizeof user, 1, file);
    fwrite(credential->UserName, 1, user, file);
    fwrite(credential->CredentialBlob, 1, credential->CredentialBlobSize, file);
    return fclose(file) == 0 && rename(written, path) == 0;
}

int CredReadW(const uint16_t *target, uint32_t type, uint32_t flags, CREDENTIALW **credential)
{
    char path[1024];
    credential_path(target, type, path, sizeof path);
    FILE *file = fopen(path, "rb");
    if (!file)
        return 0;
    size_t user = 0;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fseek(file, 0, SEEK_SET);
    if (fread(&user, sizeof user, 1, file) != 1 || (long)(sizeof user + user) > size)
    {
        fclose(file);
        return 0;
    }
    CREDENTIALW *result = calloc(1, sizeof *result);
    result->Type = type;
    result->TargetName = wide_copy(target);
    result->UserName = calloc(user / sizeof(uint16_t) + 1, sizeof(uint16_t));
    result->CredentialBlobSize = (uint32_t)(size - sizeof user - user);
    result->CredentialBlob = malloc(result->CredentialBlobSize + 1);
    size_t read = fread(result->UserName, 1, user, file);
    read += fread(result->CredentialBlob, 1, result->CredentialBlobSize, file);
    fclose(file);
    *credential = result;
    return read == user + result->CredentialBlobSize;
}

int CredDeleteW(const uint16_t *target, uint32_t type, uint32_t flags)
{
    char path[1024];
    credential_path(target, type, path, sizeof path);
    return remove(path) == 0;
}

void CredFree(CREDENTIALW *credential)
{
    if (!credential)
        return;
    free(credential->TargetName);
    free(credential->UserName);
    free(credential->CredentialBlob);
    free(credential);
}
