/*
 * Groups shared helpers: reflection queries for subtypes, loaded types and attributes; small XML
 * readers; a Base64 codec over its own 64-symbol alphabet; a lock-guarded shared random source;
 * and Package, a file bundle of named byte blocks. MakePackage writes ID and content blocks with
 * 4-byte length prefixes and a zero terminator. It then XOR-masks the whole stream with a
 * keystream seeded from Utils.Random and stores the seed first. ReadPackage reads the seed,
 * unmasks the file in memory and rebuilds the ID-to-bytes map.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security;
using System.Reflection;

namespace Galnevia.Common
{
    public static class Utils
    {
        /// <summary>
        /// 是否為指定類型的子類別。
        /// </summary>
        /// <typeparam name="T">父類別</typeparam>
        /// <param name="type">要判斷的型別</param>
        /// <returns>如果是子類別，為 true，否則為 false</returns>
        /// <exception cref="ArgumentNullException">參數 type 為空參考</exception>
        public static bool IsSubClassOf<T>(Type type)
        {
            // For an interface T, the test looks for T among the interfaces that type implements.
            // For a class T, it uses Type.IsSubclassOf, which excludes T itself. Example:
            // IsSubClassOf<object>(typeof(string)) is true, but
            // IsSubClassOf<object>(typeof(object)) is false.
            Type parentType = typeof(T);
            if (parentType.IsInterface)
            {
                Type[] intfTypes = type.GetInterfaces();
                foreach (Type intfType in intfTypes)
                {
                    if (intfType == parentType)
                    {
                        return true;
                    }
                }
                return false;
            }
            return type.IsSubclassOf(parentType);
        }

        /// <summary>
        /// 是否為指定類型的子類別。
        /// </summary>
        /// <typeparam name="T">父類別</typeparam>
        /// <param name="type">要判斷的型別</param>
        /// <returns>如果是子類別，為 true，否則為 false</returns>
        public static bool IsSubClassOf<T>(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return IsSubClassOf<T>(obj.GetType());
        }

        /// <summary>
        /// 尋找並回傳目前引擎內含所有的類別。
        /// </summary>
        /// <param name="filter">指定過濾類型結果時所用的方式。</param>
        /// <returns>過濾後型別的集合。</returns>
        public static IEnumerable<Type> All(Filter<Type> filter)
        {
            // The iterator is lazy: assemblies are listed only when enumeration starts, and each
            // type is tested by filter as the caller pulls the next result.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (filter(type))
                    {
                        yield return type;
                    }
                }
            }
        }
        public static IEnumerable<Type> All(Assembly assembly, Filter<Type> filter)
        {
            foreach (var type in assembly.GetTypes())
            {
                if (filter(type))
                {
                    yield return type;
                }
            }
        }

        /// <summary>
        /// 尋找 ICustomAttributeProvider 並回傳該型別的 Attribute。
        /// 如果沒有指定型別的 Attribute 會回傳 null。
        /// </summary>
        /// <typeparam name="T">指定的型別。</typeparam>
        /// <param name="provider">尋找的來源</param>
        /// <returns>回傳該型別的 Attribute。如果沒有會為 null。</returns>
        public static T GetCustomAttribute<T>(ICustomAttributeProvider provider, bool bInherite)
            where T : Attribute
        {
            // Returns the first match in the order GetCustomAttributes gives. Because of the is
            // test, an attribute class derived from T also matches, and bInherite decides whether
            // inherited attributes are searched.
            foreach (object o in provider.GetCustomAttributes(bInherite))
            {
                if (o is T)
                {
                    return o as T;
                }
            }

            return null;
        }

        public static KeyValuePair<TKey, TValue> MakePair<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValuePair<TKey, TValue>(key, value);
        }

        public static DictionaryAdaptor<TKey, TValue> MakeAdaptor<TKey, TValue>(Dictionary<TKey, TValue> data)
            where TValue : class
        {
            return new DictionaryAdaptor<TKey, TValue>(data);
        }

        public static class Xml
        {
            //-------- 建立XMLDocument的相關方法
            public static System.Xml.XmlDocument LoadFile(string filename)
            {
                // Returns null both for a missing file and, through the empty catch, for any read
                // or parse failure, so callers get the same result in either case.
                if (!File.Exists(filename))
                {
                    return null;
                }

                try
                {
                    File.ReadAllText(filename);
                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        // Comments are dropped while loading, so the returned document holds no
                        // comment nodes.
                        System.Xml.XmlReaderSettings setting = new System.Xml.XmlReaderSettings();
                        setting.IgnoreComments = true;

                        System.Xml.XmlReader reader = System.Xml.XmlReader.Create(fs, setting);
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        doc.Load(reader);

                        return doc;
                    }
                }
                catch (Exception)
                {
                }

                return null;
            }

            /// <summary>
            /// 取得子節點該 InnerText 的資訊。
            /// </summary>
            /// <param name="parent">XmlNode</param>
            /// <param name="strNodeName">要擷取的節點名稱</param>
            /// <param name="defaultValue">若沒找到此節點的 InnerText，所回傳的預設值</param>
            /// <returns>指定的節點名稱裡該 InnerText 的值。</returns>
            public static T ParseNode<T>(System.Xml.XmlNode parent, string strNodeName,
                T defaultValue)
            {
                try
                {
                    // A missing child makes SelectSingleNode return null and the InnerText access
                    // throw; that and any conversion failure land in the catch and yield
                    // defaultValue. Example: for <hp>12</hp>, ParseNode<int>(node, "hp", 0) gives
                    // 12, and for <hp>abc</hp> it gives 0. Convert.ChangeType parses with the
                    // current culture.
                    return (T)Convert.ChangeType(parent.SelectSingleNode(strNodeName).InnerText, typeof(T));
                }
                catch
                {
                    ;
                }
                return defaultValue;
            }

            /// <summary>
            /// 尋找 Node 所包含的 Attribute，若有找到則回傳它。
            /// </summary>
            /// <param name="node">指定的 Node</param>
            /// <param name="attrName">指定的 Attribute 名稱</param>
            /// <returns>指定的 Attribute。若無則為 null</returns>
            public static System.Xml.XmlAttribute FindAttribute(
                System.Xml.XmlNode node, string attrName)
            {
                // Names are compared with ==, so the match is exact and case-sensitive, and the
                // first matching attribute wins.
                foreach (System.Xml.XmlAttribute xa in node.Attributes)
                {
                    if (xa.Name == attrName)
                    {
                        return xa;
                    }
                }

                return null;
            }
        }

        public static class Base64
        {
            /// <summary>
            /// Sixty-four symbols indexed by 6-bit values 0 to 63, in an order unlike the standard
            /// Base64 alphabet, so output differs from Convert.ToBase64String for the same bytes.
            /// </summary>
            private static char[] CharTable = { 'e', '4', 'n', 'D', '1', 'o', 'p', '6', 'I', 'J', 'q', 'Z', 'y', 'v', 'z', '9', 'A', 'E', '0', 'B', 'C', '2', 'j', 'r', 'W', 'X', 'Y', 'k', 'h', 'l', 'm', '3', 'f', '8', 'N', 'O', 'b', 'S', 'T', 'c', 'R', 'u', 'd', 'i', 'F', 'G', 'a', '5', 'K', 'L', 'Q', 's', 't', 'V', 'w', 'g', 'H', '7', 'M', 'x', 'U', 'P', '_', '.' };
            /// <summary>
            /// This reverse lookup is built once at type initialization: each symbol maps to its
            /// index, and the pad '=' maps to 0xff, a value no symbol has, which Decode uses to
            /// spot padding. Static fields initialize in textual order, so CharTable must stay
            /// declared above this line.
            /// </summary>
            private static readonly Dictionary<Char, byte> ByteTable = CreateByteTable();

            private static Dictionary<Char, byte> CreateByteTable()
            {
                Dictionary<Char, byte> dic = new Dictionary<char, byte>();

                for (int i = 0; i < CharTable.Length; i++)
                {
                    dic.Add(CharTable[i], (byte)i);
                }

                dic.Add('=', (byte)0xff);

                return dic;
            }

            private static char GetChar(int data)
            {
                return CharTable[data];
            }

            public static string Encode(string src)
            {
                return Encode(Encoding.UTF8.GetBytes(src));
            }

            public static string Encode(byte[] bytes)
            {
                return Encode(bytes, 0, bytes.Length);
            }

            public static string Encode(byte[] bytes, int offset, int length)
            {
                // The output is always ceil(length / 3) * 4 characters; for example, 5 input bytes
                // give 8 characters.
                char[] ch = new Char[(int)(Math.Ceiling((double)length / 3) * 4)];

                int chIdx = 0;
                for (int i = 0; ; i += 3)
                {
                    int curIdx = offset + i;
                    // Each pass handles the bytes starting at i. Example with length 5: i = 0
                    // passes 0 < 3 and writes a full group. At i = 3 the test 3 < 3 fails but 3 <
                    // 4 holds, so two bytes remain and one '=' is written. At i = 6, i >= length
                    // ends the loop. With length 0 the loop stops at once and the result is empty.
                    if (i < length - 2)
                    {
                        // Three bytes (24 bits) become four 6-bit indexes: the top 6 bits of byte
                        // 1, its low 2 bits with byte 2's high 4, byte 2's low 4 with byte 3's
                        // high 2, and byte 3's low 6.
                        ch[chIdx++] = CharTable[bytes[curIdx] >> 2];
                        ch[chIdx++] = CharTable[(bytes[curIdx] & 0x03) << 4 | bytes[curIdx + 1] >> 4];
                        ch[chIdx++] = CharTable[(bytes[curIdx + 1] & 0x0f) << 2 | bytes[curIdx + 2] >> 6];
                        ch[chIdx++] = CharTable[bytes[curIdx + 2] & 0x3f];
                    }
                    else if (i < length - 1)
                    {
                        ch[chIdx++] = CharTable[bytes[curIdx] >> 2];
                        ch[chIdx++] = CharTable[(bytes[curIdx] & 0x03) << 4 | bytes[curIdx + 1] >> 4];
                        ch[chIdx++] = CharTable[(bytes[curIdx + 1] & 0x0f) << 2];
                        ch[chIdx++] = '=';
                    }
                    else if (i >= length)
                    {
                        break;
                    }
                    else
                    {
                        // Only one byte remains: its bits fill one symbol plus the top 2 bits of
                        // the next, zero-filled below, followed by two '=' marks.
                        ch[chIdx++] = Utils.Base64.CharTable[bytes[curIdx] >> 2];
                        ch[chIdx++] = CharTable[(bytes[curIdx] & 0x03) << 4];
                        ch[chIdx++] = '=';
                        ch[chIdx++] = '=';
                    }
                }

                return new String(ch);
            }

            public static byte[] Decode(string str)
            {
                byte[] ret = null;
                // The output size comes from the trailing padding: no '=' gives 3 bytes per 4
                // characters, one '=' removes one byte and two remove two. Example: an 8-character
                // input ending in one '=' gives 5 bytes. The input must be non-empty, a multiple
                // of four long, and use only ByteTable characters, or indexing throws.
                if (str[str.Length - 1] != '=')
                {
                    ret = new byte[(str.Length / 4) * 3];
                }
                else if (str[str.Length - 2] != '=')
                {
                    ret = new byte[(str.Length / 4) * 3 - 1];
                }
                else
                {
                    ret = new byte[(str.Length / 4) * 3 - 2];
                }

                int retIdx = 0;
                for (int i = 0; i < str.Length; i += 4)
                {
                    byte by1 = ByteTable[str[i]];
                    byte by2 = ByteTable[str[i + 1]];
                    byte by3 = ByteTable[str[i + 2]];
                    byte by4 = ByteTable[str[i + 3]];

                    // The byte casts drop bits shifted above 8, so each output byte gets exactly
                    // the bits that Encode split across two symbols. A 0xff in the third or fourth
                    // position ends the group after one or two bytes.
                    ret[retIdx++] = (byte)(by1 << 2 | by2 >> 4);
                    if (by3 != 0xff)
                    {
                        ret[retIdx++] = (byte)(by2 << 4 | by3 >> 2);

                        if (by4 != 0xff)
                        {
                            ret[retIdx++] = (byte)((by3 << 6) | by4);
                        }
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// 產生亂數的功能。
        /// </summary>
        public static class Random
        {
            /// <summary>
            /// One generator is seeded once and shared by all callers; System.Random is not safe
            /// for concurrent use, so every method locks on this instance.
            /// </summary>
            private static readonly System.Random random = new System.Random();

            /// <summary>
            /// 回傳一個Int32的亂數。
            /// </summary>
            /// <returns>一個Int32的亂數</returns>
            public static int Next()
            {
                lock (random)
                {
                    return random.Next();
                }
            }

            /// <summary>
            /// 回傳一個Int32的亂數，範圍限制在maxValue。
            /// </summary>
            /// <param name="iMaxValue">亂數最大值(不包含)</param>
            /// <returns>一個Int32，範圍在0到iMaxValue。(亂數範圍為[ 0, iMaxValue )</returns>
            public static int Next(int iMaxValue)
            {
                lock (random)
                {
                    return random.Next(iMaxValue);
                }
            }

            /// <summary>
            /// 回傳一個Int32的亂數，範圍限制在[iMinVaue, iMaxValue)。
            /// </summary>
            /// <param name="iMinValue">亂數最小值(包含)</param>
            /// <param name="iMaxValue">亂數最大值(不包含)</param>
            /// <returns>一個Int32，範圍在iMinValue到iMaxValue。(亂數範圍為[ iMinValue, iMaxValue )</returns>
            public static int Next(int iMinValue, int iMaxValue)
            {
                lock (random)
                {
                    return random.Next(iMinValue, iMaxValue);
                }
            }

            /// <summary>
            /// 回傳一個介於0至1.0的亂數。
            /// </summary>
            /// <returns>一個介於0至1.0</returns>
            public static double NextDouble()
            {
                lock (random)
                {
                    return random.NextDouble();
                }
            }

            public static void NextBytes(byte[] buffer)
            {
                lock (random)
                {
                    random.NextBytes(buffer);
                }
            }
        }

        

        public class Package
        {
            /// <summary>
            /// Maps each entry ID to its content; only ReadPackage sets it, and GetBytes throws
            /// KeyNotFoundException for an unknown ID.
            /// </summary>
            private Dictionary<string, byte[]> data;

            public byte[] GetBytes(string id)
            {
                return data[id];
            }

            public string GetString(string id)
            {
                return Encoding.UTF8.GetString(GetBytes(id));
            }

            #region 加解密

            /// <summary>
            /// These are the constants of the keystream step in Encode; both masking and unmasking
            /// use them, so changing any of them makes existing package files unreadable.
            /// </summary>
            private const int Multiplier = 7;
            private const int Increment = 4;
            private const int Modulus = 14132;

            static void WriteData(Stream output, string text)
            {
                WriteData(output, Encoding.UTF8.GetBytes(text));
            }

            /// <summary>
            /// Every block is a 4-byte BitConverter length followed by the bytes, and ReadPackage
            /// reads IDs and contents with this same framing.
            /// </summary>
            static void WriteData(Stream output, byte[] buffer)
            {
                output.Write(BitConverter.GetBytes(buffer.Length), 0, 4);
                output.Write(buffer, 0, buffer.Length);
            }

            static void Encrypt(byte[] data, Stream output)
            {
                // The seed is written unmasked as the first 4 bytes so Decrypt can regenerate the
                // same keystream, and each build draws a new seed.
                int n = Utils.Random.Next();
                output.Write(BitConverter.GetBytes(n), 0, 4);
                foreach (byte ch in data)
                {
                    output.WriteByte(Encode(ch, ref n));
                }
            }

            static Stream Decrypt(Stream input)
            {
                byte[] buffer = new byte[4];
                // Reads the 4-byte seed, then unmasks byte by byte to the end of the stream,
                // holding the whole result in memory; the result is rewound to position 0 for the
                // reader.
                input.Read(buffer, 0, 4);
                int n = BitConverter.ToInt32(buffer, 0);

                MemoryStream result = new MemoryStream();
                while (true)
                {
                    int i = input.ReadByte();
                    if (i == -1)
                    {
                        break;
                    }

                    result.WriteByte(Encode(Convert.ToByte(i), ref n));
                }
                result.Position = 0;
                return result;
            }

            static byte Encode(byte data, ref int n)
            {
                // Advances the state, then XORs the data byte with the state's low 8 bits. XOR is
                // its own inverse, so the same call both masks and unmasks when both sides start
                // from the same seed. Example: seed 0 steps to 4, so 0x41 is written as 0x45, and
                // unmasking 0x45 from seed 0 gives 0x41. Both operands are 0 to 255, so
                // Convert.ToByte cannot overflow.
                n = (n * Multiplier + Increment) % Modulus;
                return Convert.ToByte(data ^ (n & 0xff));
            }

            #endregion

            public static void MakePackage(string listfilename, string outfilename)
            {
                string[] lines = File.ReadAllLines(listfilename);

                // 將所有檔案加入這個輸出 stream
                using (MemoryStream output = new MemoryStream())
                {
                    // An entry with an empty ID writes a zero length, which ReadPackage takes as
                    // the end marker, so every ID must be non-empty.
                    foreach (string line in lines)
                    {
                        //process every line
                        string[] entry = line.Split(new char[] { '=' }, 2);
                        string mode = entry[1].Substring(0, 1);
                        string param = entry[1].Substring(2);

                        // 寫入 ID
                        WriteData(output, entry[0]);

                        // 依第二區段類型進入不同的處理方式
                        switch (mode)
                        {
                            case "f":
                                // 將某個檔案的內容傳送至輸出 stream
                                WriteData(output, File.ReadAllBytes(param));
                                break;
                            case "t":
                                // 將某段文字輸出至 stream
                                WriteData(output, param);
                                break;
                            // Any other mode aborts the build before the output file is created.
                            default:
                                throw new NotImplementedException();
                        }
                    }

                    // 結尾標示
                    output.Write(BitConverter.GetBytes(0), 0, 4);

                    // The zero terminator is written before masking, so it lies inside the masked
                    // data. FileMode.Create replaces an existing file.
                    using (FileStream retfile = new FileStream(outfilename, FileMode.Create))
                    {
                        Encrypt(output.ToArray(), retfile);
                        retfile.Flush();
                    }
                }
            }

            public static Package ReadPackage(string inputfilename)
            {
                Dictionary<string, byte[]> dataDic = new Dictionary<string, byte[]>();

                using (FileStream fs = new FileStream(inputfilename, FileMode.Open, FileAccess.Read))
                using (BinaryReader br = new BinaryReader(Decrypt(fs)))
                {
                    while (true)
                    {
                        // Reads ID length, ID bytes, content length and content for each entry
                        // until a zero ID length. BinaryReader.ReadInt32 throws
                        // EndOfStreamException if the data ends before the terminator.
                        int len = br.ReadInt32();
                        if (len == 0)
                        {
                            break;
                        }

                        byte[] data = br.ReadBytes(len);
                        byte[] content = br.ReadBytes(br.ReadInt32());

                        // A repeated ID makes Dictionary.Add throw, so IDs within one package must
                        // be unique.
                        dataDic.Add(Encoding.UTF8.GetString(data), content);
                    }
                }

                Package ret = new Package();
                ret.data = dataDic;
                return ret;
            }
        }
    }
}
