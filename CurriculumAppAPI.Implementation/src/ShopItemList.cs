namespace CurriculumAppAPI.Implementation
{
    using System.Diagnostics;

    /// <summary>
    /// Class to house an array of ShopItem objects because
    /// MongoDB C# driver doesn't support arrays as an object
    /// returned from a query.
    /// </summary>
    internal class ShopItemList
    {
        /// <summary>
        /// Hidden from the debugger so the property shows the array only once.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ShopItem[] shopItemsField; // Backing field for property

        /// <summary>
        /// Constructor for this class
        /// </summary>
        public ShopItemList() { }

        /// <summary>
        /// An array of ShopItem objects
        /// </summary>
        public ShopItem[] ShopItems
        {
            // Returns the same array instance, so callers that change it change this list.
            get { return shopItemsField; }
            set { shopItemsField = value; }
        }
    }
}
