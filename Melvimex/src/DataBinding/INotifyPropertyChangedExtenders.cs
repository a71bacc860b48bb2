namespace Melvimex.DataBinding
{
	using System;
    using System.ComponentModel;
    using System.Collections.Generic;
	using System.Diagnostics;
	
	public static class INotifyPropertyChangedExtenders
    {
        /// <summary>
        /// Holds a strong reference to every object under edit until EndEdit or CancelEdit. Lookup
        /// uses the object's Equals and GetHashCode, so two equal objects share one entry.
        /// </summary>
        static Dictionary<object, EditableObjectHistory> objectBag
            = new Dictionary<object, EditableObjectHistory>();

        #region Apply Change History
        /// <summary>
        /// void BeginEdit() -> Adds history of object, and signs event handler to save state of object after every apply
        /// </summary>
        /// <param name="obj"></param>
        public static void BeginEdit(this INotifyPropertyChanged obj)
        {
            // Removing first keeps one subscription when BeginEdit is called again.
            obj.PropertyChanged -= new PropertyChangedEventHandler(obj_PropertyChanged);
            obj.PropertyChanged += new PropertyChangedEventHandler(obj_PropertyChanged);
            EditableObjectHistory history = new EditableObjectHistory();
            // Entry 0 is the baseline. Undo never moves below it, and CancelEdit restores it.
            history.Add(new EditableObjectHistoryItem(obj));
            objectBag[obj] = history;
		}

		/// <summary>
		/// void EndEdit() -> Removes history of object
		/// </summary>
		/// <param name="obj"></param>
		public static void EndEdit(this INotifyPropertyChanged obj)
        {
            if (objectBag.ContainsKey(obj))
            {
                // A new delegate for the same static method compares equal, so this removes the
                // existing subscription.
                obj.PropertyChanged -= new PropertyChangedEventHandler(obj_PropertyChanged);
                objectBag.Remove(obj);
            }
        }

		/// <summary>
		///  void CancelEdit() -> sets values back to first object state 
		/// </summary>
		/// <param name="obj"></param>
		public static void CancelEdit(this INotifyPropertyChanged obj)
        {
            if (objectBag.ContainsKey(obj))
            {
                // Unsubscribe before restoring, otherwise each SetValue below would be recorded as
                // a new history entry while the object is still in the bag.
                obj.PropertyChanged -= new PropertyChangedEventHandler(obj_PropertyChanged);
                EditableObjectHistory history = objectBag[obj];
                //retrieve the first item in the history bag
                EditableObjectHistoryItem firstHistoryItem = history[0];
                //Revert value of each property
                foreach (var key in firstHistoryItem.PropertyBag.Keys)
                {
                    key.SetValue(obj, firstHistoryItem.PropertyBag[key], null);
                }
                objectBag.Remove(obj);
            }
        }

		/// <summary>
		/// INotifyPropertyChanged Extension Undo
		/// </summary>
		public static void Undo(this INotifyPropertyChanged obj)
		{
			if (!objectBag.ContainsKey(obj)) return;

			EditableObjectHistory history = objectBag[obj];
			if (history.CurrentIndex > 0)
			{
				// Stops obj_PropertyChanged from recording the restoring sets. Without it, they
				// would become new entries and truncate the redo steps.
				history.SuspendUpdates = true;

				//moving backward one step
				history.CurrentIndex -= 1;

				//retrieve the history item of the current index
				EditableObjectHistoryItem historyItem = history[history.CurrentIndex];

				//revert value of each changed properties
				foreach (var key in historyItem.PropertyBag.Keys)
				{
					key.SetValue(obj, historyItem.PropertyBag[key], null);
				}

				history.SuspendUpdates = false;


				// With only the baseline entry, the CanUndo/CanRedo state cannot have changed, so
				// no event is raised.
				if (history.Count > 1)
				{
					INotifyCanUndoRedo canUndoRedoChangedProvider = obj as INotifyCanUndoRedo;
					if (canUndoRedoChangedProvider != null)
					{
						canUndoRedoChangedProvider.OnCanUndoRedoChanged(EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// INotifyPropertyChanged Extension Redo
		/// </summary>
		public static void Redo(this INotifyPropertyChanged obj)
		{
			if (!objectBag.ContainsKey(obj)) return;

			EditableObjectHistory history = objectBag[obj];
			// The last entry is the newest state, so redo stops there.
			if (history.CurrentIndex < history.Count - 1)
			{
				history.SuspendUpdates = true;

				//moving one step forward
				history.CurrentIndex += 1;

				//retrieve the history item of the current index
				EditableObjectHistoryItem historyItem = history[history.CurrentIndex];

				//revert value of each changed properties
				foreach (var key in historyItem.PropertyBag.Keys)
				{
					key.SetValue(obj, historyItem.PropertyBag[key], null);
				}

				history.SuspendUpdates = false;


				if (history.Count > 1)
				{
					INotifyCanUndoRedo canUndoRedoChangedProvider = obj as INotifyCanUndoRedo;
					if (canUndoRedoChangedProvider != null)
					{
						canUndoRedoChangedProvider.OnCanUndoRedoChanged(EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// INotifyPropertyChanged Extension CanRedo -> Can Move forward in change history list?
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static bool CanRedo(this INotifyPropertyChanged obj)
		{
			if (!objectBag.ContainsKey(obj)) return false;

			EditableObjectHistory history = objectBag[obj];
			// Debug.WriteLine is compiled only into DEBUG builds.
			Debug.WriteLine("Can Redo: index: " + history.CurrentIndex + ", Count: " + history.Count);
			return history.CurrentIndex < history.Count - 1;
		}

		/// <summary>
		/// INotifyPropertyChanged Extension CanUndo -> Can Move backward in change history list?
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static bool CanUndo(this INotifyPropertyChanged obj)
		{
			if (!objectBag.ContainsKey(obj)) return false;

			EditableObjectHistory history = objectBag[obj];
			Debug.WriteLine("Can Undo: index: " + history.CurrentIndex + ", Count: " + history.Count);
			return history.CurrentIndex > 0;
		}
		#endregion

		#region Object Bag
		private static void obj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!objectBag.ContainsKey(sender)) return;

            EditableObjectHistory history = objectBag[sender];
            // Changes made by Undo or Redo arrive here while suspended and are not recorded.
            if (!history.SuspendUpdates)
            {
                //remove any items after the current items
                //e.g. this is important if you do undo then new change will replace the old history
                if (history.CurrentIndex < history.Count - 1)
                {
                    // Drops every entry after CurrentIndex, so a new change discards the redo
                    // steps. Example: Count 5, CurrentIndex 1 removes three entries at index 2,
                    // leaving 2 before the new snapshot is added.
                    for (int i = history.Count - 1, j = history.CurrentIndex; i > j; i--)
                    {
                        history.RemoveAt(history.CurrentIndex + 1);
                    }
                }

                // One snapshot per PropertyChanged event. The history has no size limit until
                // EndEdit or CancelEdit.
                history.Add(new EditableObjectHistoryItem(sender));

                //set the current index to the top of the items
                history.CurrentIndex = history.Count - 1;

                INotifyCanUndoRedo canUndoRedoChangedProvider = sender as INotifyCanUndoRedo;
                if (canUndoRedoChangedProvider != null)
                {
                    canUndoRedoChangedProvider.OnCanUndoRedoChanged(EventArgs.Empty);
                }
            }


        }
        #endregion
    }
}
