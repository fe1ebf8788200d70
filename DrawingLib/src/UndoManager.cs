/*
 * Keeps bounded ink-stroke histories for undo and redo. Each recording wraps a StrokeCollection in
 * an UndoRecord tagged Add and pushes it onto one of two independent stacks, each 30 deep. Undo
 * and Redo pop the newest record, or return null when their stack is empty. Once a push exceeds
 * the depth, the oldest entry is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;

namespace DrawingLib
{
    public enum UserAction
    {
        Add,
        Erase
    }
    public class UndoRecord
    {
        public UndoRecord(Stroke inkStroke, UserAction action)
        {
            InkStrokes.Add(inkStroke);
            Action = action;
        }
        public UndoRecord(StrokeCollection inkStrokes, UserAction action)
        {
            // Copies the strokes into the record's own list, so later additions to or removals
            // from the StrokeCollection leave the record unchanged.
            InkStrokes.AddRange(inkStrokes.ToList());
            Action = action;
        }
        public List<Stroke> InkStrokes { get; } = new List<Stroke>();
        public UserAction Action { get; }
    }

    public class UndoManager
    {
        // Just one simple class-level, private stack for records.
        private readonly UndoStack<UndoRecord> _records = new UndoStack<UndoRecord>(30);

        private readonly UndoStack<UndoRecord> _redoRecords = new UndoStack<UndoRecord>(30);

        public void RecordUndo(StrokeCollection strokes)
        {
            _records.Push(new UndoRecord(strokes, UserAction.Add));
        }

        public void RecordRedo(StrokeCollection strokes)
        {
            _redoRecords.Push(new UndoRecord(strokes, UserAction.Add));
        }

        public UndoRecord Undo()
        {
            if (_records.Count > 0)
            {
                return _records.Pop();
            }
            return null;
        }
        public UndoRecord Redo()
        {
            if (_redoRecords.Count > 0)
            {
                return _redoRecords.Pop();
            }
            return null;
        }
    }
    public class UndoStack<T>
    {
        readonly int _maxDepth;
        public UndoStack(int maxDepth = 30)
        {
            _maxDepth = maxDepth;
        }
        private List<T> items = new List<T>();

        public void Push(T item)
        {
            items.Add(item);
            // The oldest item sits at index 0: with depth 30, the 31st push removes it and 30
            // items remain.
            if (items.Count > _maxDepth)
            {
                items.RemoveAt(0);
            }
        }

        public T Pop()
        {
            // Add some validation:
            if (items.Count > 0)
            {
                // The list's last element is the top, giving last-in-first-out order.
                T itemToReturn = items[items.Count - 1];
                items.RemoveAt(items.Count - 1);
                return itemToReturn;
            }

            // On an empty stack this returns null for reference types such as UndoRecord.
            return default(T);
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }
        /// <summary>
        /// Indexes count from the oldest item at 0, and an out-of-range index throws.
        /// </summary>
        public void Remove(int itemAtPosition)
        {
            items.RemoveAt(itemAtPosition);
        }
    }
}
