// Stand-in for the NativeShare plugin: there is no share sheet, so a share is logged and completes at once.
using System;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public Action OnSharingComplete;

    public void Share()
    {
        Debug.Log( "NativeShare: Share" );
        if( OnSharingComplete != null )
            OnSharingComplete();
    }
}
