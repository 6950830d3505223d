using System.IO;

namespace Ixrito.Persistence
{
    /// <summary>
    /// An item of the save file, written and read back in place and compared by value.
    /// </summary>
    public interface IPersistentItem<T>
    {
        string GetID();
        void Load( BinaryReader br );
        void Save( BinaryWriter bw );
        bool IsEqual( T other );
        void Replace( T other );
    }
}
