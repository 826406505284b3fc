/*
 * Turns objects of type T into a self-describing byte frame and back again. Each frame carries a
 * registered type ID, a Base64 flag, the compression used and the payload length ahead of the JSON
 * body. The constructor fills two mirrored maps between ID strings and concrete types, and
 * Serialize and DeSerialize use them to name and recover the runtime type. SetCrytorType only
 * affects later Serialize calls. DeSerialize needs no settings because every frame records its own
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Galnevia.Common
{
    public class DefaultSerializer<T> : ISerializer<T>
    {
        public enum CryptorType : byte
        {
            /// <summary>
            /// 不使用加密。
            /// </summary>
            NONE = 0,
            /// <summary>
            /// 使用 GZip 算法加密。
            /// </summary>
            GZIP = 1,
            /// <summary>
            /// 使用 Snappy 算法加密。
            /// </summary>
            SNAPPY = 2,
            /// <summary>
            /// 使用 LZ4 算法加密。
            /// </summary>
            LZ4 = 3
        }

        private bool mIsConvertToBase64;
        /// <summary>
        /// RegisterType keeps these two maps as exact inverses; a duplicate ID or duplicate type
        /// makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, Type> dicIDToType;
        private Dictionary<Type, string> dicTypeToID;
        private CryptorType mSerializerCryptorType = CryptorType.GZIP;

        private int encryptLength = 200; //当数据超过(含)这个数值的时候，使用加密，否则不加密

        public DefaultSerializer()
        {
            dicIDToType = new Dictionary<string, Type>();
            dicTypeToID = new Dictionary<Type, string>();

            // This virtual call runs a derived override before the derived class's own constructor
            // body has run.
            RegisterType();
        }

        public void SetCrytorType(CryptorType type, bool ConvertToBase64)
        {
            mSerializerCryptorType = type;
            mIsConvertToBase64 = ConvertToBase64;
        }

        public IBuffer Serialize(T obj)
        {
            ByteList resultBuffer = new ByteList();

            byte[] typeBytes = SerializeType(obj.GetType());  //Object Type
            string serializeObj = JsonFx.Json.JsonWriter.Serialize(obj);//Serialize Object
            byte[] objBuffer = Encoding.UTF8.GetBytes(serializeObj);//convert to last byte

            // The settings are copied to locals so the small-payload override below affects only
            // this call. Example: a 120-byte JSON body is under encryptLength (200) and goes out
            // uncompressed as Base64, while a 500-byte body uses the configured compression and
            // flag.
            CryptorType crytorType = mSerializerCryptorType;
            bool convertToBase64 = mIsConvertToBase64;

            if (objBuffer.Length < encryptLength)
            {
                crytorType = CryptorType.NONE;
                convertToBase64 = true;
            }

            switch (crytorType)
            {
                case CryptorType.GZIP:
                    objBuffer = StringCompressor.GZipCompress(objBuffer);
                    break;
                case CryptorType.SNAPPY:
                    objBuffer = StringCompressor.SnappyCompress(objBuffer);
                    break;
                // LZ4 is not applied here, and the header records NONE so the reader decodes the
                // payload as plain UTF-8 JSON.
                case CryptorType.LZ4:
                    crytorType = CryptorType.NONE;
                    break;
            }

            if (convertToBase64)
            {
                string base64_str = Convert.ToBase64String(objBuffer);
                objBuffer = Encoding.UTF8.GetBytes(base64_str);
            }

            // Frame layout, written in BitConverter's machine byte order: 2-byte ID length, the ID
            // bytes, a 1-byte Base64 flag, a 2-byte compression value, a 4-byte payload length,
            // then the payload.
            resultBuffer.Add(BitConverter.GetBytes((ushort)typeBytes.Length));
            resultBuffer.Add(typeBytes);
            resultBuffer.Add(BitConverter.GetBytes(convertToBase64));

            //数据压缩方式: 0 - 不压缩 ， 1 - GZip 压缩
            resultBuffer.Add(BitConverter.GetBytes((ushort)crytorType));

            resultBuffer.Add(BitConverter.GetBytes(objBuffer.Length));
            resultBuffer.Add(objBuffer);

            return resultBuffer;
        }

        public T DeSerialize(byte[] buffer)
        {
            // The offsets follow the layout written by Serialize. Example: a 3-byte type ID puts
            // the Base64 flag at offset 5, the compression value at 6, the payload length at 8 and
            // the payload at 12 (3 + 9).
            int typeByteLength = BitConverter.ToUInt16(buffer, 0);
            // An ID that was never registered in this instance yields null, and that null is
            // passed on to the JSON reader.
            Type objType = DeSerialzeType(buffer, 2, typeByteLength);

            bool isBase64 = BitConverter.ToBoolean(buffer, 2 + typeByteLength);
            CryptorType crytorType =
                (CryptorType)((byte)BitConverter.ToUInt16(buffer, 2 + typeByteLength + 1));

            int objDataBitLength = BitConverter.ToInt32(buffer, 2 + typeByteLength + 1 + 2);
            T obj = DeSerializeObject(buffer, typeByteLength + 2 + 4 + 1 + 2, objDataBitLength, objType,
                isBase64, crytorType);
            return obj;
        }
        
        protected virtual void RegisterType()
        {
            // Utils.All scans lazily, so only assemblies already loaded when the constructor runs
            // contribute types, each keyed by its full name.
            foreach (Type type in Utils.All(IsAvailableType))
            {
                RegisterType(type.FullName, type);
            }
        }

        public virtual void RegisterType(string id, Type type)
                {
                    if (!Galnevia.Common.Utils.IsSubClassOf<T>(type))
                    {
                        throw new InvalidOperationException(string.Format("{0} 不是 {1} 的派生類別", type.FullName, typeof(T).FullName));
                    }
                    dicIDToType.Add(id, type);
                    dicTypeToID.Add(type, id);
                }

        private byte[] SerializeType(Type type)
        {
            string typeID;
            if (!dicTypeToID.TryGetValue(type, out typeID))
            {
                throw new InvalidDataException(string.Format("未註冊的型別, ID={0}", typeID));
            }
            // Encoding.ASCII turns non-ASCII characters into '?', so only ASCII IDs come back as
            // the same key in DeSerialzeType.
            return Encoding.ASCII.GetBytes(typeID);
        }
        private Type DeSerialzeType(byte[] data, int index, int count)
        {
            string typeID = Encoding.ASCII.GetString(data, index, count);
            Type type;
            if(!dicIDToType.TryGetValue(typeID, out type)) {
                return null;
            }
            return type;
        }

        private T DeSerializeObject(byte[] data, int index, int count, Type objType, bool isBase64, CryptorType cryptType)
        {
            string str = null;
            // Base64 frames are decoded as a whole before decompression, while other frames are
            // decompressed straight from their slice of the original buffer.
            if (isBase64)
            {
                str = Encoding.UTF8.GetString(data, index, count);
                data = Convert.FromBase64String(str);
           
                switch (cryptType)
                {
                    case CryptorType.NONE:
                        str = Encoding.UTF8.GetString(data);
                        break;
                    case CryptorType.GZIP:
                        str = StringCompressor.GZipDecompress(data);
                        break;
                    case CryptorType.SNAPPY:
                        str = StringCompressor.SnappyDecompress(data);
                        break;
                }

            }
            else
            {
                switch (cryptType)
                {
                    case CryptorType.NONE:
                        str = Encoding.UTF8.GetString(data, index, count);
                        break;
                    case CryptorType.GZIP:
                        str = StringCompressor.GZipDecompress(data, index, count);
                        break;
                    case CryptorType.SNAPPY:
                        str = StringCompressor.SnappyDecompress(data, index, count);
                        break;
                }
            }

            // The type comes from the frame rather than from T, so a registered subclass is
            // rebuilt as itself and then cast to T.
            return (T)JsonFx.Json.JsonReader.Deserialize(str, objType);
        }

        /// <summary>
        /// Type.IsSubclassOf is false for T itself, so when T is a class only concrete types below
        /// it are registered, never T.
        /// </summary>
        private static bool IsAvailableType(Type type)
        {
            return type.IsClass && !type.IsAbstract && Galnevia.Common.Utils.IsSubClassOf<T>(type);
        }
    }
}
