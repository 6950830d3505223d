/*
 * Fixes GPGSync's type argument to SyncData, adding no members of its own.
 */
using Ixrito.GPG;
using Ixrito.Persistence;

public class GPGSyncData : GPGSync<SyncData>
{
}
