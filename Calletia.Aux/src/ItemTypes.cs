using System;

namespace Calletia.Aux
{
    /// <summary>
    /// The range is fixed at construction; nothing checks that StartIndex is not greater than
    /// EndIndex.
    /// </summary>
    public delegate void IndexChangedEventHandler(object sender, IndexChangedEventArgs e);

    public delegate void ItemInsertedEventHandler<T>(object sender, ItemInsertedEventArgs<T> e);

    /// <summary>
    /// Removal reports only the index, not the removed item, so handlers cannot read the item from
    /// these arguments.
    /// </summary>
    public delegate void ItemRemovedEventHandler(object sender, ItemRemovedEventArgs e);

    /// <summary>
    /// Event data for a changed index range.
    /// </summary>
    public class IndexChangedEventArgs : System.EventArgs
    {
		#region accessors

		private int _startIndex;
		/// <summary>
		/// The range is read-only with no setters, so one handler cannot change the range another
		/// sees.
		/// </summary>
		public int StartIndex { get { return _startIndex; } }

		private int _endIndex;
		public int EndIndex { get { return _endIndex; } }

		#endregion accessors

		/// <summary>
		/// Initializes a new instance of the <see cref="IndexChangedEventArgs"/> class.
		/// </summary>
		/// <param name="startIndex">Start.</param>
		/// <param name="endIndex">End.</param>
		public IndexChangedEventArgs(int startIndex, int endIndex)
        {
			this._startIndex = startIndex;
			this._endIndex = endIndex;
		}
	}

    /// <summary>
    /// Summary description for ItemInsertedEventArgs.
    /// </summary>
    public class ItemInsertedEventArgs<T> : System.EventArgs
    {
		#region member vars

        private T _item;
        private int _index;
    
        #endregion member vars

		#region accessors
		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <value>The item.</value>
		public T Item
        {
    		get { return _item; }
        }
        /// <summary>
        /// Gets the index the item was inserted at.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }
        #endregion accessors

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemInsertedEventArgs{T}"/> class.
		/// </summary>
		/// <param name="item">Item.</param>
		public ItemInsertedEventArgs(T item)
        {
			this._item = item;
		}

		public ItemInsertedEventArgs(int index, T item) : this(item)
        {
			this._index = index;
		}
	}

    /// <summary>
    /// Summary description for ItemRemoveEventArgs.
    /// </summary>
    public class ItemRemovedEventArgs : System.EventArgs
    {
        #region member vars
        private int _index;
        #endregion member vars

        #region accessors
        public int Index
        {
            get { return _index; }
        }
        #endregion accessors

        /// <summary>
        /// The index is stored as given; no range or sign check is made.
        /// </summary>
        public ItemRemovedEventArgs(int index)
        {
            _index = index;
        }
    }
}
