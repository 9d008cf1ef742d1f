/*
 * Keeps the undo and redo history for edits to ink strokes. CommandStack holds two stacks of
 * CommandItem. Enqueue records an edit that has already been applied, Undo pops it, reverts it and
 * moves it to the redo stack, and Redo reapplies it and moves it back. An item can absorb the next
 * one through Merge, so a rotate or zoom drag on the same strokes with the same editing operation
 * count becomes one undo step. The subclasses cover a colour change, a rotation and a scaling of a
 * stroke selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace DoodleBoard.ViewModels
{
    ////////////////////////////////////////////////////////
    // CommandStack

    /// <summary>
    /// Undo/Redo stack. A new item clears what could be redone.
    /// </summary>
    class CommandStack
    {
        /// <summary>
        /// Folds newitem into the top item when that item merges it, else pushes it.
        /// </summary>
        public void Enqueue(CommandItem newitem)
        {
            // Only the top item is asked to merge. When it returns true, newitem is not stored,
            // because the top item has taken over its end state.
            if (_undoStack.Count == 0 || !_undoStack.Peek().Merge(newitem))
            {
                _undoStack.Push(newitem);
            }

            // The redo history is dropped on every enqueue, merged or not.
            _redoStack.Clear();
        }

        public void Undo()
        {
            if (_undoStack.Count == 0)
            {
                return;
            }

            // Undo on an empty history does nothing; Redo behaves the same way.
            CommandItem item = _undoStack.Pop();
            item.Undo();
            _redoStack.Push(item);
        }

        public void Redo()
        {
            if (_redoStack.Count == 0)
            {
                return;
            }

            CommandItem item = _redoStack.Pop();
            item.Redo();
            _undoStack.Push(item);
        }

        Stack<CommandItem> _undoStack = new Stack<CommandItem>();
        Stack<CommandItem> _redoStack = new Stack<CommandItem>();
    }

    abstract class CommandItem
    {
        protected CommandStack _commandStack;

        protected CommandItem(CommandStack commandStack)
        {
            _commandStack = commandStack;
        }

        public abstract void Undo();
        public abstract void Redo();
        /// <summary>
        /// Merge returns true when the item has absorbed newitem, and false when newitem should be
        /// pushed on its own.
        /// </summary>
        public abstract bool Merge(CommandItem newitem);
    }

    ////////////////////////////////////////////////////////
    // SelectionChangeColorUI

    class SelectionChangeColorUI : CommandItem
    {
        /// <summary>
        /// The previous colours are captured here, so the item must be built before the new colour
        /// is applied. _previousColors[i] belongs to _selection[i].
        /// </summary>
        public SelectionChangeColorUI(CommandStack commandStack, StrokeCollection selection, Color newColor)
            : base(commandStack)
        {
            // The collection is kept by reference, so Undo restores by position and relies on the
            // same strokes staying in the same order.
            _selection = selection;
            _newColor = newColor;

            for (int i = 0; i < _selection.Count; ++i)
            {
                _previousColors.Add(_selection[i].DrawingAttributes.Color);
            }
        }

        public override void Undo()
        {
            for (int i = 0; i < _selection.Count; ++i)
            {
                _selection[i].DrawingAttributes.Color = _previousColors[i];
            }
        }

        public override void Redo()
        {
            foreach (Stroke stroke in _selection)
            {
                stroke.DrawingAttributes.Color = _newColor;
            }
        }

        /// <summary>
        /// Colour changes never merge; each one is its own undo step.
        /// </summary>
        public override bool Merge(CommandItem newitem)
        {
            return false;
        }

        StrokeCollection _selection = new StrokeCollection();
        Color _newColor;
        List<Color> _previousColors = new List<Color>();
    }

    class SelectionRotateCI : CommandItem
    {
        public SelectionRotateCI(CommandStack commandStack, StrokeCollection selection, Rect newrect, Rect oldrect, int editingOperationCount, double Amount)
            : base(commandStack)
        {
            _selection = selection;
            _newrect = newrect;
            _oldrect = oldrect;
            _editingOperationCount = editingOperationCount;
            _Amount = Amount;
        }

        public override void Undo()
        {
            // Undo rotates by minus the total angle about the centre of the end rectangle; Redo
            // rotates by plus the angle about the centre of the start rectangle. RotateAt takes
            // degrees.
            Matrix m = GetTransformFromRectToRect(_newrect, _oldrect, -_Amount);
            _selection.Transform(m, false);
        }

        public override void Redo()
        {
            Matrix m = GetTransformFromRectToRect(_oldrect, _newrect, _Amount);
            _selection.Transform(m, false);
        }

        public override bool Merge(CommandItem newitem)
        {
            SelectionRotateCI newOperation = newitem as SelectionRotateCI;

            if (newOperation == null || newOperation._editingOperationCount != _editingOperationCount || !StrokeCollectionsAreEqual(newOperation._selection, _selection))
            {
                return false;
            }

            // Takes the end rectangle and adds the step's angle.
            _newrect = newOperation._newrect;
            // Example: steps of 5 and 10 degrees in the same drag become one 15 degree item,
            // starting at the first item's rectangle and ending at the last one's.
            _Amount += newOperation._Amount;

            return true;
        }

        private static Matrix GetTransformFromRectToRect(Rect src, Rect dst, double Amount)
        {
            Matrix matrix = Matrix.Identity;
            matrix.RotateAt(Amount, src.Left + src.Width / 2, src.Top + src.Height / 2);
            return matrix;
        }

        /// <summary>
        /// Two collections are equal when they have the same count and == holds for each pair at
        /// the same index.
        /// </summary>
        private static bool StrokeCollectionsAreEqual(StrokeCollection a, StrokeCollection b)
        {
            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;

            if (a.Count != b.Count)
                return false;

            for (int i = 0; i < a.Count; ++i)
            {
                if (a[i] != b[i])
                    return false;
            }

            return true;
        }

        StrokeCollection _selection;
        Rect _newrect;
        Rect _oldrect;
        double _Amount;
        int _editingOperationCount;
    }

    class SelectionZoomCI : CommandItem
    {
        public SelectionZoomCI(CommandStack commandStack, StrokeCollection selection, Rect newrect, Rect oldrect, int editingOperationCount, double Amount)
            : base(commandStack)
        {
            _selection = selection;
            _newrect = newrect;
            _oldrect = oldrect;
            _editingOperationCount = editingOperationCount;
            _Amount = Amount;
        }

        public override void Undo()
        {
            // Undo scales by the reciprocal of the total factor about the end rectangle's centre.
            // For example, a factor of 1.8 is undone by about 0.556.
            Matrix m = GetTransformFromRectToRect(_newrect, _oldrect, 1/_Amount);
            _selection.Transform(m, false);
        }

        public override void Redo()
        {
            Matrix m = GetTransformFromRectToRect(_oldrect, _newrect, _Amount);
            _selection.Transform(m, false);
        }

        public override bool Merge(CommandItem newitem)
        {
            SelectionZoomCI newOperation = newitem as SelectionZoomCI;

            if (newOperation == null || newOperation._editingOperationCount != _editingOperationCount || !StrokeCollectionsAreEqual(newOperation._selection, _selection))
            {
                return false;
            }

            _newrect = newOperation._newrect;
            // Factors multiply: 1.2 then 1.5 in one drag become 1.8.
            _Amount *= newOperation._Amount;

            return true;
        }

        private static Matrix GetTransformFromRectToRect(Rect src, Rect dst, double Amount)
        {
            Matrix matrix = Matrix.Identity;
            // Both axes use the same factor, so the aspect ratio of the selection is kept.
            matrix.ScaleAt(Amount, Amount, src.Left + src.Width / 2, src.Top + src.Height / 2);
            return matrix;
        }

        private static bool StrokeCollectionsAreEqual(StrokeCollection a, StrokeCollection b)
        {
            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;

            if (a.Count != b.Count)
                return false;

            for (int i = 0; i < a.Count; ++i)
            {
                if (a[i] != b[i])
                    return false;
            }

            return true;
        }

        StrokeCollection _selection;
        Rect _newrect;
        Rect _oldrect;
        double _Amount;
        int _editingOperationCount;
    }
}
