/*
 * Saves, reloads, prints, copies and deletes ink drawings made on a WPF InkCanvas.
 * LoadStrokesFromFile sets the remembered source path and flag that Save, CanDeleteSourceFile and
 * DeleteSourceFile read. Save either rewrites the stroke and image files of a loaded note, or
 * writes a new timestamped pair under the local application data folder and records it in the
 * PostitNote.xml index, which is kept to 40 entries. Images are composed in layers: the background
 * picture or white, then the rendered canvas. Around each render the canvas strokes are scaled and
 * then scaled back.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Xml;
using System.Windows.Ink; 

/// <summary>
/// 編集情報モデル
/// </summary>
namespace DoodleBoard.Models
{
    public class EditModel
    {
        //--------------------------
        // フィールド定義
        //-------------------------- 
        private System.Windows.Controls.InkCanvas _canvas;

        /// <summary>
        /// ストロークソースファイル（再ロード時のみ使用）
        /// </summary>
        private string _strStrokesSourceFile;

        /// <summary>
        /// ソースファイル存在
        /// </summary> 
        private bool _bHasSourceFile;

        /// <summary>
        /// pictureformat
        /// </summary>
        string m_strPictureFormat = "jpg";

        //--------------------------
        // コンストラクタ定義
        //--------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="canvas"></param>
        public EditModel(System.Windows.Controls.InkCanvas canvas)
        {
            _canvas = canvas;
        }

        //--------------------------
        // メソッド定義
        //-------------------------- 
        /// <summary>
        /// データ保存
        /// </summary>
        public void Save()
        {
            // _bHasSourceFile is true only after LoadStrokesFromFile found its file. A new model
            // therefore starts with false, and its first Save creates a new note.
            if( _bHasSourceFile )
            {
                // 以前保存したものを再編集
                SaveCurrentStrokesToFile(this._canvas, this._strStrokesSourceFile);

                // The image path comes from the stroke path. For example,
                // ...\PostitNote_X_Strokes.tdl becomes ...\PostitNote_X.jpg, the same pairing the
                // other branch uses when it names new files.
                string strImageFile = this._strStrokesSourceFile.Replace("_Strokes.tdl", "." + this.m_strPictureFormat);
                // 状態原本を保存
                RenderTargetBitmap rtb = GenerateStrokesBitmap(false, false);
                SaveAsImageFile(rtb, strImageFile, this.m_strPictureFormat);
            }
            else
            {
                    // GetAppDataPath ends with a backslash, so this gives
                    // <LocalAppData>\Postitnote\EndYearData.
                    string strAppDataPath = GetAppDataPath();
                    string strSaveFolder = strAppDataPath + "EndYearData";
                    DateTime dtNow = DateTime.Now;
                    // Both names reuse the single dtNow value, so the image file and the stroke
                    // file share one stamp, precise to the second.
                    string strImageFile = strSaveFolder + "\\PostitNote_" + dtNow.ToString("yyyyMMddHHmmss") + "." + this.m_strPictureFormat;
                    string strStrokeFile = strSaveFolder + "\\PostitNote_" + dtNow.ToString("yyyyMMddHHmmss") + "_Strokes.tdl";

                    XmlDocument doc = new XmlDocument();
                    // A null resolver means no external resources are fetched while the index
                    // loads.
                    doc.XmlResolver = null;

                    string strPostitFile = strAppDataPath + "PostitNote.xml";
                    XmlNode nodePostits;

                    // For a new index, the declaration is added now. The postits element stays
                    // detached until the entry has been added to it at the end.
                    if (!System.IO.File.Exists(strPostitFile))
                    {
                        XmlNode nodeDeclaration = doc.CreateNode(XmlNodeType.XmlDeclaration, null, null);
                        doc.AppendChild(nodeDeclaration);
                        nodePostits = doc.CreateElement("postits");
                    }
                    else
                    {
                        doc.Load(strPostitFile);
                        nodePostits = doc.SelectSingleNode("//postits");

                        try
                        {
                            // This loop is a check only: the values read are thrown away. An entry
                            // with fewer than four child nodes gets null from the indexer, and
                            // reading InnerText then throws.
                            foreach (XmlNode node in nodePostits.ChildNodes)
                            {
                                string value = node.ChildNodes[0].InnerText;
                                value = node.ChildNodes[1].InnerText;
                                value = node.ChildNodes[2].InnerText;
                                value = node.ChildNodes[3].InnerText;
                            }
                        }
                        catch
                        {
                            // On such a failure every entry is removed, and the whole EndYearData
                            // folder is deleted with all its files, so the index starts again
                            // empty.
                            while (nodePostits.HasChildNodes)
                            {
                                nodePostits.RemoveChild(nodePostits.FirstChild);
                            }
                            if (System.IO.Directory.Exists(strSaveFolder))
                            {
                                System.IO.Directory.Delete(strSaveFolder, true);
                            }
                        }
                    }

                    // 40件以上なら最も古いものを削除
                    if (nodePostits.ChildNodes.Count >= 40)
                    {
                        XmlNode node = nodePostits.ChildNodes[0];
                        // In entries written here, FirstChild is ImageUrl and LastChild is
                        // StrokesUrl, so both files of the oldest note are deleted.
                        if (System.IO.File.Exists(node.FirstChild.InnerText))
                        {
                            System.IO.File.Delete(node.FirstChild.InnerText);
                        }
                        if (System.IO.File.Exists(node.LastChild.InnerText))
                        {
                            System.IO.File.Delete(node.LastChild.InnerText);
                        }

                        nodePostits.RemoveChild(node);
                    }

                    // Each entry holds four elements in this order: ImageUrl, Width, Height,
                    // StrokesUrl. The four-child check above and the LastChild match in
                    // DeleteSourceFile depend on this order.
                    XmlNode nodePostit = doc.CreateElement("postit");
                    XmlElement xelImageUrl = doc.CreateElement("ImageUrl");
                    xelImageUrl.InnerText = strImageFile;
                    nodePostit.AppendChild(xelImageUrl);
                    XmlElement xelWidth = doc.CreateElement("Width");
                    // The primary screen size is recorded here, not the canvas size.
                    xelWidth.InnerText = SystemParameters.PrimaryScreenWidth.ToString();
                    nodePostit.AppendChild(xelWidth);
                    XmlElement xelHeight = doc.CreateElement("Height");
                    xelHeight.InnerText = SystemParameters.PrimaryScreenHeight.ToString();
                    nodePostit.AppendChild(xelHeight);
                    XmlElement xelStrokesUrl = doc.CreateElement("StrokesUrl");
                    xelStrokesUrl.InnerText = strStrokeFile;
                    nodePostit.AppendChild(xelStrokesUrl);

                    nodePostits.AppendChild(nodePostit);

                    if (!System.IO.Directory.Exists(strSaveFolder))
                    {
                        // CreateDirectory also creates the missing Postitnote parent folder, so it
                        // has to run before doc.Save writes the index into that folder.
                        System.IO.Directory.CreateDirectory(strSaveFolder);

                    }
                    // 状態原本を保存
                    if (!System.IO.File.Exists(strPostitFile))
                    {
                        doc.AppendChild(nodePostits);
                    }
                    doc.Save(strPostitFile);

                    // 状態原本を保存    
                    SaveCurrentStrokesToFile(this._canvas, strStrokeFile);
                    // 画像ファイルを生成
                    RenderTargetBitmap rtb = GenerateStrokesBitmap(false, false);
                    SaveAsImageFile(rtb, strImageFile, this.m_strPictureFormat);
            }
        }

        /// <summary>
        /// 破棄保存
        /// </summary>
        public void Discard()
        {
            // Only the canvas is cleared; the files of a saved note stay.
            this._canvas.Strokes.Clear();
        }

        /// <summary>
        /// ストロークを指定ファイルに保存
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="strFileName"></param>
        private void SaveCurrentStrokesToFile(System.Windows.Controls.InkCanvas canvas, string strFileName)
        {
            // StrokeCollection.Save writes the strokes in ink serialized format, which
            // LoadStrokesFromFile reads back. FileMode.Create overwrites an existing file.
            if (canvas.Strokes.Count > 0)
            {
                System.IO.FileStream fileStream = new System.IO.FileStream(strFileName, System.IO.FileMode.Create);
                canvas.Strokes.Save(fileStream);
                fileStream.Flush();
                fileStream.Close();
            }
            else
            {
                // 全て消えた場合には、既に存在するファイルは削除して保存しない
                System.IO.File.Delete(strFileName);
            }

        }

        /// <summary>
        /// ストローク抽出
        /// </summary>
        /// <param name="isTransparent"></param>
        /// <param name="bSaveOnlyScope"></param>
        /// <returns></returns>
        private RenderTargetBitmap GenerateStrokesBitmap(bool isTransparent, bool bSaveOnlyScope)
        {
            // The canvas Width and Height properties set the default area, starting at the canvas
            // origin.
            Rect rcBounds = new Rect(0, 0, this._canvas.Width, this._canvas.Height);

            // bSaveOnlyScope crops the image to the stroke bounds. With no strokes, the full
            // canvas area is kept.
            if (bSaveOnlyScope && this._canvas.Strokes.Count > 0)
            {
                rcBounds = this._canvas.Strokes.GetBounds();
            }

            // At 96 dpi, pixels equal device-independent units. The int casts truncate fractional
            // sizes.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)rcBounds.Width, (int)rcBounds.Height, 96, 96, PixelFormats.Default);

            // Despite the parameter name, the true branch paints a white rectangle instead of the
            // background image.
            if (isTransparent)
            {
                DrawingVisual dv = new DrawingVisual();
                DrawingContext dc = dv.RenderOpen();
                dc.DrawRectangle(new SolidColorBrush(Colors.White), null, new Rect(rcBounds.Size));
                dc.Close();
                rtb.Render(dv);
            }
            else
            {
                // 背景画像を描画
                rtb.Render(GenerateBackgroundVisual(rcBounds));
            }

            // ストローク画像を描画
            rtb.Render(GenerateStrokeVisual(rcBounds));

            return rtb;
        }

        /// <summary>
        /// Renders the strokes at 30 percent size on white. The strokes are shrunk about the centre
        /// of their bounds, the bitmap is sized to the shrunk bounds, and the strokes are then
        /// scaled back.
        /// </summary>
        private RenderTargetBitmap GenerateStrokesBitmapToCopy(bool isTransparent, bool bSaveOnlyScope)
        {
            Rect rcBounds = new Rect(0, 0, this._canvas.Width, this._canvas.Height);

            if (bSaveOnlyScope && this._canvas.Strokes.Count > 0)
            {
                rcBounds = this._canvas.Strokes.GetBounds();
            }

            Matrix m = new Matrix();
            // Example: bounds 200 by 100 at (100,100) have centre (200,150). Scaling by 0.3 gives
            // 60 by 30 at (170,135).
            m.ScaleAt(0.3, 0.3, rcBounds.Left + rcBounds.Width / 2, rcBounds.Top + rcBounds.Height / 2);
            this._canvas.Strokes.Transform(m, false);

            Rect rcOldBounds = rcBounds;
            if (this._canvas.Strokes.Count > 0)
            {
                rcBounds = this._canvas.Strokes.GetBounds();
            }
            else
            {
                // With no strokes, Rect.Scale multiplies position and size. A 1280 by 1024 canvas
                // at the origin gives 384 by 307.2.
                rcBounds.Scale(0.3, 0.3);
            }

            RenderTargetBitmap rtb = new RenderTargetBitmap((int)rcBounds.Width, (int)rcBounds.Height, 96, 96, PixelFormats.Default);

            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            dc.DrawRectangle(new SolidColorBrush(Colors.White), null, new Rect(rcBounds.Size));
            dc.Close();
            rtb.Render(dv);

            rtb.Render(GenerateStrokeVisualToCopy(rcBounds));

            Matrix m1 = Matrix.Identity;
            // Scaling by 1/0.3 about the same old centre undoes the first transform, because that
            // centre is fixed under both.
            m1.ScaleAt(1 / 0.3, 1 / 0.3, rcOldBounds.Left + rcOldBounds.Width / 2, rcOldBounds.Top + rcOldBounds.Height / 2);
            this._canvas.Strokes.Transform(m1, false);

            return rtb;
        }

        /// <summary>
        /// 指定レイアウトのビットマップを画像ファイルに保存
        /// </summary>
        /// <param name="rtb">ビットマップ</param>
        /// <param name="strFile">出力ファイル名</param>
        /// <param name="strFormat">出力フォーマット</param>
        private static void SaveAsImageFile(RenderTargetBitmap rtb, string strFile, string strFormat)
        {
            BitmapEncoder encoder;
            // The format is matched case-insensitively: jpg gives JPEG, png gives PNG, and any
            // other value gives BMP.
            if (strFormat.ToLower() == "jpg")
            {
                encoder = new JpegBitmapEncoder();
            }
            else if (strFormat.ToLower() == "png")
            {
                encoder = new PngBitmapEncoder();
            }
            else
            {
                encoder = new BmpBitmapEncoder();
            }

            encoder.Frames.Add(BitmapFrame.Create(rtb));

            // FileMode.Create overwrites an existing image of the same name.
            System.IO.FileStream fileStream = new System.IO.FileStream(strFile, System.IO.FileMode.Create);

            encoder.Save(fileStream);

            fileStream.Close();
        }

        /// <summary>
        /// 背景ビジュアル生成
        /// </summary>
        /// <param name="rcBounds"></param>
        /// <returns></returns>
        private DrawingVisual GenerateBackgroundVisual(Rect rcBounds)
        {
            BitmapImage myBitmapImage = new BitmapImage();

            myBitmapImage.BeginInit();
            string strImageUri = GetModulePath();
            // The picture is read from the Images folder next to the running executable.
            strImageUri += "Images\\1280 1024.png";
            myBitmapImage.UriSource = new System.Uri(strImageUri, System.UriKind.RelativeOrAbsolute);
            myBitmapImage.EndInit();

            // If the picture is 1280 by 1024 pixels, the rates stretch it to the bounds. For
            // bounds of 1920 by 1080 the rates are 1.5 and about 1.055.
            return ConvertToScreenVisual(myBitmapImage, rcBounds, rcBounds.Width / 1280, rcBounds.Height / 1024);
        }

        /// <summary>
        /// ストローク範囲のキャンバスを生成
        /// </summary>
        /// <param name="rcBounds"></param>
        /// <returns></returns>
        private DrawingVisual GenerateStrokeVisual(Rect rcBounds)
        {
            // Scales the canvas strokes by 1080/1280 = 0.84375 across and 684/1024 ≈ 0.668 down,
            // about the canvas centre, and back again after rendering.
            Matrix m = new Matrix();
            double rateX = 1080.0 / 1280;
            double rateY = 684.0 / 1024;
            m.ScaleAt(rateX, rateY, this._canvas.Width / 2, this._canvas.Height / 2);
            this._canvas.Strokes.Transform(m, false);

            // The InkCanvas element is rendered at its Width by Height while the strokes are still
            // shrunk, so the bitmap holds the reduced drawing.
            RenderTargetBitmap inkCanvasRtb = new RenderTargetBitmap((int)this._canvas.Width, (int)this._canvas.Height, 96, 96, PixelFormats.Default);
            inkCanvasRtb.Render(this._canvas);

            // Inverse rates about the same centre restore the strokes as they were before
            // rendering.
            Matrix m1 = Matrix.Identity;
            m1.ScaleAt(1 / rateX, 1 / rateY, this._canvas.Width / 2, this._canvas.Height / 2);
            this._canvas.Strokes.Transform(m1, false);

            return ConvertToScreenVisual(inkCanvasRtb, rcBounds);
        }

        private DrawingVisual GenerateStrokeVisualToCopy(Rect rcBounds)
        {
            // Renders the canvas as it is now. GenerateStrokesBitmapToCopy has already shrunk the
            // strokes before calling this.
            RenderTargetBitmap inkCanvasRtb = new RenderTargetBitmap((int)this._canvas.Width, (int)this._canvas.Height, 96, 96, PixelFormats.Default);
            inkCanvasRtb.Render(this._canvas);

            return ConvertToScreenVisual(inkCanvasRtb, rcBounds);
        }

        /// <summary>
        /// ビットマップビジュアルを画面ビジュアルに変換
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <param name="rcBound"></param>
        /// <returns></returns>
        private DrawingVisual ConvertToScreenVisual(BitmapSource bitmapSource, Rect rcBound)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            // The bitmap is drawn offset by the negative bound position, so source point (X,Y)
            // lands at the target origin. For example, bounds at (170,135) put that canvas point
            // at (0,0) and crop to the bounds.
            drawingContext.DrawImage(bitmapSource, new Rect(-rcBound.X, -rcBound.Y, bitmapSource.PixelWidth, bitmapSource.PixelHeight));
            drawingContext.Close();

            return drawingVisual;
        }

        private DrawingVisual ConvertToScreenVisual(BitmapSource bitmapSource, Rect rcBound, double dbXRate, double dbYRate)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            // Same offset as the other overload, but the drawn size is the pixel size multiplied
            // by the given rates, which stretches the bitmap.
            drawingContext.DrawImage(bitmapSource, new Rect(-rcBound.X, -rcBound.Y, bitmapSource.PixelWidth * dbXRate, bitmapSource.PixelHeight * dbYRate));
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// 印刷
        /// </summary>
        public void Print()
        {
            System.Windows.Controls.PrintDialog dialog = new System.Windows.Controls.PrintDialog();
            // ShowDialog returns a nullable bool; only an explicit true prints. The live canvas is
            // printed, not the saved bitmap.
            if (dialog.ShowDialog() == true)
            {
                dialog.PrintVisual(this._canvas, "DoodleBoard");
            }
        }

        /// <summary>
        /// クリップボードにコピー
        /// </summary>
        public void CopyToClipboard()
        {
            // White background, cropped to the stroke bounds and scaled to 30 percent.
            RenderTargetBitmap rtb = GenerateStrokesBitmapToCopy(true, true);
            Clipboard.SetImage(rtb);
        }

        /// <summary>
        /// ファイルからストローク情報を読み込む.
        /// </summary>
        /// <param name="strStrokeFile"></param>
        public void LoadStrokesFromFile(string strStrokeFile)
        {
            // The canvas is cleared even when the file is missing. In that case the source flag
            // is cleared too, so Save makes a new note.
            _canvas.Strokes.Clear();
            _bHasSourceFile = false;
            if (System.IO.File.Exists(strStrokeFile))
            {
                _bHasSourceFile = true;
                // This path is kept for Save, which overwrites the note, and for DeleteSourceFile.
                _strStrokesSourceFile = strStrokeFile;

                System.IO.FileStream fileStream = new System.IO.FileStream(strStrokeFile, System.IO.FileMode.Open);
                // Reads the ink serialized format that SaveCurrentStrokesToFile writes.
                StrokeCollection strokes = new StrokeCollection(fileStream);
                fileStream.Close();

                foreach (Stroke stroke in strokes)
                {
                    // Appending keeps the file's order, so overlapping strokes keep which one is on
                    // top.
                    _canvas.Strokes.Add(stroke);
                }
            }
        }

        /// <summary>
        /// ソースファイルを削除
        /// </summary>
        public void DeleteSourceFile()
        {
            // _strStrokesSourceFile is set only when LoadStrokesFromFile found its file, which is
            // also the case in which CanDeleteSourceFile returns true.
            if (System.IO.File.Exists(_strStrokesSourceFile))
            {
                System.IO.File.Delete(_strStrokesSourceFile);
            }

            string strImageFile = this._strStrokesSourceFile.Replace("_Strokes.tdl", "." + m_strPictureFormat);
            if (System.IO.File.Exists(strImageFile))
            {
                System.IO.File.Delete(strImageFile);
            }

            string strAppDataPath = GetAppDataPath();
            string strPostitFile = strAppDataPath + "PostitNote.xml";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(strPostitFile);
            XmlNode nodePostits = doc.SelectSingleNode("//postits");
            // Every postit entry in the document is checked. An entry matches when its last child,
            // StrokesUrl in entries written by Save, equals the stored path exactly.
            XmlNodeList list = doc.SelectNodes("//postit");

            foreach (XmlNode node in list)
            {
                if (node.LastChild.InnerText == _strStrokesSourceFile)
                {
                    // RemoveAll clears the entry's children and attributes before the entry is
                    // detached from postits.
                    node.RemoveAll();
                    nodePostits.RemoveChild(node);
                }
            }

            // The index is written back even when no entry matched.
            doc.Save(strPostitFile);
        }

        /// <summary>
        /// ソースファイルを削除可能か
        /// </summary>
        /// <returns></returns>
        public bool CanDeleteSourceFile()
        {
            return _bHasSourceFile;
        }

        public string GetModulePath()
        {
            // The executable path is split on backslashes and all parts but the last are rejoined,
            // each followed by a backslash. For example, C:\App\app.exe gives C:\App\.
            string path = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string[] aryPath = path.Split('\\');

            string strFolder = "";
            for (int i = 0; i < aryPath.Length - 1; i++)
            {
                strFolder += aryPath[i] + "\\";
            }

            return strFolder;
        }

        public string GetAppDataPath()
        {
            string strAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // The trailing backslash lets callers append file or folder names directly.
            strAppDataPath += "\\Postitnote\\";
            return strAppDataPath;
        }
    }
}
