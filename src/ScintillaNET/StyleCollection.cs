namespace ScintillaNET
{
    public class StyleCollection
    {
        #region Fields

        /// <summary>
        /// The size is fixed at 256 entries, so valid indexes run from 0 to 255.
        /// </summary>
        Style[] styles = new Style[256];

        #endregion Fields

        #region Constructors

        public StyleCollection()
        {
            // Every slot gets its own Style up front, so a lookup never returns null.
            for (int i = 0; i < styles.Length; i++) {
                styles[i] = new Style();
            }
        }

        #endregion Constructors

        #region Properties

        public Style this[int index]
        {
            // There is no setter; an index outside 0–255 throws IndexOutOfRangeException.
            get { return styles[index]; }
        }

        #endregion Properties
    }
}
