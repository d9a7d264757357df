namespace ScintillaNET
{
    /// <summary>
    /// One entry of a StyleCollection.
    /// </summary>
    public class Style
    {
    }
}
