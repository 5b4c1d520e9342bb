/*
 * Keeps a lazily built dictionary from bare file name (no extension) to an SEFile record with the
 * file's type and its path below a Resources folder. In the editor the dictionary comes from
 * walking Assets/Resources on disk, sorting files into types by extension, and saving the result
 * as JSON to Resources/Setting/Storage.txt. Outside the editor that saved text asset is loaded and
 * deserialized instead, so a player build depends on a scan having been run in the editor first.
 * IsFile and GetSEInfo answer lookups against the cached dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using Newtonsoft.Json;

namespace PeltaNia
{
    public static class DirectoryInfo
    {
        /// <summary>
        /// The cache stays null until Files is first read or assigned.
        /// </summary>
        static Dictionary<string, SEFile> _Files { get; set; } = null;
        public static Dictionary<string, SEFile> Files
        {
            get
            {
                // The first read builds the cache. Assigning null makes the next read rebuild it,
                // which in the editor means a fresh disk scan and a rewrite of Storage.txt.
                if (_Files == null)
                {
                    _Files = GetFiles();
                    return _Files;
                }
                else
                {
                    return _Files;
                }
            }
            set
            {
                _Files = value;
            }
        }

        public static Dictionary<string, SEFile> GetFiles()
        {
            //読み込みモードによって取得先を変える
            if (!Application.isEditor)
            {
                //ゲームモードの場合は読み込みのみ
               return ReadFilesInfomation();
            }
            else
            {
                return GetFilesInfomation();
            }
        }

        static Dictionary<string, SEFile> ReadFilesInfomation()
        {
            // The Resources.Load path has no extension and is relative to a Resources folder,
            // which matches the Storage.txt written by the editor scan.
            TextAsset asset = Resources.Load("Setting/Storage", typeof(TextAsset)) as TextAsset;
            if(asset == null)  Error.LoadFailure("Setting/Storage");
            return Utility.IO.ToObject<Dictionary<string, SEFile>>(asset.text);
        }

        /// <summary>
        /// 全てのファイルをスキャンしてDictionaryを作成する
        /// </summary>
        /// <returns></returns>
        static Dictionary<string, SEFile> GetFilesInfomation()
        {
            //返却用
            Dictionary<string,SEFile> files = new Dictionary<string, SEFile>();

            //とにかく子を取得して検索していくよ
            List<string> paths = new List<string>();
            // The list works as a breadth-first queue. Each pass appends the subdirectories of
            // paths[0], handles its files, then removes it, and the loop ends when no directories
            // remain.
            paths.Add(Application.dataPath + "/Resources");

            //検索終了まで繰り返し
            while (paths.Count > 0)
            {
                //子ディレクトリを取得
                foreach (string path in System.IO.Directory.GetDirectories(paths[0]))
                {
                    //リストに追加
                    paths.Add(path);
                }

                //現在ディレクトリのファイルを取得
                foreach (string path in System.IO.Directory.GetFiles(paths[0]))
                {
                    // Unity's .meta sidecar files are not assets and are skipped.
                    if (Path.GetExtension(path) == ".meta") continue;
                    SEFile file = new SEFile();

                    //タイプから読み込み方を判断してた拡張子
                    string ext = Path.GetExtension(path);
                    // The ".iset" test comes before the plain .txt case, so "chara.iset.txt"
                    // becomes IMAGE_SET. Comparisons are case-sensitive, so ".PNG" falls through
                    // to ILLEGAL.
                    if (ext == ".txt" && path.IndexOf(".iset") != -1)
                    {
                        file.Type = FileType.IMAGE_SET;
                    }
                    else if (ext == ".txt") file.Type = FileType.TEXT;
                    else if (ext == ".ks") file.Type = FileType.TEXT;
                    else if (ext == ".parse") file.Type = FileType.TEXT;
                    else if (ext == ".png") file.Type = FileType.IMAGE;
                    else if (ext == ".jpg") file.Type = FileType.IMAGE;
                    else if (ext == ".jpeg") file.Type = FileType.IMAGE;
                    else if (ext == ".bmp") file.Type = FileType.IMAGE;
                    else if (ext == ".gif") file.Type = FileType.IMAGE;
                    else if (ext == ".wav") file.Type = FileType.AUDIO;
                    else if (ext == ".ogg") file.Type = FileType.AUDIO;
                    else if (ext == ".aif") file.Type = FileType.AUDIO;
                    else if (ext == ".ttf") file.Type = FileType.FONT;
                    else if (ext == ".ttc") file.Type = FileType.FONT;
                    else if (ext == ".mov") file.Type = FileType.MOVIE;
                    else if (ext == ".prefab") file.Type = FileType.PREFAB;
                    else if (ext == ".bytes" && path.IndexOf(".moc") != -1) file.Type = FileType.L2D_MOC;
                    else if (ext == ".bytes" && path.IndexOf(".mtn") != -1) file.Type = FileType.L2D_MTN;
                    else file.Type = FileType.ILLEGAL;


                    //パスを/で分割
                    string[] segments = path.Split('/', '\\');
                    // The dir value collects the segments after the first "Resources" segment,
                    // with dotted segments losing their extension. For example,
                    // ".../Resources/bg/day/room.png" gives "bg/day/room".
                    string dir = "";
                    bool start = false;
                    foreach (string str in segments)
                    {
                        if (start)
                        {
                            //スラッシュ調整
                            if (dir == "") dir = Path.GetFileNameWithoutExtension(str);
                            else if (str.IndexOf(".") != -1)
                            {
                                dir = dir + "/" + Path.GetFileNameWithoutExtension(str);
                            }
                            else dir = dir + "/" + str;
                        }
                        else if (str == "Resources")
                        {
                            // Everything before and including the Resources segment is discarded.
                            start = true;
                            dir = "";
                        }
                    }

                    //SEFileにファイル名を格納
                    file.Name = Path.GetFileNameWithoutExtension(path);
                    // SubPath includes the file name without extension, matching the path form
                    // that Resources.Load takes.
                    file.SubPath = dir;
                    // Keys are bare names, so the same name in two folders, or with two
                    // extensions, collides. The first one found in traversal order is kept, and
                    // later ones are only traced.
                    if (!files.ContainsKey(file.Name))
                    {
                        files.Add(file.Name, file);
                    }
                    else
                    {
                        Utility.Console.Trace("同名のファイルが存在します:" + file.Name);
                    }
                }

                //読み込んだらリストから削除
                paths.RemoveAt(0);
            }

            //リストをjsonに変換
            string filesJson = Utility.IO.ToJson(files);

            //Resources/Setting/Storage.txtに書き込む
            Utility.IO.WriteFile(Application.dataPath + "/Resources/Setting/Storage.txt", filesJson, false);

            //辞書を返す
            return files;
        }

        /// <summary>
        /// ファイルが存在するか
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool IsFile(string filename)
        {
            // A "|"-joined name such as "a|b" is true only if every part is a key. An empty part,
            // as in "a|", is looked up as "".
            if (filename.IndexOf("|") != -1)
            {
                 string[] filenames = filename.Split('|');
                for (int i = 0; i < filenames.Length; i++)
                {
                    if (!Files.ContainsKey(filenames[i])) return false;
                }
                return true;
            }
            else
            {
                if (Files.ContainsKey(filename)) return true;
            }
            return false;
        }

        /// <summary>
        /// ファイル名とタイプからファイルの存在を確認
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsFile(string filename, FileType type)
        {
            // The file must exist and be registered with exactly this type.
            if (Files.ContainsKey(filename))
            {
                if (Files[filename].Type == type) return true;
            }
            return false;
        }

        /// <summary>
        /// ファイルをSEFileで取得
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static SEFile GetSEInfo(string filename)
        {
            // A null name gives null. An unknown name gives a new empty SEFile rather than null.
            if (filename == null)
            {
                return null;
            }
            if (IsFile(filename))
            {
                return Files[filename];
            }
            return new SEFile();
        }

        /// <summary>
        /// ファイル情報を指定タイプから検索
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static SEFile GetSEInfo(string filename, FileType type)
        {
            // A name found under a different type is treated as missing, and a new empty SEFile is
            // returned.
            if (IsFile(filename, type))
            {
                return Files[filename];
            }
            return new SEFile();
        }

    }
}
