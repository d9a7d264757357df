namespace ScintillaNET
{
    public class IndicatorCollection
    {
        #region Fields

        /// <summary>
        /// The size is fixed at 32 slots, so valid indexes run from 0 to 31.
        /// </summary>
        Indicator[] indicators = new Indicator[32];

        #endregion Fields

        #region Constructors

        public IndicatorCollection()
        {
            // Every slot gets its own new Indicator, so the indexer never returns null.
            for (int i = 0; i < indicators.Length; i++) {
                indicators[i] = new Indicator();
            }
        }

        #endregion Constructors

        #region Properties

        public Indicator this[int index]
        {
            // Read-only access: an index outside 0–31 throws IndexOutOfRangeException from the
            // array.
            get { return indicators[index]; }
        }

        #endregion Properties
    }
}
