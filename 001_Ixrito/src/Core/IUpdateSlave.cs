namespace Ixrito.Core
{
    /// <summary>
    /// An object updated by UpdateMaster instead of by an Update of its own.
    /// </summary>
    public interface IUpdateSlave
    {
        void SlaveUpdate();
        void SlaveFixedUpdate();
    }
}
