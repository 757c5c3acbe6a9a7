using System;
using Microsoft.WindowsMobile.DirectX;

using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using Microsoft.WindowsMobile.DirectX.Direct3D;

namespace Meshes
{
    public class ClassTool
    {
        public static String GetFullPath(String fileName)
        {
            // Location names the program file itself, so its directory is the folder that holds
            // the program.
            Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            String path = asm.Location;
            String dir = Path.GetDirectoryName(path);
            // A rooted name (\My Documents\...) stays as it is; the path takes this system's
            // separator.
            return Path.Combine(dir, fileName.Replace('\\', Path.DirectorySeparatorChar));
        }
        //文字分割用関数
        public static string[] DSplit(string org, string sp)  // 文字配列
        {
            int pos;
            ArrayList target = new ArrayList();

            while (true)
            {
                // Each pass keeps the text before the next separator and drops the separator. For
                // example, "a::b::" with "::" gives "a", then "b", then a last "" once no
                // separator is left. A string without the separator gives a one-element array
                // holding itself.
                pos = org.IndexOf(sp);
                if (pos == -1)
                {
                    // 最後のpotisionに未格納の文字列を格納
                    target.Add(org);
                    break;
                }
                target.Add(org.Substring(0, pos));
                org = org.Substring(pos + sp.Length);
            }
            return (string[])target.ToArray(typeof(string));
        }

        public static void WriteIni(string inType, string inData)
        {
            XmlDocument xdoc = new XmlDocument();

            xdoc.Load(GetFullPath("data\\user.xml"));
        }

        // 設定ファイルから内容を取得する
        public static string ReadIni(string inType)
        {
            string resData = "";
            XmlTextReader r = null;
            // ReadStartElement(inType) moves to the root element and succeeds only if it is named
            // inType, so only a file like <inType>text</inType> yields a value. A missing file,
            // another root name or a child element inside the text all throw, and the catch leaves
            // resData at its starting value.
            try
            {
                //テキストファイルを開きます
                r = new XmlTextReader(GetFullPath("data\\user.xml"));

                //最初の要素を取得するために要素の最初のノードへスキップします
                r.ReadStartElement(inType);

                //要素のテキストコンテンツを読み取ります
                resData = r.ReadString();

                //要素の終了タグが現在の位置にあることを確認します
                r.ReadEndElement();

                //閉じます
                r.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (r != null) r.Close();
            }
            return resData;
        }

    }
}
