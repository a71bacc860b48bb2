namespace Melvimex.DataBinding
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// A base class for bindable objects with change notification and undo/redo support.
	/// </summary>
	public abstract class BindableObjectBase : INotifyPropertyChanging, INotifyCanUndoRedo, INotifyPropertyChanged
	{
		#region Events

		/// <summary>
		/// Occurs before the value of a property changes.
		/// </summary>
		event PropertyChangingEventHandler propertyChanging;

		/// <summary>
		/// Raises the <see cref="PropertyChanging"/> event.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		protected virtual void OnPropertyChanging(string propertyName)
		{
			if (this.propertyChanging != null)
			{
				// The sender is always this instance.
				this.propertyChanging(
					this, new PropertyChangingEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Occurs before the value of a property changes.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging
		{
			add { this.propertyChanging += value; }
			remove { this.propertyChanging -= value; }
		}

		/// <summary>
		/// Occurs whenever CanUndo/CanRedo property changes
		/// </summary>
		event EventHandler canUndoRedoChanged;
		/// <summary>
		/// Raises the CanUndoRedoChanged event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		public void OnCanUndoRedoChanged(EventArgs e)
		{
			// Public because INotifyPropertyChangedExtenders raises it through INotifyCanUndoRedo
			// after Undo, Redo and recorded changes.
			if (this.canUndoRedoChanged != null)
			{
				this.canUndoRedoChanged(this, e);
			}
		}

		/// <summary>
		/// Occurs whenever CanUndo/CanRedo property changes
		/// </summary>
		public event EventHandler CanUndoRedoChanged
		{
			add { this.canUndoRedoChanged += value; }
			remove { this.canUndoRedoChanged -= value; }
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		event PropertyChangedEventHandler propertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (this.propertyChanged != null)
			{
				this.propertyChanged(
					this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { this.propertyChanged += value; }
			remove { this.propertyChanged -= value; }
		}
		#endregion

		#region Public interface

		/// <summary>
		/// Gets whether undo operation is valid at this point.
		/// </summary>
		public bool CanUndo
		{
			// The history lives in a static dictionary keyed by this object, so this is false
			// until BeginEdit is called.
			get { return INotifyPropertyChangedExtenders.CanUndo(this); }
		}

		/// <summary>
		/// Gets whether redo operation is valid at this point.
		/// </summary>
		public bool CanRedo
		{
			get { return INotifyPropertyChangedExtenders.CanRedo(this); }
		}

		/// <summary>
		/// Begins an edit on an object.
		/// </summary>
		public void BeginEdit()
		{
			// Records the current property values as the first history entry. That entry is the
			// state CancelEdit restores. Calling it again replaces any earlier history.
			INotifyPropertyChangedExtenders.BeginEdit(this);
		}

		/// <summary>
		/// Pushes changes since last BeginEdit or CancelEdit 
		/// and removes this object from the undo stack.
		/// </summary>
		public void EndEdit()
		{
			// Keeps the current values and drops the history, so CanUndo and CanRedo return false
			// afterwards.
			INotifyPropertyChangedExtenders.EndEdit(this);
		}

		/// <summary>
		/// Discards changes since last BeginEdit or CancelEdit.
		/// </summary>
		public void CancelEdit()
		{
			// Restores the values captured at BeginEdit and then drops the history.
			INotifyPropertyChangedExtenders.CancelEdit(this);
		}

		/// <summary>
		/// Restores the object state to the last state.
		/// </summary>
		public void Undo()
		{
			// Does nothing if no edit is active or the history is already at its first entry.
			INotifyPropertyChangedExtenders.Undo(this);
		}

		/// <summary>
		/// Restores the object state to the last undone state.
		/// </summary>
		public void Redo()
		{
			// Does nothing if no edit is active or no undone entry is ahead.
			INotifyPropertyChangedExtenders.Redo(this);
		}

		#endregion
	}
}
