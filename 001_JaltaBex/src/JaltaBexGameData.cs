/*
 * Keeps one key-value store per content folder and saves it to isolated storage as UTF-8 text in a
 * file named after the folder plus ".sav"; it also saves and loads any object as JSON.
 * setContentDirectory picks the active dictionary from the per-folder cache, and readCurGameData
 * fills that dictionary from disk only while it is empty. The typed getters and setGameData work
 * on it in memory, and saveCurGameData encodes it back, at most once per interval of game time.
 * Each entry is written as type|key=value, and entries are joined by ';'. Inside a value, ',', ':'
 * and '&' split array items, dictionary pairs and nested list rows. All file access goes through
 * getStorageFile and the low-level readGameData, saveGameData and removeGameData, which log the
 * exceptions they catch.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using System.Text;
using System.Runtime;
using Newtonsoft.Json;

namespace JaltaBex
{
    public class JaltaBexGameData
    {
        /// <summary>
        /// Shared instance returned by current; it is created on first access and is only assigned
        /// there.
        /// </summary>
        private static JaltaBexGameData _instance = null;
        /// <summary>
        /// Set by readCurGameData when it loads from disk; no other code in this class reads it.
        /// </summary>
        private JaltaBexGame game;
        /// <summary>
        /// Cache of per-folder dictionaries keyed by saveName, so switching folders with
        /// setContentDirectory keeps each folder's unsaved values in memory.
        /// </summary>
        private Dictionary<string,object> dict= new Dictionary<string, object>();
        /// <summary>
        /// Active folder's values, held as boxed int, float, double, long, string, int[], string[],
        /// Dictionary&lt;string,int&gt;, Dictionary&lt;string,string&gt; or
        /// List&lt;List&lt;int&gt;&gt;. saveCurGameData writes only these types and skips any
        /// other.
        /// </summary>
        private Dictionary<string, object> gameData = new Dictionary<string, object>();
        /// <summary>
        /// Game time of the last save that was not skipped. It is 0 until then, so the first save
        /// goes through once JaltaBexGame.curGameTime reaches the interval.
        /// </summary>
        private double saveTimeRecord=0;
        
        //当前剧本目录
        private string dir = "Content";
        /// <summary>
        /// Base of the save file name; it stays equal to dir with '/' replaced by '_'. Before any
        /// setContentDirectory call, gameData is not stored in dict, so a first call, even with
        /// "Content", starts from an empty dictionary.
        /// </summary>
        private string saveName = "Content";
        public JaltaBexGameData()
        {
        }

        /// <summary>
        /// Switches the active store. Example: "Content/story1" gives saveName "Content_story1" and
        /// the file "Content_story1.sav". A folder seen before gets its cached dictionary back. A
        /// new folder gets an empty dictionary, registered in dict at once so its values survive
        /// another switch. Nothing is read from disk here; readCurGameData does that.
        /// </summary>
        public void setContentDirectory(string path)
        {
            this.dir = path;

            this.saveName = dir.Replace('/', '_');
            if (this.dict.ContainsKey(this.saveName))
            {
                this.gameData = this.dict[this.saveName] as Dictionary<string, object>;
            }
            else
            {
                this.gameData = new Dictionary<string, object>();
                this.dict[this.saveName] = this.gameData;
            }
            JaltaBexConsole.writeLine("dir:" + dir + " saveName:" + saveName);
        }


      



        public static JaltaBexGameData current
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new JaltaBexGameData();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Opens the per-user, per-domain isolated store; if that fails, it logs the exception and
        /// returns null.
        /// </summary>
        private IsolatedStorageFile getStorageFile()
        {
            try
            {
                IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForDomain();
                return isoFile;
            }
            catch (Exception ex)
            {
                JaltaBexConsole.writeLine(ex.ToString());
                return null;
            }
            
        }


        /// <summary>
        /// 检测字符合法性
        /// </summary>
        public bool checkCharactersValidity(string name)
        {
            // These six characters are the separators of the save format. A key or string value
            // that contains one would be split into different parts when read back, so such names
            // are rejected.
            if (name.IndexOf('|') >= 0|| name.IndexOf('=') >= 0 || name.IndexOf(';') >= 0 || name.IndexOf(',') >= 0 || name.IndexOf(':') >= 0 ||name.IndexOf('&')>=0)
            {
                //剧本名称中不能出现以下字符
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns the in-memory dictionary unchanged whenever it holds any entry, so disk is read
        /// only while it is empty; a folder whose save is empty is read again on every call.
        /// Example: the text "int|score=5;str|name=abc" yields score as boxed int 5 and name as
        /// "abc". An entry with an unknown type tag is skipped without error.
        /// </summary>
        public Dictionary<string, object> readCurGameData(JaltaBexGame game)
        {
            if (this.gameData.Count > 0)
            {
                return this.gameData;
            }

            this.game = game;

            // Null when the file is missing, empty or unreadable; the dictionary then stays empty.
            byte[] bytes = readGameData(this.saveName);
            if (bytes != null)
            {
                String str = Encoding.UTF8.GetString(bytes);
                
                // Each ';'-separated part is one entry of the form type|key=value.
                string[] arr1 = str.Split(';');
                int ind = 0;
                while(ind<arr1.Length)
                {
                    string vstr = arr1[ind];
                    string[] arr2 = vstr.Split('|');
                    string type = arr2[0];

                    string[] arr3 = arr2[1].Split('=');
                    string key = arr3[0];
                    // An entry without '=' carries no value and is skipped, even though its key
                    // was read.
                    if (arr3.Length < 2)
                    {
                        ind++;
                        continue;
                    }

                    if (type == "int")
                    {
                        this.gameData[key] = Convert.ToInt32(arr3[1]);
                    }
                    else if (type == "float")
                    {
                        // Convert parses with the current culture, which is also the culture that
                        // string concatenation used to format the number when saving.
                        this.gameData[key] = Convert.ToSingle(arr3[1]);
                    }
                    else if (type == "double")
                    {
                        this.gameData[key] = Convert.ToDouble(arr3[1]);
                    }
                    else if (type == "long")
                    {
                        this.gameData[key] = Convert.ToInt64(arr3[1]);
                    }
                    else if (type == "str")
                    {
                        this.gameData[key] = arr3[1];
                    }
                    else if (type == "arr_int")
                    {
                        // Example: "1,2,3" becomes int[] {1, 2, 3}.
                        string[] vArr = arr3[1].Split(',');
                        int[] varr = new int[vArr.Length];
                        for (int i = 0; i < vArr.Length; i++)
                        {
                            varr[i] = Convert.ToInt32(vArr[i]);
                        }
                        this.gameData[key] = varr;
                    }
                    else if (type == "arr_str")
                    {
                        string[] vArr = arr3[1].Split(',');
                        this.gameData[key] = vArr;
                    }
                    else if (type == "dict_int")
                    {
                        //字符串格式 key1:val1,key2:val2
                        string[] vArr = arr3[1].Split(',');

                        // Example: "a:1,b:2" becomes {a=1, b=2}; a key that appears twice keeps
                        // its last value.
                        Dictionary<string, int> vdict = new Dictionary<string, int>();
                        for (int i = 0; i < vArr.Length; i++)
                        {
                            String[] vvvarr = vArr[i].Split(':');
                            vdict[vvvarr[0]] = Convert.ToInt32(vvvarr[1]);
                        }
                        this.gameData[key] = vdict;
                    }
                    else if (type == "dict_str")
                    {
                        //字符串格式 key1:val1,key2:val2
                        string[] vArr = arr3[1].Split(',');

                        Dictionary<string, string> vdict = new Dictionary<string, string>();
                        for (int i = 0; i < vArr.Length; i++)
                        {
                            String[] vvvarr = vArr[i].Split(':');
                            vdict[vvvarr[0]] = vvvarr[1];
                        }
                        this.gameData[key] = vdict;
                    }
                    else if (type == "list_list_int")
                    {
                        //2x3的数据格式  1，2，3&1，2，3
                        string[] arr4 = arr3[1].Split('&');

                        // Example: "1,2&&3" gives three rows: [1,2], [] and [3].
                        List<List<int>> listArr = new List<List<int>>();
                        for (int i = 0; i < arr4.Length; i++)
                        {
                            List<int> item = new List<int>();
                            // An empty row saves as nothing and reads back as an empty row.
                            string[] arr = arr4[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            for (int j = 0; j < arr.Length; j++)
                            {
                                item.Add(int.Parse(arr[j]));
                            }

                            listArr.Add(item);
                        }
                        this.gameData[key] = listArr;
                    }
                    ind++;
                }




            }


            return this.gameData;
        }


        /// <summary>
        /// Encodes every supported entry of the active dictionary and overwrites the folder's .sav
        /// file. With interval &gt; 0, the call is dropped when less than interval seconds of
        /// JaltaBexGame.curGameTime have passed since the last save. Example: interval 1, last save
        /// at 10.0, call at 10.4 gives ctime 0.4, so it returns without writing. An interval of 0
        /// or less always writes.
        /// </summary>
        public void saveCurGameData(double interval=1)
        {
            if (interval > 0)
            {
                double ctime = JaltaBexGame.curGameTime - this.saveTimeRecord;
                if (ctime < interval)
                {
                    //频繁的存储忽略掉
                    System.Console.WriteLine("频繁的存储数据:当前时间" + ctime + "s 需要时间:" + interval + "s 还需等待:" + (interval - ctime));
                    return;
                }
            }
            // Recorded before encoding, so the throttle counts from this call even if the write
            // then fails.
            this.saveTimeRecord = JaltaBexGame.curGameTime;
            


            // Each entry appends type|key=value followed by ';'. The final ';' is removed before
            // writing.
            string str = "";

            foreach (string key in gameData.Keys)
            {
                object obj = gameData[key];
                if (obj is int)
                {
                    str += "int|" + key + "=" + obj + ";";
                }
                else if (obj is float)
                {
                    str += "float|" + key + "=" + obj + ";";
                }
                else if (obj is double)
                {
                    str += "double|" + key + "=" + obj + ";";
                }
                else if (obj is long)
                {
                    str += "long|" + key + "=" + obj + ";";
                }
                else if (obj is string)
                {
                    str += "str|" + key + "=" + obj + ";";
                }
                else if (obj is int[])
                {
                    //arr_int|key=1,2,3
                    int[] vArr = obj as int[];

                    // Empty arrays, dictionaries and lists are not written, so after a reload from
                    // disk their keys are absent and the getters return null.
                    if (vArr.Length == 0)
                        continue;

                    str += "arr_int|" + key + "=";
                    for (int i = 0; i < vArr.Length; i++)
                    {
                        // Commas go only between elements, so {1,2,3} gives "1,2,3".
                        if (i < vArr.Length - 1)
                        {
                            str += vArr[i] + ",";
                        }
                        else
                        {
                            str += vArr[i] + "";
                        }
                    }
                    str += ";";
                }
                else if (obj is string[])
                {
                    //格式 arr_str|key=name,name,name,
                    string[] vArr = obj as string[];

                    if (vArr.Length == 0)
                        continue;

                    str += "arr_str|" + key + "=";
                    for (int i = 0; i < vArr.Length; i++)
                    {
                        if (i < vArr.Length - 1)
                        {
                            str += vArr[i] + ",";
                        }
                        else
                        {
                            str += vArr[i];
                        }
                    }
                    str += ";";
                }
                else if (obj is Dictionary<string, int>)
                {
                    //格式 dict_int|key=key1:val1,key2:val2
                    Dictionary<string, int> vdict = obj as Dictionary<string, int>;


                    if (vdict.Count == 0)
                        continue;

                    str += "dict_int|" + key + "=";

                    foreach (string k in vdict.Keys)
                    {
                        str += k + ":" + vdict[k] + ",";
                    }
                    // Drops the comma after the last pair: {a:1,b:2} first builds "a:1,b:2," and
                    // ends as "a:1,b:2".
                    str = str.Remove(str.Length - 1, 1);
                    str += ";";
                }
                else if (obj is Dictionary<string, string>)
                {
                    //格式 dict_str|key=key1:val1,key2:val2
                    Dictionary<string, string> vdict = obj as Dictionary<string, string>;


                    if (vdict.Count == 0)
                        continue;

                    str += "dict_str|" + key + "=";

                    foreach (string k in vdict.Keys)
                    {
                        str += k + ":" + vdict[k] + ",";
                    }
                    str = str.Remove(str.Length - 1, 1);
                    str += ";";
                }
                else if (obj is List<List<int>>)
                {
                    //格式 list_list_int|key=1,2,3&1,2,3
                    List<List<int>> vArr = obj as List<List<int>>;

                    if (vArr.Count == 0)
                        continue;

                    str += "list_list_int|" + key + "=";

                    for (int i = 0; i < vArr.Count; i++)
                    {
                        List<int> item = vArr[i];
                        string item_str = "";
                        for (int j = 0; j < item.Count; j++)
                        {
                            item_str += item[j] + ",";
                        }
                        // An empty inner list leaves item_str empty, with no comma to remove.
                        item_str = item_str.TrimEnd(',');
                        // Rows are joined by '&', and the '&' after the last row is removed below,
                        // so [[1,2],[],[3]] gives "1,2&&3".
                        str += item_str + "&";
                    }
                    str = str.Remove(str.Length - 1, 1);
                    str += ";";
                }
            }

            
            // Both branches write. With no entries, the file is overwritten with zero bytes, which
            // readGameData then reports as null.
            if (str != "")
            {
                //去掉尾部;
                str = str.Remove(str.Length - 1, 1);
                byte[] bytes = Encoding.UTF8.GetBytes(str);
                saveGameData(saveName, bytes);
            }
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(str);
                saveGameData(saveName, bytes);
            }

        }






        /// <summary>
        /// The reference-type getters return null when the key is missing or when the as cast fails
        /// because the value has another type.
        /// </summary>
        public List<List<int>> getListListIntData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return gameData[name] as List<List<int>>;
            }
            return null;
        }

        public Dictionary<string, int> getIntDictData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return gameData[name] as Dictionary<string, int>;
            }
            return null;
        }

        public Dictionary<string, string> getStrDictData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return gameData[name] as Dictionary<string, string>;
            }
            return null;
        }

        public object getGameData(string key)
        {
            if (gameData.ContainsKey(key))
            {
                return gameData[key];
            }
            return null;
        }

        /// <summary>
        /// Unboxing cast: a value of any type other than boxed int throws InvalidCastException, and
        /// a missing key gives 0. The float, double and long getters follow the same rule for their
        /// own types.
        /// </summary>
        public int getIntData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return (int)gameData[name];
            }
            return 0;
        }

        public float getFloatData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return (float)gameData[name];
            }
            return 0;
        }

        public double getDoubleData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return (double)gameData[name];
            }
            return 0;
        }

        public long getLongData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return (long)gameData[name];
            }
            return 0;
        }


        public string[] getStrArrData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return gameData[name] as string[];
            }
            return null;
        }

        public int[] getIntArrData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return gameData[name] as int[];
            }
            return null;
        }

        /// <summary>
        /// A missing key gives "", not null; a value that is not a string throws
        /// InvalidCastException.
        /// </summary>
        public string getStrData(string name)
        {
            if (gameData.ContainsKey(name))
            {
                return (string)gameData[name];
            }
            return "";
        }


        /// <summary>
        /// A null obj removes the key instead of storing it. With bSave, the store is saved through
        /// saveCurGameData(1), so a save within one second of game time of the previous one is
        /// skipped; the value then stays only in memory until a later save. The result is false on
        /// every path.
        /// </summary>
        public bool setGameData(string name, object obj, bool bSave = false)
        {


            if (obj != null)
            {
                gameData[name] = obj;
            }
            else
            {//删掉数据

                try
                {
                    gameData.Remove(name);
                }
                catch { }

            }
            if (bSave)
            {
                saveCurGameData(1);
            }

            return false;
        }







        /// <summary>
        /// Deletes name + ".sav" from isolated storage; exceptions from the delete are logged, not
        /// thrown. No in-memory dictionary is touched.
        /// </summary>
        public void removeGameData(String name)
        {
            IsolatedStorageFile isoFile = getStorageFile();
            String fileNamed = name + ".sav";
            try
            {
                isoFile.DeleteFile(fileNamed);
                isoFile.Close();
                JaltaBexConsole.writeLine("Delete File Success:" + fileNamed);
            }
            catch (Exception ex)
            {
                JaltaBexConsole.writeLine(ex.ToString());
            }

        }



        /// <summary>
        /// FileMode.Create replaces any existing file of that name, so each save holds only the
        /// latest bytes. The using declaration disposes the store when the method returns. Write
        /// errors are logged, and the closing log line is written either way.
        /// </summary>
        public void saveGameData(string name, byte[] bytes)
        {

            using IsolatedStorageFile isoFile = getStorageFile();
            String fileNamed = name + ".sav";
            try
            {
                using (IsolatedStorageFileStream isoStream = isoFile.OpenFile(fileNamed, System.IO.FileMode.Create))
                {
                    int length = bytes.Length;
                    isoStream.Write(bytes, 0, length);
                    isoStream.Flush();
                    isoStream.Close();
                }
            }
            catch (Exception ex)
            {
                JaltaBexConsole.writeLine(ex.ToString());
            }
            JaltaBexConsole.writeLine("savaGameData:" + fileNamed);
        }

        /// <summary>
        /// Reads the whole file in one Read call. Returns null when the file does not exist, when
        /// nothing is read (an empty file) or when an IsolatedStorageException is caught.
        /// </summary>
        public byte[] readGameData(string name)
        {

            using IsolatedStorageFile isoFile = getStorageFile();
            String fileNamed = name + ".sav";

            if (isoFile.FileExists(fileNamed))
            {
                try
                {
                    using IsolatedStorageFileStream isoStream = isoFile.OpenFile(fileNamed, System.IO.FileMode.Open);
                    if (isoStream != null)
                    {
                        long length = isoStream.Length;

                        byte[] bytes = new byte[length];

                        int readLength = isoStream.Read(bytes, 0, (int)length);


                        isoStream.Flush();
                        isoStream.Close();

                        if (readLength > 0)
                        {
                            return bytes;
                        }

                    }
                }
                catch (IsolatedStorageException ex)
                {
                    JaltaBexConsole.writeLine(ex.ToString());
                }
            }



            return null;
        }

        /// <summary>
        /// Clears the current folder's values in memory and on disk; the new dictionary replaces
        /// the old one in dict too, so setContentDirectory for this folder finds it.
        /// </summary>
        public void removeGameData()
        {
            this.gameData = new Dictionary<string, object>();
            this.dict[this.saveName] = this.gameData;

            removeGameData(this.saveName);

        }

        /// <summary>
        /// Writes obj as JSON with Newtonsoft.Json to fileNamed exactly as given, with no ".sav"
        /// suffix, replacing any existing file; errors are logged.
        /// </summary>
        public void saveSerializableData(Object obj, String fileNamed)
        {
            using IsolatedStorageFile isoFile = getStorageFile();

            try
            {
                using (IsolatedStorageFileStream isoStream = isoFile.OpenFile(fileNamed, System.IO.FileMode.Create))
                {

                    // The writer is not disposed, so it is flushed by hand before the stream
                    // closes; otherwise its buffered text would not reach the file.
                    StreamWriter writer = new StreamWriter(isoStream, Encoding.UTF8);
                    JsonSerializer serializer = new JsonSerializer();

                    serializer.Serialize(writer, obj);

                    writer.Flush();
                    isoStream.Flush();
                    isoStream.Close();
                }
                Console.WriteLine("saveSerializableData Success:" + fileNamed);
            }
            catch (Exception ex)
            {
                JaltaBexConsole.writeLine("saveSerializableData Failed:" + ex.ToString());
            }
        }

        /// <summary>
        /// Reads fileNamed back as JSON into T. Any exception, including a missing file or text
        /// that does not fit T, is logged and gives default(T), which is null for reference types.
        /// </summary>
        public T readSerializableData<T>(String fileNamed)
        {
            using IsolatedStorageFile isoFile = getStorageFile();

            try
            {
                using IsolatedStorageFileStream isoStream = isoFile.OpenFile(fileNamed, System.IO.FileMode.Open);


                StreamReader reader = new StreamReader(isoStream, Encoding.UTF8);
                JsonSerializer serializer = new JsonSerializer();

                Object obj = serializer.Deserialize(reader, typeof(T));
                
                isoStream.Flush();
                isoStream.Close();
                Console.WriteLine("readSerializableData Success:" + fileNamed);

                return (T)obj;

            }
            catch (Exception ex)
            {
                JaltaBexConsole.writeLine("readSerializableData Failed:" + ex.ToString());
                return default(T);
            }
        }

    }

}
