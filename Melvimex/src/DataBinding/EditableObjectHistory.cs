/*
 * Holds a list of property snapshots together with a position index and an updates flag; this
 * class only stores those values and does not act on them.
 */
using System.Collections.Generic;

namespace Melvimex.DataBinding
{
    internal class EditableObjectHistory : List<EditableObjectHistoryItem>
    {
        bool suspendUpdates;
        int currentIndex;

        public bool SuspendUpdates
        {
            get { return suspendUpdates; }
            set { suspendUpdates = value; }
        }

        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; }
        }

    }

}
