namespace Ixrito.ResourceManagement
{
    /// <summary>
    /// A store that StoreManager starts with Go and waits on until IsReady.
    /// </summary>
    public interface IObjectStore
    {
        void Go();
        bool IsReady();
    }
}
