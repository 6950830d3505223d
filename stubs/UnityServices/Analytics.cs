// Stands in for the Unity Analytics service: custom events are printed.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent( string customEventName )
        {
            Debug.Log( "Analytics: " + customEventName );
        }
    }
}
