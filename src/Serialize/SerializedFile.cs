/*
 * Saves and loads whole objects as files, using either BinaryFormatter or XmlSerializer. The
 * binary pair reports failure through a message box and a null or false result. The XML pair fails
 * silently: SaveXml returns false, and OpenXml returns a boxed false in place of an object. No
 * state is shared, and each call opens and closes its own file.
 */
using System;

using System.Windows.Forms;
using System.Runtime.Serialization;
using System.IO;
using System.Xml.Serialization;

namespace DORLANIA.Serialize
{
    /// <summary>
    /// Serialize/SerializedFile 调用格式： 
    /// using DORLANIA.Serialize
    /// SerializedFile.SaveFile(...
    /// </summary>
    public static class SerializedFile
    {
        /// <summary>
        /// 打开二进制序列化的文件
        /// </summary>
        /// <param name="fileFullPath">文件的全路径名</param>
        /// <returns>返回文件反序列化后的对象结果</returns>
        public static object OpenFile(string fileFullPath)
        {
            object returnValue = null;

            // An empty path or a missing file returns null with no message, unlike the
            // deserialization errors below.
            if (string.IsNullOrEmpty(fileFullPath))
            {
                return returnValue;
            }

            if (!File.Exists(fileFullPath))
            {
                return returnValue;
            }

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            // FileShare.None locks the file while it is read. The constructor sits outside the
            // try, so a file already open elsewhere throws IOException to the caller.
            using (Stream sm = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                try
                {
                    // All three handlers do the same thing, so any failure shows its message and
                    // leaves returnValue null.
                    returnValue = formatter.Deserialize(sm);
                }
                catch (SerializationException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                catch (FieldAccessException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 保存为二进制序列化的文件
        /// </summary>
        /// <param name="fileFullPath">文件的全路径名</param>
        /// <returns>返回文件保存类表情况，成功返回true，失败返回false</returns>
        public static bool SaveFile(string fileFullPath, object targetNeedToSave)
        {
            if (string.IsNullOrEmpty(fileFullPath))
            {
                return false;
            }

            if (targetNeedToSave == null)
            {
                return false;
            }

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            // FileMode.Create truncates an existing file before serializing, so a failure partway
            // through leaves a partial file. The stream opens outside the try, so an unwritable
            // path throws to the caller.
            using (Stream sm = new FileStream(fileFullPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                try
                {
                    formatter.Serialize(sm, targetNeedToSave);
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// 保存为xml格式  
        /// </summary>
        /// <param name="fileFullPath">文件的全路径名</param>
        /// <param name="targetObject">需要保存的对象</param>  
        /// <returns>返回文件保存失败或成功  成功为true 失败为false</returns>  
        public static bool SaveXml(string fileFullPath, object targetObject)
        {
            try
            {
                // A null targetObject throws here, and like a type XmlSerializer cannot handle, it
                // ends in a false return.
                XmlSerializer xmlSeri = new XmlSerializer(targetObject.GetType());
                using (FileStream fs = new FileStream(fileFullPath, FileMode.Create))
                {
                    xmlSeri.Serialize(fs, targetObject);
                    fs.Flush();
                    fs.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>    
        /// 打开xml序列化的文件
        /// </summary>    
        /// <param name="fileFullPath">文件的全路径名</param>
        /// <param name="targetObjectType">需要读取的类</param>    
        /// <returns>返回反序列化后的对象，失败时返回false</returns>    
        public static object OpenXml(string fileFullPath, Type targetObjectType)
        {
            object returnValue = null;
            try
            {
                XmlSerializer xmlSeri = new XmlSerializer(targetObjectType);
                using (StreamReader sr = new StreamReader(fileFullPath))
                {
                    returnValue = xmlSeri.Deserialize(sr);
                }

            }
            catch (Exception)
            {
                // On failure the result is the boxed bool false, not null, so callers casting to
                // targetObjectType must test with is or as first.
                return false;
            }
            return returnValue;

        }  
    }
}
