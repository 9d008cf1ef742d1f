/*
 * Connects the drawing window's controls to the note-editing model. The constructor builds an
 * EditModel over the ink canvas and an empty CommandStack. It also localises the title and toolbar
 * buttons, and it reloads strokes from a file named on the command line. File actions (save, copy,
 * print, discard, delete) pass straight to the EditModel. Colour changes and rotate or zoom act on
 * the canvas's selected strokes and push undoable items onto the CommandStack, which the Undo and
 * Redo buttons replay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using DoodleBoard.Models;
using DoodleBoard.ViewModels;

namespace DoodleBoard
{
    /// <summary>
    /// メインウィンドウクラス
    /// </summary>
    public partial class MainWindow : Window
    {
        //--------------------------
        // フィールド定義
        //--------------------------
        private EditModel _editModel;

        /// <summary>
        /// Shared by the colour and transform handlers, and passed into every item they create so
        /// each item can reach the stack.
        /// </summary>
        private CommandStack _commandStack;

        /// <summary>
        /// 回転・拡大縮小ボタンの押下回数（編集操作番号）
        /// </summary>
        private int _editingOperationCount;

        //--------------------------
        // コンストラクタ定義
        //--------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // The model receives the canvas itself, so loading, saving and printing act on the
            // same strokes the user edits.
            this._editModel = new EditModel(this.canvas);
            this._commandStack = new CommandStack();
            this.DataContext = new MainViewModel();

            // 表示文字列を Languages.xml から取得
            CLanguageMgr languageMgr = new CLanguageMgr();
            this.Title = languageMgr.GetString("Title");
            // Each Button's Tag holds its language key; items that are not Buttons are left
            // untouched.
            foreach (object item in this.toolBar.Items)
            {
                Button button = item as Button;
                if (button != null)
                {
                    button.Content = languageMgr.GetString((string)button.Tag);
                }
            }

            // 引数に保存済みの "*_Strokes.tdl" があれば再編集する
            string[] aryArgs = Environment.GetCommandLineArgs();
            // Element 0 is the executable path, so a length of 2 means exactly one user argument;
            // any other count starts an empty note.
            if (aryArgs.Length == 2)
            {
                this._editModel.LoadStrokesFromFile(aryArgs[1]);
            }
            // Decided after the optional load, so the Delete button reflects the state left by
            // that load.
            this.deleteButton.IsEnabled = this._editModel.CanDeleteSourceFile();
        }

        //--------------------------
        // ボタン処理定義
        //--------------------------
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            this._editModel.Save();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            this._editModel.CopyToClipboard();
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            this._editModel.Print();
        }

        private void Discard_Click(object sender, RoutedEventArgs e)
        {
            this._editModel.Discard();
        }

        /// <summary>
        /// 確認後にノートを削除してウィンドウを閉じる
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            CLanguageMgr languageMgr = new CLanguageMgr();
            // Only Yes deletes and closes the window; No leaves the note and window as they were.
            if (MessageBox.Show(languageMgr.GetString("DeleteConfirm"), languageMgr.GetString("Title"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                this._editModel.DeleteSourceFile();
                this.Close();
            }
        }

        //--------------------------
        // コマンド処理定義
        //--------------------------
        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        private void ViewCloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ペンの色を変更する。選択中のストロークにも適用し、記録する。
        /// </summary>
        private void PenChangeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be a boxed Color, or the unboxing cast throws
            // InvalidCastException.
            Color color = (Color)e.Parameter;
            StrokeCollection selection = this.canvas.GetSelectedStrokes();
            if (selection.Count > 0)
            {
                // 色を適用する前に生成する
                SelectionChangeColorUI item = new SelectionChangeColorUI(this._commandStack, selection, color);
                // Redo is called once before Enqueue, so the first application of the colour and
                // any later redo go through the same item.
                item.Redo();
                this._commandStack.Enqueue(item);
            }

            // Set whether or not strokes were selected, so ink drawn next uses the chosen colour.
            this.canvas.DefaultDrawingAttributes.Color = color;
            this.canvas.EditingMode = InkCanvasEditingMode.Ink;
        }

        /// <summary>
        /// 選択モードに切り替える
        /// </summary>
        private void PenChangeSelectCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.canvas.EditingMode = InkCanvasEditingMode.Select;
        }

        //--------------------------
        // 編集処理定義
        //--------------------------
        private void Rotate_Click(object sender, RoutedEventArgs e)
        {
            this.TransformSelection(true, 90);
        }

        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // 1.25 and 0.8 multiply to 1, so one Zoom out exactly reverses the size change of one
            // Zoom in.
            this.TransformSelection(false, 1.25);
        }

        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            this.TransformSelection(false, 0.8);
        }

        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            this._commandStack.Undo();
        }

        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            this._commandStack.Redo();
        }

        /// <summary>
        /// Rotates (degrees) or scales the selected strokes about the centre of their bounds and
        /// records it as one editing operation. With nothing selected nothing happens.
        /// </summary>
        private void TransformSelection(bool bRotate, double dbAmount)
        {
            StrokeCollection selection = this.canvas.GetSelectedStrokes();
            if (selection.Count == 0)
            {
                return;
            }

            // Counted only when something is selected, so each recorded rotate or zoom gets the
            // next higher number.
            this._editingOperationCount++;
            // Example: bounds Left 10, Top 20, Width 100, Height 40 give a centre of (60, 40);
            // rotating 90 degrees about it keeps that centre and yields bounds 40 wide and 100
            // high.
            Rect rcOld = selection.GetBounds();
            Matrix m = Matrix.Identity;
            if (bRotate)
            {
                m.RotateAt(dbAmount, rcOld.Left + rcOld.Width / 2, rcOld.Top + rcOld.Height / 2);
            }
            else
            {
                m.ScaleAt(dbAmount, dbAmount, rcOld.Left + rcOld.Width / 2, rcOld.Top + rcOld.Height / 2);
            }
            // Passing false leaves the stylus tip shape unchanged, so zooming moves and stretches
            // stroke paths but not the pen's tip.
            selection.Transform(m, false);
            // Measured after the move, so the item receives both the new and the old rectangle,
            // new first.
            Rect rcNew = selection.GetBounds();

            if (bRotate)
            {
                // Unlike the colour change, the transform is already applied above, so the item is
                // only enqueued and its Redo is not called here.
                this._commandStack.Enqueue(new SelectionRotateCI(this._commandStack, selection, rcNew, rcOld, this._editingOperationCount, dbAmount));
            }
            else
            {
                this._commandStack.Enqueue(new SelectionZoomCI(this._commandStack, selection, rcNew, rcOld, this._editingOperationCount, dbAmount));
            }
        }
    }
}
