using System;

namespace Melvimex.DataBinding
{
    /// <summary>
    /// Supports Undo/Redo tracking.
    /// </summary>
    public interface INotifyCanUndoRedo
    {
        /// <summary>
        /// Raised when the object's ability to undo or redo has changed.
        /// </summary>
        event EventHandler CanUndoRedoChanged;

        /// <summary>
        /// Raises the CanUndoRedoChanged event for this instance.
        /// </summary>
        void OnCanUndoRedoChanged(EventArgs e);
    }
}
