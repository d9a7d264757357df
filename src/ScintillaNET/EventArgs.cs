/*
 * Data holders for editor event payloads, each with at most one settable property; none of them
 * derives from System.EventArgs.
 */
using System;

namespace ScintillaNET
{
    public class UpdateUIEventArgs
    {
    }

    public class CharAddedEventArgs
    {
        public char Char { get; set; }
    }

    public class InsertCheckEventArgs
    {
        public string Text { get; set; }
    }

    public class AutoCSelectionEventArgs
    {
        public string Text { get; set; }
    }
}
