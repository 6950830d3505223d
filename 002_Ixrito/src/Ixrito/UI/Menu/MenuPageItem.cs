using System;
using UnityEngine;
using static Ixrito.Language.Texts;

namespace Ixrito.UI.Menu
{
    /// <summary>
    /// Marks a menu button as an item or a separator. Title is used only by separators.
    /// </summary>
    public class MenuPageItem : MonoBehaviour
    {
        public PAGE_ITEM Type;

        public TEXTS Title;
    }
}
