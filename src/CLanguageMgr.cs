/*
 * Looks up display text by key in Languages.xml in the current working directory. It picks the
 * element named after the thread culture, which is zh-CN or else en, and returns the inner text of
 * the first matching key element. Any failure, including a missing file, gives an empty string.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;

namespace DoodleBoard
{
    class CLanguageMgr
    {
        /// <summary>
        /// 指定キーに紐づいた文字列を取得する。
        /// </summary>
        /// <param name="strTarget">キー</param>
        /// <returns>取得文字列</returns>
        public string GetString(string strTarget)
        {
            string strGetText = "";

            try
            {
                // ファイルの指定パス
                string strPath = Environment.CurrentDirectory + "//Languages.xml";

                // ファイルが存在していなければ何もせずに抜ける

                if (!File.Exists(strPath))
                {
                    return strGetText;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strPath);

                // ファイル読み込み後に言語判定を行う。
                string strCulture = Thread.CurrentThread.CurrentCulture.Name;

                // Any other culture name falls back to the en element, for example ja-JP or en-US.
                if (strCulture != "zh-CN")
                {
                    strCulture = "en";
                }

                // ノード選択
                XmlNode nodeSelected = xmlDoc.SelectSingleNode("//" + strCulture);

                // Only the children of the culture element's first and last child nodes are
                // searched, first child first. When that element has just one child, both loops
                // scan the same nodes.
                foreach (XmlNode node in nodeSelected.FirstChild.ChildNodes)
                {
                    // キー名を条件にノードを指定し、ノード中から指定文章を取る
                    if (node.Name == strTarget)
                    {
                        strGetText = node.InnerText;
                        return strGetText;
                    }
                }

                foreach (XmlNode node in nodeSelected.LastChild.ChildNodes)
                {
                    // キー名を条件にノードを指定し、ノード中から指定文章を取る
                    if (node.Name == strTarget)
                    {
                        strGetText = node.InnerText;
                        return strGetText;
                    }
                }
            }
            catch (Exception)
            {
                // An exception, for example when no element matches the culture name and
                // nodeSelected is null, ends the lookup with the empty string.
                return strGetText;
            }

            return strGetText;
        }
    }
}
